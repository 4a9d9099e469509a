/*
 * Rebuilds the role claims when the account's role value arrives as a JSON array. The base factory
 * builds the principal first, and the override then edits that principal's identity in place. A
 * string role, a missing role or an identity that is not a ClaimsIdentity passes through
 * unchanged.
 */
using System.Linq;
using System.Security.Claims;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication.Internal;

namespace CALDAREN.Client.State
{
    /// <summary>
    /// A user with several regions gets the role claim as a JSON array; each region becomes its own
    /// role claim, so IsInRole("Eu") holds.
    /// </summary>
    public class RolesClaimsPrincipalFactory : AccountClaimsPrincipalFactory<RemoteUserAccount>
    {
        public RolesClaimsPrincipalFactory(IAccessTokenProviderAccessor accessor) : base(accessor)
        {
        }

        public override async ValueTask<ClaimsPrincipal> CreateUserAsync(RemoteUserAccount account, RemoteAuthenticationUserOptions options)
        {
            var user = await base.CreateUserAsync(account, options);

            if (user.Identity is ClaimsIdentity identity &&
                account != null && account.AdditionalProperties.TryGetValue(options.RoleClaim, out var roles) &&
                roles is JsonElement { ValueKind: JsonValueKind.Array } roleArray)
            {
                // ToList copies the matches first, since removing claims while FindAll is still
                // enumerating them would fail.
                foreach (var claim in identity.FindAll(options.RoleClaim).ToList())
                {
                    identity.RemoveClaim(claim);
                }
                foreach (var role in roleArray.EnumerateArray())
                {
                    // For ["Eu", "Us"] this adds two claims, Eu and Us; a non-string element makes
                    // GetString throw.
                    identity.AddClaim(new Claim(options.RoleClaim, role.GetString()));
                }
            }

            return user;
        }
    }
}

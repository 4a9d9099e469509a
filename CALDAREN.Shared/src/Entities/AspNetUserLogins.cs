/*
 * External login row pairing LoginProvider and ProviderKey strings with a user through UserId and
 * User.
 */
namespace CALDAREN.Shared.Entities
{
    public partial class AspNetUserLogins
    {
        public string LoginProvider { get; set; }
        public string ProviderKey { get; set; }
        public string UserId { get; set; }

        public virtual AspNetUsers User { get; set; }
    }
}

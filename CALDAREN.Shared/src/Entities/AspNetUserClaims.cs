/*
 * One claim row: a type and value string pair tied to a user through UserId and the User
 * navigation.
 */
namespace CALDAREN.Shared.Entities
{
    public partial class AspNetUserClaims
    {
        public int Id { get; set; }
        public string UserId { get; set; }
        public string ClaimType { get; set; }
        public string ClaimValue { get; set; }

        public virtual AspNetUsers User { get; set; }
    }
}

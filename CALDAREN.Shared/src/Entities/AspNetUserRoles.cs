/*
 * Join row linking one user to one role; each side has a string key and a navigation.
 */
namespace CALDAREN.Shared.Entities
{
    public partial class AspNetUserRoles
    {
        public string UserId { get; set; }
        public string RoleId { get; set; }

        public virtual AspNetRoles Role { get; set; }
        public virtual AspNetUsers User { get; set; }
    }
}

/*
 * Role record holding Id, Name and its user-role links; the constructor starts that link set
 * empty, so a new role's collection is not null.
 */
using System.Collections.Generic;

namespace CALDAREN.Shared.Entities
{
    public partial class AspNetRoles
    {
        public AspNetRoles()
        {
            this.AspNetUserRoles = new HashSet<AspNetUserRoles>();
        }

        public string Id { get; set; }
        public string Name { get; set; }

        public virtual ICollection<AspNetUserRoles> AspNetUserRoles { get; set; }
    }
}

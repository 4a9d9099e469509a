/*
 * Lookup of asset types: an int key, the name in AssestStatusName, and an initially empty set of
 * idea assets of that type.
 */
using System.Collections.Generic;

namespace CALDAREN.Shared.Entities
{
    public partial class AssetTypes
    {
        public AssetTypes()
        {
            this.IdeaAssets = new HashSet<IdeaAssets>();
        }

        public int AssetTypeId { get; set; }
        public string AssestStatusName { get; set; }

        public virtual ICollection<IdeaAssets> IdeaAssets { get; set; }
    }
}

/*
 * Plain data holder for one migration-history row: an id, a context key, a model as raw bytes and
 * a product version.
 */
namespace CALDAREN.Shared.Entities
{
    public partial class MigrationHistory
    {
        public string MigrationId { get; set; }
        public string ContextKey { get; set; }
        public byte[] Model { get; set; }
        public string ProductVersion { get; set; }
    }
}

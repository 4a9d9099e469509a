/*
 * Holds a lookup entry made of an integer id and a name.
 */
namespace CALDAREN.Shared.Entities
{
    public class ResourceLoopups
    {
        public int ResourceLoopupId { get; set; }
        public string Name { get; set; }
    }
}

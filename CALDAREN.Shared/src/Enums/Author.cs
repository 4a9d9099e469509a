/*
 * Plain holder of three strings, Id, Avatar and Name, with no validation.
 */
namespace CALDAREN.Shared.Enums
{
    public class Author
    {
        public string Id { get; set; }
        public string Avatar { get; set; }
        public string Name { get; set; }
    }
}

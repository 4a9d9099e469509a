/*
 * Reports whether an operation succeeded, together with a message string.
 */
namespace CALDAREN.Shared.Models
{
    public class GenericResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }
}

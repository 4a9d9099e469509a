/*
 * Carries a password that validation only requires to be present.
 */
namespace CALDAREN.Shared.Requests
{
    using System.ComponentModel.DataAnnotations;

    public class UpdateUserPassword
    {
        [Required]
        public string Password { get; set; }
    }
}

/*
 * Carries a profile update; validation requires a well-formed email and a full name of at most 100
 * characters, and the phone is optional.
 */
using System.ComponentModel.DataAnnotations;

namespace CALDAREN.Shared.Requests
{
    public class UpdateUserDetails
    {
        [Required]
        [EmailAddress]
        public string Email { get; set; }

        [Required]
        [MaxLength(100)]
        public string FullName { get; set; }

        public string? PhoneNumber { get; set; }
    }
}

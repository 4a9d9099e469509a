/*
 * Validation-annotated models for a password with confirmation, user preferences, and a user's
 * access to a site.
 */
using System;
using System.ComponentModel.DataAnnotations;

using CALDAREN.Shared.Enums;

namespace CALDAREN.Shared.Models
{
    public class UserPassword
    {
        [Required]
        public string Password { get; set; }

        /// <summary>
        /// Compare fails validation unless ConfirmPassword equals Password.
        /// </summary>
        [Required]
        [Compare("Password")]
        public string ConfirmPassword { get; set; }
    }


    public class UserPreferences
    {
        public string DisplayDateFormat { get; set; }

        public string PhoneNumber { get; set; }

        /// <summary>
        /// Required rejects null or empty text and EmailAddress checks the format; PhoneNumber and
        /// DisplayDateFormat have no checks.
        /// </summary>
        [Required]
        [EmailAddress]
        public string Email { get; set; }

        [Required]
        [MaxLength(100)]
        public string FullName { get; set; }
    }


    public class UserSiteAccess
    {
        public Guid UserID { get; set; }

        public CaldarenSite Site { get; set; }

        public UserType UserType { get; set; }
    }
}

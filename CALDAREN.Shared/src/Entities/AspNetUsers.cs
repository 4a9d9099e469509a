/*
 * User account record. It carries identity fields (password hash, security stamp, lockout and
 * two-factor flags), profile and notification preferences, and ten navigation collections back to
 * claims, logins, roles, audit entries, commentaries, digests, favourites and ideas. The
 * constructor fills every collection with an empty HashSet, so code adding to a fresh user does
 * not meet null. Two pairs of collections point at the same entity type from different roles. One
 * commentary or idea can therefore appear in both sets of a single user.
 */
using System;
using System.Collections.Generic;

namespace CALDAREN.Shared.Entities
{
    public partial class AspNetUsers
    {
        public AspNetUsers()
        {
            this.AspNetUserClaims = new HashSet<AspNetUserClaims>();
            this.AspNetUserLogins = new HashSet<AspNetUserLogins>();
            this.AspNetUserRoles = new HashSet<AspNetUserRoles>();
            this.AuditLogs = new HashSet<AuditLogs>();
            this.CommentariesAuthor = new HashSet<Commentaries>();
            this.CommentariesEmailSentBy = new HashSet<Commentaries>();
            this.Digests = new HashSet<Digests>();
            this.IdeaFavourites = new HashSet<IdeaFavourite>();
            this.IdeasIdeaAnalyst = new HashSet<Idea>();
            this.IdeasLastUpdatedBy = new HashSet<Idea>();
        }

        public string Id { get; set; }
        public string Email { get; set; }
        public bool EmailConfirmed { get; set; }
        public string PasswordHash { get; set; }
        public string SecurityStamp { get; set; }
        public string PhoneNumber { get; set; }
        public bool PhoneNumberConfirmed { get; set; }
        public bool TwoFactorEnabled { get; set; }
        /// <summary>
        /// Nullable, so null means no lockout end is recorded, while LockoutEnabled and
        /// AccessFailedCount default to false and 0.
        /// </summary>
        public DateTime? LockoutEndDateUtc { get; set; }
        public bool LockoutEnabled { get; set; }
        public int AccessFailedCount { get; set; }
        public string UserName { get; set; }
        public string ProfileImage { get; set; }
        public string Fullname { get; set; }
        public string JobTitle { get; set; }
        public string UserStatus { get; set; }
        public DateTime? LastLogon { get; set; }
        /// <summary>
        /// These three preferences are held as text, not bools; nothing here limits them to a fixed
        /// set of values.
        /// </summary>
        public string Activityeventstoggle { get; set; }
        public string Userdailydigestemail { get; set; }
        public string Commentaryemail { get; set; }
        public string UserType { get; set; }

        public virtual ICollection<AspNetUserClaims> AspNetUserClaims { get; set; }
        public virtual ICollection<AspNetUserLogins> AspNetUserLogins { get; set; }
        public virtual ICollection<AspNetUserRoles> AspNetUserRoles { get; set; }
        public virtual ICollection<AuditLogs> AuditLogs { get; set; }
        public virtual ICollection<Commentaries> CommentariesAuthor { get; set; }
        public virtual ICollection<Commentaries> CommentariesEmailSentBy { get; set; }
        public virtual ICollection<Digests> Digests { get; set; }
        public virtual ICollection<IdeaFavourite> IdeaFavourites { get; set; }
        public virtual ICollection<Idea> IdeasIdeaAnalyst { get; set; }
        public virtual ICollection<Idea> IdeasLastUpdatedBy { get; set; }
    }
}

/*
 * Commentary tied to an idea, with author, title, content, creation and update times, a type, and
 * a record of when and by whom it was emailed.
 */
using System;

namespace CALDAREN.Shared.Entities
{
    public partial class Commentaries
    {
        public int CommentaryId { get; set; }
        public string CommentaryGuid { get; set; }
        public DateTime DateCreated { get; set; }
        public string Title { get; set; }
        public int? IdeaIdeaId { get; set; }
        public string Content { get; set; }
        public string AuthorId { get; set; }
        public DateTime LastUpdated { get; set; }
        /// <summary>
        /// Null until an email is sent; EmailSentById names a user separate from AuthorId, and both
        /// may point at the same person.
        /// </summary>
        public DateTime? EmailSent { get; set; }
        public string EmailSentById { get; set; }
        public string CommentaryType { get; set; }

        public AspNetUsers Author { get; set; }
        public virtual AspNetUsers EmailSentBy { get; set; }
        public virtual Idea IdeaIdea { get; set; }
    }
}

/*
 * Records that a user favourited an idea on a date; nothing here stops the same user and idea pair
 * appearing twice.
 */
using System;

namespace CALDAREN.Shared.Entities
{
    public partial class IdeaFavourite
    {
        public int IdeaFavouriteId { get; set; }
        public DateTime IdeaFavouriteDate { get; set; }
        public string FavouriteUserId { get; set; }
        public int? IdeaIdeaId { get; set; }

        public virtual AspNetUsers FavouriteUser { get; set; }
        public virtual Idea IdeaIdea { get; set; }
    }
}

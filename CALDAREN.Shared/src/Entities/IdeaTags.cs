/*
 * Holds one tag value that can be attached to an Idea.
 */
namespace CALDAREN.Shared.Entities
{
    public class IdeaTags
    {
        #region Idea Tags Model
        public int IdeaTagId { get; set; }
        public string IdeaTagValue { get; set; }
        /// <summary>
        /// Nullable, so a tag can exist with no linked Idea.
        /// </summary>
        public int? IdeaIdeaId { get; set; }
        public virtual Idea IdeaIdea { get; set; }
        #endregion Idea Tags Model
    }
}

/*
 * Renders a row of in-page section buttons for an idea, keeping only those whose enum value
 * appears in Model.IdeaNavBtns. The buttons are emitted as raw markup with plain browser onclick
 * handlers, so a click calls the page scripts scrollPageToId and addNavUnderline directly rather
 * than going through Blazor event callbacks.
 */
using Microsoft.AspNetCore.Components.Rendering;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;

namespace CALDAREN.Client.Nav
{
    public class IdeaNav : ViewModelBase
    {
        /// <summary>
        /// Each entry holds the enum value, the element id, the id of the section to scroll to and
        /// the label. The array's order sets the display order, whatever order Model lists the
        /// buttons in.
        /// </summary>
        private static readonly (IdeaNavBtns Button, string Id, string Target, string Label)[] NavButtons =
        {
            (IdeaNavBtns.NavTable, "IdeaNavNavTable", "ideaNavTable", "Nav table"),
            (IdeaNavBtns.Commentary, "IdeaNavCommentary", "commentary", "Commentary"),
            (IdeaNavBtns.Overview, "IdeaNavOverview", "overview", "Idea overview"),
            (IdeaNavBtns.Events, "IdeaNavEvents", "events", "Events"),
            (IdeaNavBtns.Research, "IdeaNavResearch", "research", "Research"),
            (IdeaNavBtns.Conditions, "IdeaNavConditions", "conditions", "Conditions"),
            (IdeaNavBtns.CompanyFilings, "IdeaNavFilings", "companyFilings", "Company filings"),
            (IdeaNavBtns.Notes, "IdeaNavNotes", "notes", "Notes"),
            (IdeaNavBtns.Contacts, "IdeaNavContacts", "contacts", "Contacts"),
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "idea-nav");

            foreach (var navButton in NavButtons)
            {
                if (!Model.IdeaNavBtns.Contains(navButton.Button))
                    continue;

                // The button's own id is passed so the underline script can mark it among all
                // .idea-nav__btn elements. Reusing sequence 2 on every pass of the loop is normal
                // for Blazor.
                builder.AddMarkupContent(2,
                    "\r\n<button id=\"" + navButton.Id + "\" class=\"idea-nav__btn btn remove-btn-outline\" " +
                    "onclick=\"scrollPageToId('" + navButton.Target + "'); addNavUnderline('" + navButton.Id + "', '.idea-nav__btn');\">" +
                    navButton.Label + "\r\n            <div class=\"idea-nav__underline\"></div>\r\n        </button>\r\n");
            }

            builder.CloseElement();
        }
    }
}

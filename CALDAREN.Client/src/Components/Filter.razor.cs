/*
 * Shows a filter button that opens a modal with four idea-type toggles (MA, HC, SS, SC), with
 * Clear and Apply buttons. Ticks and unticks only change a private working list. Model.Filters is
 * replaced only when Apply is pressed, and the modal then closes. Model.Filters is read both for
 * the count badge and, once at initialisation, to seed the working list. The working list and the
 * isFiltersCleared flag are shared by SetFilters, ClearFilters and ApplyFilters. An empty
 * selection is applied as all four types.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;

namespace CALDAREN.Client.Components
{
    public class Filter : ViewModelBase
    {
        /// <summary>
        /// Assigned by the reference capture when the Modal component is built, then used by the
        /// Filter and Apply buttons to open and close the dialog.
        /// </summary>
        private Modal modal { get; set; } = null!;
        /// <summary>
        /// Working selection edited inside the modal. An empty list stands for "all types" and is
        /// never written to Model.Filters as empty.
        /// </summary>
        private List<IdeaType> _filters = null!;

        /// <summary>
        /// Marks that Clear was pressed since the last Apply and no type was ticked after it, so
        /// Apply falls back to showing every type.
        /// </summary>
        private bool isFiltersCleared = false;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", "filter remove-btn-style remove-btn-outline");
            builder.AddAttribute(2, "type", "button");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { modal.OpenModal(); }));
            builder.AddMarkupContent(4, "\r\n\t");
            builder.AddMarkupContent(5, "<svg>\r\n\t\t<use xlink:href=\"Assets/filter.svg#filter\"></use>\r\n\t</svg>\r\n\t");
            builder.OpenElement(6, "div");
            builder.AddMarkupContent(7, "\r\n\t\tFilter\r\n");
            // The badge appears only for a partial selection. For example, [MA, SS] shows "(2)",
            // while zero or four or more types show no count, since four covers every type.
            var filterCount = Model.Filters.Count();
            if (filterCount > 0 && filterCount < 4)
            {
                builder.AddContent(8, "            ");
                builder.OpenElement(9, "span");
                builder.AddContent(10, "(");
                builder.AddContent(11, filterCount);
                builder.AddContent(12, ")");
                builder.CloseElement();
                builder.AddMarkupContent(13, "\r\n");
            }
            builder.AddContent(14, "    ");
            builder.CloseElement();
            builder.AddMarkupContent(15, "\r\n");
            builder.CloseElement();
            builder.AddMarkupContent(16, "\r\n\r\n");

            builder.OpenComponent<Modal>(17);
            builder.AddAttribute(18, "Title", (RenderFragment)(title =>
            {
                title.AddContent(19, "Filters");
            }));
            builder.AddAttribute(20, "Body", (RenderFragment)(body =>
            {
                body.AddMarkupContent(21, "\r\n\r\n        ");
                body.AddMarkupContent(22, "<p>Filter the commentary content you want to see on this screen</p>\r\n\r\n        ");

                body.OpenElement(23, "input");
                body.AddAttribute(24, "id", "MaFilter");
                body.AddAttribute(25, "type", "checkbox");
                // Each checkbox's change event passes its own type and the new checked value to
                // SetFilters.
                body.AddAttribute(26, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => { SetFilters(IdeaType.MA, e.Value); }));
                // The ticked state is read from the working list, so each re-render after a click
                // or Clear shows the current working selection, not the applied one.
                body.AddAttribute(27, "checked", _filters.Contains(IdeaType.MA));
                // The input stays hidden, and the label that follows is the visible button that
                // toggles it through its "for" id.
                body.AddAttribute(28, "hidden", true);
                body.CloseElement();
                body.AddMarkupContent(29, "\r\n\r\n        ");
                body.AddMarkupContent(30, "<label for=\"MaFilter\" class=\"btn btn-block btn-primary filter__button remove-btn-outline\">\r\n\t\t\t<span class=\"filter__button__initial\">MA</span>\r\n            Merger Arbitrage\r\n        </label>\r\n\r\n\t\t");

                body.OpenElement(31, "input");
                body.AddAttribute(32, "id", "HcFilter");
                body.AddAttribute(33, "type", "checkbox");
                body.AddAttribute(34, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => { SetFilters(IdeaType.HC, e.Value); }));
                body.AddAttribute(35, "checked", _filters.Contains(IdeaType.HC));
                body.AddAttribute(36, "hidden", true);
                body.CloseElement();
                body.AddMarkupContent(37, "\r\n\t\t");
                body.AddMarkupContent(38, "<label for=\"HcFilter\" class=\"btn btn-block btn-primary filter__button remove-btn-outline\">\r\n\t\t\t<span class=\"filter__button__initial\">HC</span>\r\n            Holding Companies\r\n        </label>\r\n\r\n\t\t");

                body.OpenElement(39, "input");
                body.AddAttribute(40, "id", "SsFilter");
                body.AddAttribute(41, "type", "checkbox");
                body.AddAttribute(42, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => { SetFilters(IdeaType.SS, e.Value); }));
                body.AddAttribute(43, "checked", _filters.Contains(IdeaType.SS));
                body.AddAttribute(44, "hidden", true);
                body.CloseElement();
                body.AddMarkupContent(45, "\r\n\t\t");
                body.AddMarkupContent(46, "<label for=\"SsFilter\" class=\"btn btn-block btn-primary filter__button remove-btn-outline\">\r\n\t\t\t<span class=\"filter__button__initial\">SS</span>\r\n            Special Situations\r\n        </label>\r\n\r\n\t\t");

                body.OpenElement(47, "input");
                body.AddAttribute(48, "id", "ScFilter");
                body.AddAttribute(49, "type", "checkbox");
                body.AddAttribute(50, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => { SetFilters(IdeaType.SC, e.Value); }));
                body.AddAttribute(51, "checked", _filters.Contains(IdeaType.SC));
                body.AddAttribute(52, "hidden", true);
                body.CloseElement();
                body.AddMarkupContent(53, "\r\n\t\t");
                body.AddMarkupContent(54, "<label for=\"ScFilter\" class=\"btn btn-block btn-primary filter__button remove-btn-outline\">\r\n\t\t\t<span class=\"filter__button__initial\">SC</span>\r\n            Share Class\r\n        </label>\r\n\r\n    ");
            }));
            builder.AddAttribute(55, "Footer", (RenderFragment)(footer =>
            {
                footer.AddMarkupContent(56, "\r\n\t\t");
                footer.OpenElement(57, "div");
                footer.AddAttribute(58, "class", "row m-0");
                footer.AddMarkupContent(59, "\r\n\t\t\t");
                footer.OpenElement(60, "button");
                footer.AddAttribute(61, "type", "button");
                footer.AddAttribute(62, "class", "filter__modal__clear-btn btn col btn-secondary remove-btn-outline");
                footer.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ClearFilters(); }));
                footer.AddContent(64, "Clear");
                footer.CloseElement();
                footer.AddMarkupContent(65, "\r\n\t\t\t");
                footer.OpenElement(66, "button");
                footer.AddAttribute(67, "type", "button");
                footer.AddAttribute(68, "class", "filter__modal__apply-btn btn col btn-primary remove-btn-outline");
                // Apply commits the working list to the model before closing the dialog.
                footer.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    ApplyFilters();
                    modal.CloseModal();
                }));
                footer.AddContent(70, "Apply");
                footer.CloseElement();
                footer.AddMarkupContent(71, "\r\n\t\t");
                footer.CloseElement();
                footer.AddMarkupContent(72, "\r\n    ");
            }));
            // Captures the rendered Modal instance so the click handlers above can call it.
            builder.AddComponentReferenceCapture(73, value => { modal = (Modal)value; });
            builder.CloseComponent();
        }

        /// <summary>
        /// Seeds the working list from a copy of the applied filters. When four or more are
        /// applied, which means every type, it starts empty so no box is ticked.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            if (Model.Filters.Count() < 4)
            {
                _filters = Model.Filters.ToList();
            }
            else
            {
                //is all filters
                _filters = new List<IdeaType>();
            }
        }

        /// <summary>
        /// The checked value is cast straight to bool. Ticking adds the type only if it is absent,
        /// so no duplicates arise, and clears the "cleared" flag. Unticking removes the type if
        /// present and leaves the flag as it is.
        /// </summary>
        private void SetFilters(IdeaType value, object checkedValue)
        {
            if ((bool)checkedValue)
            {
                if (!_filters.Contains(value))
                {
                    _filters.Add(value);
                }
                isFiltersCleared = false;
            }
            else
            {
                if (_filters.Contains(value))
                {
                    _filters.Remove(value);
                }
            }
        }

        private void ApplyFilters()
        {
            // Falls back to all four types when Clear was the last action or nothing is ticked.
            // For example, Clear then Apply gives [MA, HC, SS, SC], while Clear, tick HC, then
            // Apply gives [HC], because ticking reset the flag.
            if (isFiltersCleared || !_filters.Any())
            {
                Model.Filters = new List<IdeaType>
                {
                    IdeaType.MA,
                    IdeaType.HC,
                    IdeaType.SS,
                    IdeaType.SC
                };
            }
            else
            {
                // A copy is stored so later ticks in the modal do not change the applied filters
                // before the next Apply.
                Model.Filters = _filters.ToList();
            }
            // Resets the flag so the next session of edits starts fresh.
            isFiltersCleared = false;
        }

        /// <summary>
        /// Empties only the working list and does not touch Model.Filters. Closing the dialog
        /// without Apply keeps the old applied filters, but the boxes stay unticked on reopening.
        /// </summary>
        private void ClearFilters()
        {
            //when apply clicked use list as is or show all.
            _filters = new List<IdeaType>();
            isFiltersCleared = true;
        }
    }
}

/*
 * Renders a star-shaped favourite toggle: a hidden checkbox paired with a label that wraps an SVG
 * star, plus the caption "Favorite". The parent supplies the current state through IsFavourited
 * and the compact look through IsSmall. When the user clicks the star, the label toggles the
 * checkbox, OnChangeFunc stores the new state and passes it to the parent through
 * OnChangeCallback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Threading.Tasks;

namespace CALDAREN.Client.Components
{
	public class FavoriteBtn : ComponentBase
	{
		[Parameter] public bool IsFavourited { get; set; }
		[Parameter] public bool IsSmall { get; set; }

        [Parameter] public EventCallback<bool> OnChangeCallback { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// The label's "for" must match the checkbox id so that clicking the star toggles the
			// hidden input. A small button gets "ref1favourite-checkbox" and a normal one gets
			// "favourite-checkbox", so one of each can share a page without their labels
			// colliding.
			var checkboxId = (IsSmall ? "ref1" : "") + "favourite-checkbox";

			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "favorite-btn text-center " + (IsSmall ? "favorite-btn__small" : ""));
			builder.AddMarkupContent(2, "\r\n    ");
			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", true);
			builder.AddMarkupContent(5, "\r\n        ");
			builder.OpenElement(6, "input");
			builder.AddAttribute(7, "class", "d-none");
			builder.AddAttribute(8, "type", "checkbox");
			builder.AddAttribute(9, "id", checkboxId);
			builder.AddAttribute(10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeFunc));
			// The box is ticked from the parameter on every render, so the parent's value wins
			// whenever it re-renders this component.
			builder.AddAttribute(11, "checked", IsFavourited);
			builder.CloseElement();
			builder.AddMarkupContent(12, "\r\n        ");
			builder.OpenElement(13, "label");
			builder.AddAttribute(14, "for", checkboxId);
			builder.AddAttribute(15, "class", "favorite-btn__star");
			builder.AddMarkupContent(16, "\r\n\t\t\t");
			builder.AddMarkupContent(17, "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"29.484\" height=\"28.309\" viewBox=\"0 0 29.484 28.309\">\r\n\t\t\t\t<g id=\"star\" transform=\"translate(0.138 -0.351)\">\r\n\t\t\t\t\t<path id=\"Path_349\" data-name=\"Path 349\" d=\"M38.994,21.277a1.482,1.482,0,0,0-1.278-1.021l-8.064-.733L26.464,12.06a1.485,1.485,0,0,0-2.731,0l-3.188,7.463-8.065.732a1.485,1.485,0,0,0-.842,2.6l6.1,5.345-1.8,7.917a1.486,1.486,0,0,0,.578,1.533,1.472,1.472,0,0,0,1.631.073L25.1,33.564l6.953,4.157a1.485,1.485,0,0,0,2.21-1.6l-1.8-7.917,6.1-5.345a1.486,1.486,0,0,0,.434-1.578Zm0,0\" transform=\"translate(-10.494 -10.059)\" fill=\"transparent\" stroke=\"#282e44\" stroke-width=\"1.5\"></path>\r\n\t\t\t\t</g>\r\n\t\t\t</svg>\r\n\t\t");
			builder.CloseElement();
			builder.AddMarkupContent(18, "\r\n    ");
			builder.CloseElement();
			builder.AddMarkupContent(19, "\r\n    ");
			builder.AddMarkupContent(20, "<div class=\"favorite-btn__text\">Favorite</div>\r\n");
			builder.CloseElement();
		}

		/// <summary>
		/// Stores the ticked state before notifying the parent, so the local value already matches
		/// what the parent receives.
		/// </summary>
		protected async Task OnChangeFunc(ChangeEventArgs e)
		{
			IsFavourited = (bool)e.Value;
			await OnChangeCallback.InvokeAsync(IsFavourited);
        }
	}
}

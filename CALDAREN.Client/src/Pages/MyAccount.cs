/*
 * Account page with two hand-built forms, one for the user's name, phone and email and one for
 * setting a new password. OnInitializedAsync loads the preferences and keeps a separate copy in
 * Model. The details form appears only once that load yields a value. Each submit follows the same
 * path: clear the form's CustomValidator, set a busy flag that disables its button, send the
 * update, then show server field errors through that validator or apply the success. A changed
 * email signs the user out. AddValidators and AddInputText emit the shared validator trio and
 * input fields inside their own regions.
 */
namespace CALDAREN.Client.Pages
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Net.Http;
	using System.Net.Http.Json;
	using System.Threading.Tasks;
	using Microsoft.AspNetCore.Authorization;
	using Microsoft.AspNetCore.Components;
	using Microsoft.AspNetCore.Components.Forms;
	using Microsoft.AspNetCore.Components.Rendering;
	using Microsoft.AspNetCore.Components.Web;
	using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
	using CALDAREN.Client.Components;
	using CALDAREN.Client.Interfaces;
	using CALDAREN.Client.Nav;
	using CALDAREN.Client.State;
	using CALDAREN.Shared.Models;

	[Authorize]
	[Route("/myaccount")]
	public class MyAccount : ViewModelBase
	{
		/// <summary>
		/// Markup shown in place of a submit button's label while its request is running.
		/// </summary>
		private const string LoadingImage =
			"<img class=\"ml-1\" style=\"height: 20px\" src=\"Assets/loading_bars_white.gif\" alt=\"loading\">";

		[Inject]
		private SignOutSessionStateManager SignOutManager { get; set; }

		[Inject]
		private NavigationManager Navigation { get; set; }

		[Inject]
		private IPreferences _preferences { get; set; }

		[CascadingParameter(Name = "ErrorComponent")]
		protected IErrorComponent ErrorComponent { get; set; }

		/// <summary>
		/// Form model for the details card; while null the card is not rendered at all.
		/// </summary>
		private UserPreferences userPreferences;
		/// <summary>
		/// Starts empty, so the Security form renders immediately without waiting for any load.
		/// </summary>
		private UserPassword userPassword = new UserPassword();
		/// <summary>
		/// Filled by the component reference capture in AddValidators when the form renders. The
		/// submit handlers use it, and they can only run after that render.
		/// </summary>
		private CustomValidator customValidator;
		private CustomValidator passwordValidator;

		private bool isPreferencesBusy;
		private bool isPasswordBusy;
		/// <summary>
		/// True after a successful password change until the next submit; it switches the button to
		/// the confirmation label.
		/// </summary>
		private bool passwordUpdated;

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<Header>(0);
			builder.CloseComponent();
			builder.AddMarkupContent(1, "<div class=\"my-account__nav-margin\"></div>");

			builder.OpenElement(2, "main");
			builder.AddAttribute(3, "class", "row my-account m-0");

			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "col-12");
			builder.AddMarkupContent(6, "<h4 class=\"my-account__titles mx-auto\">My details</h4>");
			if (userPreferences != null)
			{
				builder.OpenElement(7, "div");
				builder.AddAttribute(8, "class", "my-account__card mx-auto");
				builder.OpenComponent<EditForm>(9);
				builder.AddAttribute(10, "Model", userPreferences);
				builder.AddAttribute(11, "OnValidSubmit",
					EventCallback.Factory.Create<EditContext>(this, HandleValidUserDetailsSubmit));
				// The EditContext is ignored; the method group fills the RenderFragment and reads
				// the page's own fields.
				builder.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => BuildUserDetailsForm));
				builder.CloseComponent();
				builder.CloseElement();
			}
			builder.CloseElement();

			builder.OpenElement(13, "div");
			builder.AddAttribute(14, "class", "col-12");
			builder.AddMarkupContent(15, "<h4 class=\"my-account__titles mx-auto\">Security</h4>");
			builder.OpenElement(16, "div");
			builder.AddAttribute(17, "class", "my-account__card mx-auto");
			builder.OpenComponent<EditForm>(18);
			builder.AddAttribute(19, "Model", userPassword);
			builder.AddAttribute(20, "OnValidSubmit",
				EventCallback.Factory.Create<EditContext>(this, HandleValidUserPasswordSubmit));
			builder.AddAttribute(21, "ChildContent", (RenderFragment<EditContext>)(context => BuildUserPasswordForm));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();
		}

		private void BuildUserDetailsForm(RenderTreeBuilder builder)
		{
			AddValidators(builder, 0, validator => customValidator = validator);

			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "class", "form-group");
			builder.AddMarkupContent(3, "<label asp-for=\"Name\">Name</label>");
			AddInputText(builder, 4, "Name", false, userPreferences.FullName,
				value => userPreferences.FullName = value, () => userPreferences.FullName);
			builder.CloseElement();

			builder.OpenElement(5, "div");
			builder.AddAttribute(6, "class", "form-group");
			builder.AddMarkupContent(7, "<label asp-for=\"PhoneNumber\">Phone</label>");
			AddInputText(builder, 8, "PhoneNumber", false, userPreferences.PhoneNumber,
				value => userPreferences.PhoneNumber = value, () => userPreferences.PhoneNumber);
			builder.CloseElement();

			builder.OpenElement(9, "div");
			builder.AddAttribute(10, "class", "form-group");
			AddInputText(builder, 11, "Email", false, userPreferences.Email,
				value => userPreferences.Email = value, () => userPreferences.Email);
			// Label placed after the input as a note about the logout that follows an email
			// change.
			builder.AddMarkupContent(12, "<label asp-for=\"Email\"><small>*Changing email requires you to logout</small></label>");
			builder.CloseElement();

			builder.OpenElement(13, "button");
			builder.AddAttribute(14, "type", "submit");
			builder.AddAttribute(15, "class", "btn btn-primary btn-block");
			// Disabling while busy keeps a second submit from starting during a pending update.
			builder.AddAttribute(16, "disabled", isPreferencesBusy);
			if (isPreferencesBusy)
				builder.AddMarkupContent(17, LoadingImage);
			else
				builder.AddMarkupContent(18, "<span>Update</span>");
			builder.CloseElement();
		}

		private void BuildUserPasswordForm(RenderTreeBuilder builder)
		{
			AddValidators(builder, 0, validator => passwordValidator = validator);

			builder.OpenElement(1, "div");
			builder.AddAttribute(2, "class", "form-group");
			builder.AddMarkupContent(3, "<label asp-for=\"Password\">Password</label>");
			AddInputText(builder, 4, "Password", true, userPassword.Password,
				value => userPassword.Password = value, () => userPassword.Password);
			builder.CloseElement();

			builder.OpenElement(5, "div");
			builder.AddAttribute(6, "class", "form-group");
			builder.AddMarkupContent(7, "<label asp-for=\"ConfirmPassword\">Confirm password</label>");
			AddInputText(builder, 8, "ConfirmPassword", true, userPassword.ConfirmPassword,
				value => userPassword.ConfirmPassword = value, () => userPassword.ConfirmPassword);
			builder.CloseElement();

			builder.OpenElement(9, "button");
			builder.AddAttribute(10, "type", "submit");
			builder.AddAttribute(11, "class", "btn btn-primary btn-block");
			builder.AddAttribute(12, "disabled", isPasswordBusy);
			// Busy takes precedence over the confirmation, which takes precedence over the default
			// label.
			if (isPasswordBusy)
				builder.AddMarkupContent(13, LoadingImage);
			else if (passwordUpdated)
				builder.AddMarkupContent(14,
					"<span>Password updated</span>" +
					"<img class=\"my-account__tick ml-2\" alt=\"tick svg\" src=\"Assets/tick_blue.svg\">");
			else
				builder.AddMarkupContent(15, "<span>Change password</span>");
			builder.CloseElement();
		}

		private void AddValidators(RenderTreeBuilder builder, int sequence, Action<CustomValidator> captureValidator)
		{
			// The region gives this helper its own sequence numbering, so its inner 0–3 cannot
			// clash with the caller's numbers; the caller spends only the one sequence it passes
			// in.
			builder.OpenRegion(sequence);
			builder.OpenComponent<DataAnnotationsValidator>(0);
			builder.CloseComponent();
			builder.OpenComponent<CustomValidator>(1);
			// Hands the rendered CustomValidator to the caller's callback, letting each form store
			// its own validator in a different field.
			builder.AddComponentReferenceCapture(2, component => captureValidator((CustomValidator)component));
			builder.CloseComponent();
			builder.OpenComponent<ValidationSummary>(3);
			builder.CloseComponent();
			builder.CloseRegion();
		}

		private void AddInputText(RenderTreeBuilder builder, int sequence, string id, bool isPassword,
			string value, Action<string> setValue, Expression<Func<string>> valueExpression)
		{
			builder.OpenRegion(sequence);
			builder.OpenComponent<InputText>(0);
			builder.AddAttribute(1, "id", id);
			if (isPassword)
				builder.AddAttribute(2, "type", "password");
			builder.AddAttribute(3, "class", "form-control");
			// Attributes 2 and 4 are emitted only for password inputs; fixed numbers keep the diff
			// stable either way.
			if (isPassword)
				builder.AddAttribute(4, "autocomplete", "off");
			builder.AddAttribute(5, "Value", value);
			// The setter writes edits back to the model; ValueExpression identifies the field for
			// validation messages, so the setter and expression must name the same property.
			builder.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
			builder.AddAttribute(7, "ValueExpression", valueExpression);
			builder.CloseComponent();
			builder.CloseRegion();
		}

		protected override async Task OnInitializedAsync()
		{
			await this.GetUserPreferences();
		}

		private async Task GetUserPreferences()
		{
			userPreferences = await _preferences.GetUserPreferences();
			// A copy: the form edits userPreferences, and the submit compares its email with Model's.
			if (userPreferences != null)
				Model.UserPreferences = new UserPreferences { DisplayDateFormat = userPreferences.DisplayDateFormat,
					PhoneNumber = userPreferences.PhoneNumber, Email = userPreferences.Email, FullName = userPreferences.FullName };
		}

		private async Task HandleValidUserDetailsSubmit()
		{
			// Removes server errors from the previous attempt before the new request.
			customValidator.ClearErrors();
			isPreferencesBusy = true;

			// A failed call, or an error answer without a readable list, is shown and frees the button.
			try
			{
				var response = await _preferences.UpdateUserDetails(userPreferences);
				if (!response.IsSuccessStatusCode)
				{
					// Error bodies are read as field name to message list and shown by the
					// validator; an empty dictionary displays nothing.
					var errorResponse = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
					if (errorResponse.Count() > 0)
					{
						customValidator.DisplayErrors(errorResponse);
					}
				}
				else
				{
					// Only name and phone are copied into Model, so Model still holds the loaded
					// email for the comparison that follows. Loaded "a@x" with the form now
					// holding "b@x" takes the sign-out branch.
					Model.UserPreferences.FullName = userPreferences.FullName;
					Model.UserPreferences.PhoneNumber = userPreferences.PhoneNumber;

					if (userPreferences.Email != Model.UserPreferences.Email)
					{
						// Records the sign-out state before navigating, so the authentication
						// logout route proceeds with the logout.
						await SignOutManager.SetSignOutState();
						Navigation.NavigateTo("authentication/logout");
					}

					StateHasChanged();
				}
			}
			catch (Exception e)
			{
				ErrorComponent.ShowError(e.Message, e.StackTrace);
			}

			// Reached after success and after a caught failure alike, so the button is re-enabled
			// either way.
			isPreferencesBusy = false;
		}

		private async Task HandleValidUserPasswordSubmit()
		{
			passwordValidator.ClearErrors();

			isPasswordBusy = true;
			// Cleared at the start so a previous confirmation does not show while the new request
			// runs.
			passwordUpdated = false;

			try
			{
				var response = await _preferences.UpdateUserPassword(userPassword);
				if (!response.IsSuccessStatusCode)
				{
					var errorResponse = await response.Content.ReadFromJsonAsync<Dictionary<string, List<string>>>();
					if (errorResponse.Count() > 0)
					{
						passwordValidator.DisplayErrors(errorResponse);
					}
				}
				else
				{
					// Emptying both fields after success means the next change starts from a blank
					// form.
					userPassword.Password = "";
					userPassword.ConfirmPassword = "";
					passwordUpdated = true;
				}
			}
			catch (Exception e)
			{
				ErrorComponent.ShowError(e.Message, e.StackTrace);
			}

			isPasswordBusy = false;
		}
	}
}

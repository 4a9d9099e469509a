using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Collections.Generic;

namespace CALDAREN.Client.State
{
    /// <summary>
    /// Links the backend validation model to the form.  Can pass it a variety of localization classname and error text exactly as given from the API
    /// There are methods for displaying and clearing errors on the form.
    /// </summary>
    public class CustomValidator : ComponentBase
    {
        #pragma warning disable CS1591
        [CascadingParameter] EditContext CurrentEditContext { get; set; }
        #pragma warning restore CS1591

        private ValidationMessageStore messageStore;

        protected override void OnInitialized()
        {
            // The component must sit inside an EditForm that supplies the cascading EditContext. A
            // null context makes this constructor throw.
            messageStore = new ValidationMessageStore(CurrentEditContext);
            // Clearing everything on validation means server errors last only until the next
            // submit. Editing a field removes only that field's messages.
            CurrentEditContext.OnValidationRequested += (s, e) => messageStore.Clear();
            CurrentEditContext.OnFieldChanged += (s, e) => messageStore.Clear(e.FieldIdentifier);
        }

        /// <summary>
        /// Displays errors with the message store, which the validation component hooks into
        /// </summary>
        /// <param name="errors">A dictionary of errors with the following key</param>        
        public void DisplayErrors(Dictionary<string, List<string>> errors)
        {
            foreach (var err in errors)
            {
                // Keys are taken as property names on the form's model, so "Email" attaches to its
                // Email field. Add appends, so repeated calls without clearing accumulate
                // messages.
                messageStore.Add(CurrentEditContext.Field(err.Key), err.Value);
            }

            // Validation components re-render only after this notification.
            CurrentEditContext.NotifyValidationStateChanged();
        }

        /// <summary>
        /// Clears the error message store and the validation component
        /// </summary>        
        public void ClearErrors()
        {
            messageStore.Clear();
            CurrentEditContext.NotifyValidationStateChanged();
        }
    }
}

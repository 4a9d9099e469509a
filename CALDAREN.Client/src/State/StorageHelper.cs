/*
 * Withholds its child content until the saved AppViewState has been restored into the shared
 * IAppViewState model. OnInitializedAsync reads a JSON string through stateManager.load, copies
 * chosen properties onto the model and resets the rest to defaults. It then subscribes to
 * PropertyChanged so each later change saves the whole model through stateManager.save, and only
 * then marks loading done so ChildContent renders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.State
{
    public class StorageHelper : ComponentBase
    {
        // loads the saved AppViewState through the stateManager script
        // handles the storing and loading of values automatically

        private bool hasLoaded;

        /// <summary>
        /// Fixed sequence numbers let the renderer swap the loading placeholder for ChildContent
        /// once hasLoaded turns true.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (hasLoaded)
            {
                builder.AddContent(0, ChildContent);
                return;
            }
            builder.AddContent(1, "    ");
            builder.AddMarkupContent(2, "<p>AppViewState Loading...</p>\r\n");
        }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Inject]
        private IAppViewState Model { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        private bool isDeserializing; // prevent the deserialization of data from triggering the property changed event and another serialization on load

        protected override async Task OnInitializedAsync()
        {
            // The "AppViewState" key must match the one passed to stateManager.save, or saved
            // state is never read back.
            var data = await JsRuntime.InvokeAsync<string>("stateManager.load", "AppViewState");

            if(!string.IsNullOrEmpty(data))
            {
                try
                {
                    // Malformed JSON throws and is only logged, while a JSON null yields null and
                    // is skipped; either way the model keeps its injected values.
                    var stored = JsonSerializer.Deserialize<AppViewState>(data);
                    if (stored != null)
                    {
                        isDeserializing = true;
                        Model.CaldarenSite = stored.CaldarenSite;
                        Model.ViewToggle = stored.ViewToggle;
                        Model.UserSiteAccesses = stored.UserSiteAccesses;
                        Model.UnreadAlertCount = stored.UnreadAlertCount;
                        Model.ActiveUserDevice = stored.ActiveUserDevice;
                        Model.StoredDashboardData = stored.StoredDashboardData;
                        Model.StoredMostReadData = stored.StoredMostReadData;
                        Model.StoredEventsData = stored.StoredEventsData;
                        Model.StoredResearchData = stored.StoredResearchData;
                        Model.GlobalCommentariesData = stored.GlobalCommentariesData;
                        Model.GlobalLastUpdated = stored.GlobalLastUpdated;
                        Model.SearchIdeasData = stored.SearchIdeasData;
                        Model.SearchIdeasLastUpdated = stored.SearchIdeasLastUpdated;
                        // Not restored from storage: every session starts with archived items and
                        // read alerts hidden and with the MA, HC, SS and SC filters selected.
                        Model.ShowMAArchived = false; // reset archived toggles
                        Model.ShowSSArchived = false;
                        Model.ShowReadAlerts = false;
                        Model.Filters = new List<IdeaType> { IdeaType.MA, IdeaType.HC, IdeaType.SS, IdeaType.SC }; // default filters
                        Model.IdeaNavBtns = new List<IdeaNavBtns>();
                        isDeserializing = false;
                    }
                }
                catch(Exception ex)
                {
                    // couldn't load
                    Console.WriteLine(ex);
                }
            }

            // add the property changed event handler after loading
            // this will save model values to storage whenever a property changes
            Model.PropertyChanged += async (o, e) =>
            {
                if (isDeserializing) return;
                // Serialises the whole model on any property change; the cast throws unless the
                // injected IAppViewState is an AppViewState instance.
                var json = JsonSerializer.Serialize((AppViewState)Model);
                await JsRuntime.InvokeAsync<object>("stateManager.save", "AppViewState", json);
            };

            // Set even when storage was empty or its JSON failed to parse, so those cases still
            // show ChildContent.
            hasLoaded = true;
        }
    }
}

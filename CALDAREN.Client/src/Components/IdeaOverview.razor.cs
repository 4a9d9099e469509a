/*
 * On initialization, takes the nav button list from the shared model and adds an Overview entry
 * when the supplied idea has overview content.
 */
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using CALDAREN.Client.State;
using CALDAREN.Shared.Enums;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.Components
{
    public partial class IdeaOverview : ViewModelBase
    {
        private List<IdeaNavBtns> _ideaNavBtns;

        [Parameter]
        public Idea Idea { get; set; }

        [Parameter]
        public string IdeaType { get; set; }

        protected async override Task OnInitializedAsync()
        {
            _ideaNavBtns = Model.IdeaNavBtns;
            // Idea is a parameter that may be unset, so the entry is added only when both the idea
            // and its overview text exist.
            if (Idea != null && Idea.Overview.OverView != null)
            {
                _ideaNavBtns.Add(IdeaNavBtns.Overview);
            }
        }
    }
}

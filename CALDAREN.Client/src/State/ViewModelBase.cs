using Microsoft.AspNetCore.Components;
using System;
using CALDAREN.Shared.Models;

namespace CALDAREN.Client.State
{
    public class ViewModelBase : ComponentBase, IDisposable
    {
        private bool disposedValue;

        /// <summary>
        /// Model is injected as our state - ie we also register this as a singleton
        /// </summary>
        [Inject]
        public IAppViewState Model { get; set; }

        protected override void OnAfterRender(bool firstRender)
        {
            // Subscribing only on the first render means changes raised before then do not refresh
            // the component. A component disposed before it ever rendered never subscribed, and
            // the -= in Dispose is then a no-op.
            if (firstRender)
            {
                //bind current component model prop changed to refresh whatever component is using this
                Model.PropertyChanged += Model_PropertyChanged;
            }

            base.OnAfterRender(firstRender);
        }

        //propname can act as an arg here
        private void Model_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // PropertyChanged can fire outside the renderer's context, and StateHasChanged must
            // run on it. The Task from InvokeAsync is not awaited.
            InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // allow the GC to collect by removing this delegate
                    Model.PropertyChanged -= Model_PropertyChanged;
                }
             
                disposedValue = true;
            }
        }

        public void Dispose()
        {            
            Dispose(true);
        }
    }
}

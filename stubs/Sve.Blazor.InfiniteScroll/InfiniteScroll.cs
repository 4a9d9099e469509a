// Stand-in for the NuGet package Sve.Blazor.InfiniteScroll (component InfiniteScroll).
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Sve.Blazor.InfiniteScroll.Components
{
    /// <summary>
    /// Renders ChildContent and raises ObservableTargetReached(true) each time the element whose id
    /// is ObserverTargetId scrolls into view. The element may appear, vanish or be re-created later.
    /// </summary>
    public class InfiniteScroll : ComponentBase, IAsyncDisposable
    {
        private const string ModulePath = "./_content/Sve.Blazor.InfiniteScroll/infiniteScroll.js";

        private IJSObjectReference module;
        private IJSObjectReference observer;
        private DotNetObjectReference<InfiniteScroll> selfReference;
        private bool disposed;

        [Inject] private IJSRuntime JS { get; set; }

        [Parameter] public string ObserverTargetId { get; set; }

        [Parameter] public EventCallback<bool> ObservableTargetReached { get; set; }

        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                selfReference = DotNetObjectReference.Create(this);
                module = await JS.InvokeAsync<IJSObjectReference>("import", ModulePath);
                observer = await module.InvokeAsync<IJSObjectReference>("observe", selfReference, ObserverTargetId);
                if (disposed)
                {
                    // Disposed while the module was loading.
                    await ReleaseAsync();
                }
            }
            else if (observer != null && !disposed)
            {
                // The target may have been added, removed or replaced by this render.
                await observer.InvokeVoidAsync("refresh", ObserverTargetId);
            }
        }

        /// <summary>Called from JavaScript when the target element enters the viewport.</summary>
        [JSInvokable]
        public Task OnTargetReached()
        {
            if (disposed)
            {
                return Task.CompletedTask;
            }
            return InvokeAsync(() => ObservableTargetReached.InvokeAsync(true));
        }

        public async ValueTask DisposeAsync()
        {
            disposed = true;
            await ReleaseAsync();
        }

        private async Task ReleaseAsync()
        {
            try
            {
                if (observer != null)
                {
                    await observer.InvokeVoidAsync("dispose");
                    await observer.DisposeAsync();
                }
                if (module != null)
                {
                    await module.DisposeAsync();
                }
            }
            catch (JSDisconnectedException)
            {
                // The circuit or page is gone; there is nothing left to disconnect.
            }
            observer = null;
            module = null;
            selfReference?.Dispose();
            selfReference = null;
        }
    }
}

// Stand-in for the NuGet package BlazorPro.BlazorSize (component MediaQuery).
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace BlazorPro.BlazorSize
{
    /// <summary>
    /// Tracks a CSS media query through window.matchMedia and reports whether it matches, once
    /// after the first render and again on every change. Use with @bind-Matches. Renders nothing.
    /// </summary>
    public class MediaQuery : ComponentBase, IAsyncDisposable
    {
        private const string ModulePath = "./_content/BlazorPro.BlazorSize/mediaQuery.js";

        private IJSObjectReference module;
        private IJSObjectReference listener;
        private DotNetObjectReference<MediaQuery> selfReference;
        private string listenedMedia;
        private bool disposed;

        [Inject] private IJSRuntime JS { get; set; }

        /// <summary>The media query, e.g. "(max-width: 991.98px)".</summary>
        [Parameter] public string Media { get; set; }

        [Parameter] public bool Matches { get; set; }

        [Parameter] public EventCallback<bool> MatchesChanged { get; set; }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                selfReference = DotNetObjectReference.Create(this);
                module = await JS.InvokeAsync<IJSObjectReference>("import", ModulePath);
                listenedMedia = Media;
                listener = await module.InvokeAsync<IJSObjectReference>("listen", selfReference, Media);
                if (disposed)
                {
                    await ReleaseAsync();
                    return;
                }
                await OnMediaChanged(await listener.InvokeAsync<bool>("matches"));
            }
            else if (listener != null && !disposed && Media != listenedMedia)
            {
                listenedMedia = Media;
                await OnMediaChanged(await listener.InvokeAsync<bool>("setMedia", Media));
            }
        }

        /// <summary>Called from JavaScript when the media query starts or stops matching.</summary>
        [JSInvokable]
        public Task OnMediaChanged(bool matches)
        {
            if (disposed || matches == Matches)
            {
                return Task.CompletedTask;
            }
            // Remembered here too, so a parent that does not re-render is not told the same value twice.
            Matches = matches;
            return InvokeAsync(() => MatchesChanged.InvokeAsync(matches));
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
                if (listener != null)
                {
                    await listener.InvokeVoidAsync("dispose");
                    await listener.DisposeAsync();
                }
                if (module != null)
                {
                    await module.DisposeAsync();
                }
            }
            catch (JSDisconnectedException)
            {
                // The circuit or page is gone; there is nothing left to remove.
            }
            listener = null;
            module = null;
            selfReference?.Dispose();
            selfReference = null;
        }
    }
}

// Stand-in for the NuGet package BlazorPro.BlazorSize: follows one media query with
// window.matchMedia and tells .NET each time its match changes.
export function listen(dotNetRef, media) {
    let list = null;

    const onChange = event => dotNetRef.invokeMethodAsync('OnMediaChanged', event.matches);

    function setMedia(newMedia) {
        if (list) {
            list.removeEventListener('change', onChange);
        }
        list = window.matchMedia(newMedia || 'all');
        list.addEventListener('change', onChange);
        return list.matches;
    }

    setMedia(media);

    return {
        matches: () => list.matches,
        setMedia: setMedia,
        dispose: () => list.removeEventListener('change', onChange)
    };
}

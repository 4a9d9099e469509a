// Stand-in for the NuGet package Sve.Blazor.InfiniteScroll: watches the element with a given id
// and tells .NET each time it scrolls into view.
export function observe(dotNetRef, targetId) {
    let id = targetId;
    let current = null;

    const intersection = new IntersectionObserver(entries => {
        for (const entry of entries) {
            if (entry.isIntersecting) {
                dotNetRef.invokeMethodAsync('OnTargetReached');
            }
        }
    });

    // Looks the target up again; observes it only if it is a different element than before.
    function refresh(newId) {
        if (newId !== undefined) {
            id = newId;
        }
        const element = id ? document.getElementById(id) : null;
        if (element === current) {
            return;
        }
        if (current) {
            intersection.unobserve(current);
        }
        current = element;
        if (element) {
            intersection.observe(element);
        }
    }

    // Catches a target added or replaced by a child component's own render.
    const mutation = new MutationObserver(() => refresh());
    mutation.observe(document.body, { childList: true, subtree: true });

    refresh();

    return {
        refresh: refresh,
        dispose: () => {
            mutation.disconnect();
            intersection.disconnect();
            current = null;
        }
    };
}

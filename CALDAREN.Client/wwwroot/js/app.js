// Functions the client calls through JS interop and from its markup.
window.stateManager = {
    load: function (key) { return window.localStorage.getItem(key); },
    save: function (key, json) { window.localStorage.setItem(key, json); }
};

// Scrolls to an element, leaving room for the fixed header. The header and the page above the
// element can still grow (an idea's nav buttons and sections load after it), so for a few seconds
// each change of their size scrolls again.
window.scrollPageToId = function (id) {
    var element = document.getElementById(id);
    if (!element) return;
    var header = document.querySelector('.header.fixed-top');
    var scroll = function () {
        var offset = header ? header.offsetHeight : 0;
        window.scrollTo({ top: element.getBoundingClientRect().top + window.pageYOffset - offset, behavior: 'smooth' });
    };
    scroll();
    var observer = new ResizeObserver(scroll);
    if (header) observer.observe(header);
    observer.observe(document.body);
    setTimeout(function () { observer.disconnect(); }, 3000);
};

window.scrollToTop = function () { window.scrollTo(0, 0); };

// Underlines the clicked nav button and clears the others that match the selector.
window.addNavUnderline = function (buttonId, selector) {
    document.querySelectorAll(selector).forEach(function (button) { button.classList.remove('active'); });
    var button = document.getElementById(buttonId);
    if (button) button.classList.add('active');
};

window.bootstrapInteropt = {
    showModal: function (id) { $('#' + id).modal('show'); }
};

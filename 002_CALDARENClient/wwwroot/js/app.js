// Functions the client calls through JS interop and from its markup.
window.stateManager = {
    load: function (key) { return window.localStorage.getItem(key); },
    save: function (key, json) { window.localStorage.setItem(key, json); }
};

// Scrolls to an element, leaving room for the fixed header.
window.scrollPageToId = function (id) {
    var element = document.getElementById(id);
    if (!element) return;
    var header = document.querySelector('.header.fixed-top');
    var offset = header ? header.offsetHeight : 0;
    window.scrollTo({ top: element.getBoundingClientRect().top + window.pageYOffset - offset, behavior: 'smooth' });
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

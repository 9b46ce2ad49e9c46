(function () {
    if (document.getElementById('eplScrollBarDarkStyle')) return;
    var style = document.createElement('style');
    style.id = 'eplScrollBarDarkStyle';
    style.textContent = '::-webkit-scrollbar{width:12px;height:12px;background-color:#2b2b2b}'
        + '::-webkit-scrollbar-thumb{background-color:#5a5a5a;border-radius:6px}'
        + '::-webkit-scrollbar-corner{background-color:#2b2b2b}';
    (document.head || document.documentElement).appendChild(style);
})();

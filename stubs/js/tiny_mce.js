// Stand-in for the TinyMCE 3 editor (not TinyMCE): the editor stays the page's plain text area.
// It holds what SectionEdit's start script calls: PrepareTinyPlugin(images, files, icon, fileText,
// imgText) puts a menu of the page's images and files, under the texts given, above the text area,
// and insertContent(text) inserts the text at the text area's caret.
function editorTextArea() { return document.getElementsByTagName('textarea')[0]; }

function insertContent(text) {
    var area = editorTextArea(), start = area.selectionStart;
    area.value = area.value.substring(0, start) + text + area.value.substring(area.selectionEnd);
    area.selectionStart = area.selectionEnd = start + text.length;
    area.focus();
}

function PrepareTinyPlugin(images, files, icon, fileText, imgText) {
    var menu = document.createElement('div'), area = editorTextArea();
    menu.className = 'EditorMenu';
    menu.appendChild(document.createElement('img')).src = icon;
    addEditorMenu(menu, imgText, images);
    addEditorMenu(menu, fileText, files);
    area.parentNode.insertBefore(menu, area);
}

function addEditorMenu(menu, text, items) {
    if (items.length == 0) return;
    var select = menu.appendChild(document.createElement('select'));
    select.options.add(new Option(text, ''));
    for (var i = 0; i < items.length; i++) select.options.add(new Option(items[i].title, i));
    select.onchange = function () {
        if (select.value !== '') items[select.value].onclick();
        select.selectedIndex = 0;
    };
}

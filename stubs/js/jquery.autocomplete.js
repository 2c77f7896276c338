// Stand-in for the jQuery autocomplete plug-in (not the real plug-in): $(input).autocomplete(url)
// asks url?q=<typed text> as the user types, lists the names of the answer's lines ("name|segment"
// or a name alone) under the box, and a picked name fills the box.
(function ($) {
    $.fn.autocomplete = function (url) {
        return this.each(function () {
            var input = $(this).attr('autocomplete', 'off');
            var list = $('<ul class="ac_results"></ul>').css({ position: 'absolute', background: '#fff', border: '1px solid #999', listStyle: 'none', margin: 0, padding: 0 }).hide().insertAfter(input);
            input.bind('keyup', function () {
                var typed = input.val();
                if (typed.length == 0) { list.hide(); return; }
                $.get(url, { q: typed }, function (data) {
                    if (input.val() != typed) return;
                    list.empty();
                    $.each(data.split('\n'), function (i, line) {
                        var name = line.split('|')[0];
                        if (name) $('<li></li>').text(name).css('cursor', 'pointer').mousedown(function () { input.val(name); list.hide(); }).appendTo(list);
                    });
                    list.toggle(list.children().length > 0);
                }, 'text');
            }).bind('blur', function () { list.hide(); });
        });
    };
})(jQuery);

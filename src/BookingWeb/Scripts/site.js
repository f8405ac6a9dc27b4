/*
 * The one script every page shares.
 * - <form data-post>: posted as the action expects (FormData, files included); the answer's Message
 *   goes into the form's .msg element; on Success the page goes to the answer's Url, else to the
 *   form's data-next, else reloads the lists of the page. Rows inside [data-rows] are renumbered
 *   (X[0], X[1], ...; the last index of a name) before posting, so the binder sees one list. A form
 *   [data-rows-into=tbodyId] adds the answer's List as rows of that body instead.
 * - <table data-list="url">: filled from a list action with offset/limit (and sort/order from
 *   th[data-sort], and the fields of the form named by data-filter); its <template> row takes
 *   {FIELD} placeholders; .prev/.next buttons after the table page it, .msg beside it shows the
 *   answer's Message and [data-sum=FIELD] the sum of that field; a button [data-list-url] with
 *   data-target=tableId (re)loads that table from its url.
 * - [data-fill=formId] inside a row fills that form from the row; [data-add] / [data-remove] add and
 *   remove rows of a [data-rows] body from its <template>; a button [data-code=field] posts that
 *   field as the mobile to its data-url (the SMS code).
 * - a cell [data-each=LIST] of a list row repeats its inner <template> ([[FIELD]] placeholders) for
 *   each element of that row's LIST; <datalist data-suggest=url data-field=F> takes its options from
 *   a Suggest action; <select data-templates=url data-target=formId> lists saved templates and fills
 *   the form from the chosen one, and a form [data-content-from=formId] posts that form as CONTENT.
 */
var bk = {
    post: function (url, data) {
        return fetch(url, { method: 'POST', body: data, credentials: 'same-origin' })
            .then(function (r) { return r.text(); })
            .then(function (t) { try { return JSON.parse(t); } catch (e) { return { Success: false, Message: t }; } });
    },
    esc: function (v) {
        return v === null || v === undefined ? '' : String(v).replace(/[&<>"']/g, function (c) { return '&#' + c.charCodeAt(0) + ';'; });
    },
    fillTemplate: function (tpl, row, re) {
        return tpl.replace(re || /\{(\w+)\}/g, function (m, k) { return bk.esc(row[k]); });
    },
    formJson: function (form) {
        var o = {};
        new FormData(form).forEach(function (v, k) { if (typeof v === 'string' && !(k in o)) { o[k] = v; } });
        return JSON.stringify(o);
    },
    renumber: function (form) {
        form.querySelectorAll('[data-rows]').forEach(function (body) {
            Array.prototype.forEach.call(body.children, function (tr, i) {
                tr.querySelectorAll('[name]').forEach(function (el) { el.name = el.name.replace(/\[\d+\](?!.*\[\d+\])/, '[' + i + ']'); });
            });
        });
    },
    load: function (table) {
        var data = new FormData(), filter = table.getAttribute('data-filter');
        if (filter) { data = new FormData(document.getElementById(filter)); }
        data.set('offset', table.bkOffset || 0);
        data.set('limit', table.getAttribute('data-limit') || 10);
        if (table.bkSort) { data.set('sort', table.bkSort); data.set('order', table.bkOrder); }
        return bk.post(table.getAttribute('data-list'), data).then(function (r) {
            var rows = r.DataList || r.Data || r.rows || r.ChangeList || (Array.isArray(r) ? r : []);
            table.bkTotal = r.Total !== undefined ? r.Total : (r.total !== undefined ? r.total : rows.length);
            var body = table.tBodies[0], tpl = table.querySelector('template').innerHTML;
            body.innerHTML = '';
            rows.forEach(function (row) {
                var t = document.createElement('tbody');
                t.innerHTML = bk.fillTemplate(tpl, row);
                t.querySelectorAll('[data-each]').forEach(function (cell) {
                    var inner = cell.querySelector('template').innerHTML;
                    cell.innerHTML = (row[cell.getAttribute('data-each')] || []).map(function (item) {
                        return bk.fillTemplate(inner, item, /\[\[(\w+)\]\]/g);
                    }).join('');
                });
                Array.prototype.slice.call(t.children).forEach(function (tr) { tr.bkRow = row; body.appendChild(tr); });
            });
            var info = table.parentNode.querySelector('.total'), msg = table.parentNode.querySelector('.msg');
            if (info) { info.textContent = (table.bkOffset || 0) + rows.length + ' / ' + table.bkTotal; }
            if (msg) { msg.textContent = r.Message || ''; }
            table.parentNode.querySelectorAll('[data-sum]').forEach(function (el) {
                el.textContent = rows.reduce(function (a, row) { return a + (+row[el.getAttribute('data-sum')] || 0); }, 0).toFixed(2);
            });
            table.dispatchEvent(new CustomEvent('loaded', { detail: r }));
            return r;
        });
    },
    loadAll: function () { document.querySelectorAll('table[data-list]').forEach(bk.load); }
};

document.addEventListener('submit', function (e) {
    var form = e.target;
    if (!form.hasAttribute('data-post')) { return; }
    e.preventDefault();
    bk.renumber(form);
    var source = form.getAttribute('data-content-from');
    if (source) { form.elements.CONTENT.value = bk.formJson(document.getElementById(source)); }
    var data = new FormData(form);
    if (e.submitter && e.submitter.name) { data.set(e.submitter.name, e.submitter.value); }
    var lists = document.querySelectorAll('table[data-filter="' + form.id + '"]');
    if (form.id && lists.length) { lists.forEach(function (t) { t.bkOffset = 0; bk.load(t); }); return; }
    bk.post(form.action, data).then(function (r) {
        var msg = form.querySelector('.msg'), into = form.getAttribute('data-rows-into');
        if (msg) { msg.textContent = r.Message || ''; }
        if (into && r.Success) {
            var body = document.getElementById(into), tpl = body.parentNode.querySelector('template').innerHTML;
            r.List.forEach(function (row) { body.insertAdjacentHTML('beforeend', bk.fillTemplate(tpl, row)); });
            return;
        }
        if (r.Success) {
            var next = r.Url || form.getAttribute('data-next');
            if (next) { location.href = next; } else { bk.loadAll(); }
        }
    });
});

document.addEventListener('click', function (e) {
    var el = e.target, table;
    if (el.matches('th[data-sort]')) {
        table = el.closest('table');
        table.bkOrder = table.bkSort === el.getAttribute('data-sort') && table.bkOrder === 'asc' ? 'desc' : 'asc';
        table.bkSort = el.getAttribute('data-sort');
        bk.load(table);
    } else if (el.matches('.prev, .next')) {
        table = el.parentNode.querySelector('table[data-list]');
        var limit = +(table.getAttribute('data-limit') || 10), off = (table.bkOffset || 0) + (el.matches('.next') ? limit : -limit);
        if (off >= 0 && off < table.bkTotal) { table.bkOffset = off; bk.load(table); }
    } else if (el.matches('[data-fill]')) {
        var form = document.getElementById(el.getAttribute('data-fill')), row = el.closest('tr').bkRow;
        Array.prototype.forEach.call(form.elements, function (f) { if (f.name in row) { f.value = row[f.name] === null ? '' : row[f.name]; } });
    } else if (el.matches('[data-add]')) {
        var body = document.getElementById(el.getAttribute('data-add'));
        body.insertAdjacentHTML('beforeend', body.parentNode.querySelector('template').innerHTML.replace(/\{\w+\}/g, ''));
    } else if (el.matches('[data-list-url]')) {
        table = document.getElementById(el.getAttribute('data-target'));
        table.setAttribute('data-list', el.getAttribute('data-list-url'));
        bk.load(table);
    } else if (el.matches('[data-code]')) {
        var d = new FormData(), owner = el.form;
        d.set('mobile', owner.elements[el.getAttribute('data-code')].value);
        bk.post(el.getAttribute('data-url'), d).then(function (r) { owner.querySelector('.msg').textContent = r.Message; });
    } else if (el.matches('[data-remove]')) {
        el.closest('tr').remove();
    }
});

document.addEventListener('change', function (e) {
    var el = e.target;
    if (el.matches('select[data-templates]') && el.value) {
        var form = document.getElementById(el.getAttribute('data-target')), content = JSON.parse(el.value);
        Array.prototype.forEach.call(form.elements, function (f) { if (f.name in content && f.type !== 'hidden') { f.value = content[f.name]; } });
    }
});

document.addEventListener('DOMContentLoaded', function () {
    bk.loadAll();
    document.querySelectorAll('datalist[data-suggest]').forEach(function (list) {
        fetch(list.getAttribute('data-suggest'), { credentials: 'same-origin' }).then(function (r) { return r.json(); }).then(function (r) {
            r.value.forEach(function (row) {
                var o = document.createElement('option');
                o.value = row[list.getAttribute('data-field')];
                list.appendChild(o);
            });
        });
    });
    document.querySelectorAll('select[data-templates]').forEach(function (sel) {
        fetch(sel.getAttribute('data-templates'), { credentials: 'same-origin' }).then(function (r) { return r.json(); }).then(function (list) {
            list.forEach(function (t) { sel.add(new Option(t.NAME, t.CONTENT)); });
        });
    });
});

/* Selnotec web UI: the pop-up calendar that AbstractPageController.WriteCalendar creates.
   Uses ARR_STRINGS, calDateFormat and calWeeksStartingMonday written by the base page. */
var A_CALENDARS = [];

function calendar(init, template) {
	this.init = init;
	this.template = template || {};
	this.popup = null;
	A_CALENDARS.push(this);
}

calendar.prototype.field = function () {
	var form = document.forms[this.init.formname] || document.getElementById(this.init.formname);
	return form ? form.elements[this.init.controlname] : null;
};

// calDateFormat is a lower-cased .NET pattern with yyyy turned into yy: dd, mm and yy (four digits).
calendar.prototype.format = function (d) {
	var two = function (n) { return (n < 10 ? '0' : '') + n; };
	return this.init.dataformat.replace('dd', two(d.getDate())).replace('mm', two(d.getMonth() + 1))
		.replace('yy', d.getFullYear()).replace(/\bd\b/, d.getDate()).replace(/\bm\b/, d.getMonth() + 1);
};

calendar.prototype.create = function () { };

calendar.prototype.showcal = function (month) {
	var self = this, t = this.template, first = month || new Date();
	first = new Date(first.getFullYear(), first.getMonth(), 1);
	if (this.popup) { this.popup.parentNode.removeChild(this.popup); }
	var img = document.getElementsByName(this.init.pictname)[0];
	var div = this.popup = document.createElement('div');
	div.className = t.popupclass;
	div.style.position = 'absolute';
	var r = img ? img.getBoundingClientRect() : { left: 0, bottom: 0 };
	div.style.left = (r.left + window.pageXOffset) + 'px';
	div.style.top = (r.bottom + window.pageYOffset) + 'px';
	var nav = function (label, title, delta) {
		var a = document.createElement('a');
		a.href = '#'; a.title = title; a.innerHTML = label;
		a.onclick = function () { self.showcal(new Date(first.getFullYear(), first.getMonth() + delta, 1)); return false; };
		div.appendChild(a);
	};
	nav('&laquo;', calLabelScrollToPreviousYear, -12);
	nav('&lsaquo;', calLabelScrollToPreviousMonth, -1);
	div.appendChild(document.createTextNode(' ' + ARR_STRINGS.long_month[first.getMonth()] + ' ' + first.getFullYear() + ' '));
	nav('&rsaquo;', calLabelScrollToNextMonth, 1);
	nav('&raquo;', calLabelScrollToNextYear, 12);
	var table = document.createElement('table'), row = table.insertRow(-1), i;
	for (i = 0; i < 7; i++) { row.insertCell(-1).innerHTML = ARR_STRINGS.short_days[(i + calWeeksStartingMonday) % 7]; }
	var offset = (first.getDay() - calWeeksStartingMonday + 7) % 7;
	var day = new Date(first.getFullYear(), first.getMonth(), 1 - offset);
	for (i = 0; i < 42; i++, day = new Date(day.getFullYear(), day.getMonth(), day.getDate() + 1)) {
		if (i % 7 === 0) { row = table.insertRow(-1); }
		var cell = row.insertCell(-1);
		if (day.getMonth() !== first.getMonth()) { continue; }
		cell.className = t.dayclass + (day.toDateString() === new Date().toDateString() ? ' ' + t.todayclass : '');
		cell.title = calLabelClickToSelect;
		cell.innerHTML = day.getDate();
		cell.onclick = (function (d) { return function () { self.select(d); }; })(day);
	}
	div.appendChild(table);
	document.body.appendChild(div);
};

calendar.prototype.select = function (d) {
	var field = this.field();
	if (field) { field.value = this.format(d); }
	this.popup.parentNode.removeChild(this.popup);
	this.popup = null;
	if (this.init.onclickday && typeof this.init.onclickday.func === 'function') { this.init.onclickday.func(this); }
};

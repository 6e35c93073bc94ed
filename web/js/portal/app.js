/* Selnotec web UI: objects the base page's inline scripts build (see AbstractPageController.BuildHtmlHeader). */

// One part of a short date: its position in the pattern and whether it is written with leading zeros.
function jsDatePart(index, padded) {
	this.index = index;
	this.padded = padded;
}

// The user's local settings: date separator, the three date parts, decimal and group separators.
// The separators arrive %uXXXX-escaped.
function jsLangSettings(dateSeparator, dayPart, monthPart, yearPart, decimalSeparator, groupSeparator) {
	this.dateSeparator = unescape(dateSeparator);
	this.dayPart = dayPart;
	this.monthPart = monthPart;
	this.yearPart = yearPart;
	this.decimalSeparator = unescape(decimalSeparator);
	this.groupSeparator = unescape(groupSeparator);
}

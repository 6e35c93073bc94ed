/* Selnotec web UI: calendar look (class names) for cal_code.js. */
var CAL_TEMPLATE = {
	'popupclass': 'CalPopup',
	'dayclass': 'CalDay',
	'todayclass': 'CalToday'
};

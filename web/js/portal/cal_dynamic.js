/* Selnotec web UI: closes an open calendar when the user clicks elsewhere on the page. */
document.addEventListener('click', function (e) {
	for (var i = 0; i < A_CALENDARS.length; i++) {
		var c = A_CALENDARS[i];
		if (c.popup && !c.popup.contains(e.target) && e.target.name !== c.init.pictname) {
			c.popup.parentNode.removeChild(c.popup);
			c.popup = null;
		}
	}
});

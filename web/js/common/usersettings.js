/* Selnotec web UI: user settings script every page loads; the default skin adds nothing to it. */

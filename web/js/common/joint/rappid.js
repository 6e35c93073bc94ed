/* Placeholder: the workflow designer's commercial diagramming library (joint/rappid.js) is served by no package
   registry, so it is not shipped here. Put the licensed file in its place to use the HTML5 workflow designer. */

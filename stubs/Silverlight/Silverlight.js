// Stand-in for Microsoft's Silverlight.js (resources:Silverlight/Silverlight.js), which the
// Silverlight pages load to embed the Silverlight plug-in: createObjectEx writes the plug-in's
// <object> into the parent element, with the load and error handlers.
var Silverlight = {
	createObjectEx: function (slParams) {
		var p = slParams.properties || {}, events = slParams.events || {}, id = slParams.id || "SilverlightPlugin";
		window["__" + id + "_load"] = events.onLoad;
		window["__" + id + "_error"] = events.onError;
		slParams.parentElement.innerHTML = '<object id="' + id + '" type="application/x-silverlight-2" data="data:application/x-silverlight-2," width="' + p.width + '" height="' + p.height + '">' +
			'<param name="source" value="' + slParams.source + '"/><param name="windowless" value="' + p.isWindowless + '"/>' +
			'<param name="onLoad" value="__' + id + '_load"/><param name="onError" value="__' + id + '_error"/>' +
			'<param name="minRuntimeVersion" value="' + p.version + '"/></object>';
	}
};

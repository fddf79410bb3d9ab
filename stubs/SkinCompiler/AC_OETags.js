// Stand-in for Adobe's AC_OETags.js (resources:SkinCompiler/AC_OETags.js), which the Flash pages load
// to find the Flash Player and to write the movie's <object>: DetectFlashVer compares the version
// of the browser's Flash plug-in with the one asked for; AC_FL_RunContent writes the object from
// its name/value pairs.
var isIE = navigator.appVersion.indexOf("MSIE") != -1;

function DetectFlashVer(major, minor, revision) {
	var plugin = navigator.plugins && navigator.plugins["Shockwave Flash"];
	var m = plugin ? /(\d+)\.(\d+)\s*[rd](\d+)/.exec(plugin.description) : null;
	if (!m)
		return false;
	var have = [+m[1], +m[2], +m[3]], want = [major, minor, revision];
	for (var i = 0; i < 3; i++)
		if (have[i] != want[i])
			return have[i] > want[i];
	return true;
}

function AC_FL_RunContent() {
	var a = arguments, attrs = "", params = "", src = "";
	for (var i = 0; i + 1 < a.length; i += 2) {
		var name = a[i].toLowerCase(), value = a[i + 1];
		if (name == "src")
			src = value + ".swf";
		else if (name == "width" || name == "height" || name == "id" || name == "name" || name == "align" || name == "type")
			attrs += " " + name + '="' + value + '"';
		else if (name != "pluginspage")
			params += '<param name="' + a[i] + '" value="' + value + '"/>';
	}
	document.write('<object data="' + src + '"' + attrs + '><param name="movie" value="' + src + '"/>' + params + '</object>');
}

// The Silverlight player's script: the page's plug-in (Silverlight.createObjectEx) loads the
// movie's XAML and calls Movie.Start; each frame's XAML comes from Data/Js/Frame_N.js (which
// adds it to CMCXmlParser._FilePathToXmlStringMap) and plays its Frame_N_Animation storyboard;
// FMimicOnFrameCompleted moves on to the next frame.
var CMCXmlParser = { _FilePathToXmlStringMap: { map: {}, Add: function (name, xaml) { this.map[name] = xaml; } } };

var Movie = {
	host: null,
	frame: 0,
	filesToDownload: [],

	Start: function (sender) {
		Movie.host = sender.getHost ? sender.getHost() : sender;
		if (Movie.InitFilesToDownload)
			Movie.InitFilesToDownload();
		Movie.ShowFrame(1);
	},

	OnSilverlightError: function (sender, args) {
		var log = document.getElementById("log");
		if (log)
			log.innerHTML += (args && args.errorMessage ? args.errorMessage : "Silverlight error") + "<br/>";
	},

	// Loads Data/Js/Frame_n.js once, then calls done.
	Load: function (name, done) {
		if (CMCXmlParser._FilePathToXmlStringMap.map[name]) { done(); return; }
		var script = document.createElement("script");
		script.type = "text/javascript";
		script.src = "Data/Js/" + name + ".js";
		script.onload = done;
		document.getElementsByTagName("head")[0].appendChild(script);
	},

	ShowFrame: function (n) {
		var name = "Frame_" + n;
		Movie.Load(name, function () {
			var xaml = CMCXmlParser._FilePathToXmlStringMap.map[name];
			if (!xaml)
				return;
			var content = Movie.host.content, canvas = content.findName(name);
			if (canvas == null)
			{
				canvas = content.createFromXaml(xaml, true);
				content.root.children.add(canvas);
			}
			if (Movie.frame > 0 && content.findName("Frame_" + Movie.frame))
				content.findName("Frame_" + Movie.frame).Visibility = "Collapsed";
			canvas.Visibility = "Visible";
			Movie.frame = n;
			var storyboard = content.findName(name + "_Animation");
			if (storyboard)
				storyboard.begin();
		});
	},

	OnInputFieldKeyDown: function (e) { return true; },
	OnInputFormSubmit: function () { Movie.ShowFrame(Movie.frame + 1); return false; }
};

function FMimicOnFrameCompleted(sender, args) { Movie.ShowFrame(Movie.frame + 1); }
function FMimicOnShapeForegroundMouseLeftUp(sender, args) { Movie.ShowFrame(Movie.frame + 1); }
function FMimicOnShapeForegroundMouseLeftDown(sender, args) { }
function FMimicOnShapeForegroundMouseEnter(sender, args) { }
function FMimicOnShapeForegroundMouseLeave(sender, args) { }
function FMimicOnCursorClick(sender, args) { }
function FMimicOnFrameBackgroundUpdate(sender, args) { }
function FMimicOnObjectSoundEnded(sender, args) { }
function FMimicOnShapeAnimationCompleted(sender, args) { }
function FMimicOnSoundObjectBegin(sender, args) { }
function FMimicOnSuccessMessageCompleted(sender, args) { Movie.ShowFrame(Movie.frame + 1); }
function FMimicOnTypingBegin(sender, args) { }
function FMimicReplayMediaElement(sender, args) { if (sender.stop) { sender.stop(); sender.play(); } }

// The page's toolbar (SkinCompiler): buttons swap to their hover and pressed images and run these.
function FMimicImage(td, state) {
	var image = td.getAttribute(state) || td.getAttribute("mcNormalImage");
	if (!td.getAttribute("mcNormalImage"))
		td.setAttribute("mcNormalImage", td.style.backgroundImage);
	if (image)
		td.style.backgroundImage = image;
}
function FMimicOnMouseOver(td) { FMimicImage(td, "backgroundImageHover"); }
function FMimicOnMouseOut(e, td) { FMimicImage(td, "mcNormalImage"); }
function FMimicOnMouseDown(td) { FMimicImage(td, "backgroundImagePressed"); }
function FMimicOnMouseUp(td) { FMimicImage(td, "backgroundImageHover"); }
function FMimicPause() { var s = Movie.host && Movie.host.content.findName("Frame_" + Movie.frame + "_Animation"); if (s) { if (Movie.paused) s.resume(); else s.pause(); Movie.paused = !Movie.paused; } }
function FMimicGotoFirst() { Movie.ShowFrame(1); }
function FMimicGotoNext() { Movie.ShowFrame(Movie.frame + 1); }
function FMimicGotoPrev() { if (Movie.frame > 1) Movie.ShowFrame(Movie.frame - 1); }
function FMimicGotoLast() { var n = Movie.filesToDownload.length; if (n > 0) Movie.ShowFrame(n); }
function FMimicAboutBox(td) { window.open(td.getAttribute("mcAboutPage"), "About", td.getAttribute("mcAboutWindowCommands") || ""); }
function FMimicHomePage(td) { window.open(td.getAttribute("mcHome")); }
function FMimicGotoSection(td) { if (td.getAttribute("mcSection")) window.location.href = td.getAttribute("mcSection"); }
function FMimicOnSelectSection(select) { if (select.value) window.location.href = select.value; }

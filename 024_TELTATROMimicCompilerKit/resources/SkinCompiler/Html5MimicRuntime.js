// The html5 player: plays a movie that Mimic's html5 compiler wrote as MovieProps (the frames and
// their times), MovieShapes (each frame's shapes) and Movies (the sections), on the KineticJS
// stage and with the page's <video id="movie_media"> (the movie's sound and video track).

// KineticJS 5 empties the stage's container, where the page keeps the player's markup and the
// video: they are put back in front of the canvas.
(function (build) {
	Kinetic.Stage.prototype._buildDOM = function () {
		var kept = $(this.getContainer()).children().detach();
		build.call(this);
		$(this.getContainer()).prepend(kept);
	};
})(Kinetic.Stage.prototype._buildDOM);
var Movie = {
	lastFrameIndex: 0,
	frameIndex: 1,
	time: 0,
	playing: false,
	muted: false,
	video: null,
	layer: null,
	images: {},
	timer: null,
	shownFrame: 0,

	isRecording: function () {
		try { return !!(window.external && window.external.isGenerator && window.external.isGenerator()); }
		catch (e) { return false; }
	},

	// Loads every image the shapes name, then calls done.
	DownloadMedia: function (done) {
		var urls = [], self = this;
		for (var f in MovieShapes)
			for (var i = 0; i < MovieShapes[f].length; i++)
				if (MovieShapes[f][i].imageSource && !(MovieShapes[f][i].imageSource in this.images))
				{
					this.images[MovieShapes[f][i].imageSource] = null;
					urls.push(MovieShapes[f][i].imageSource);
				}
		var left = urls.length;
		if (left == 0) { done(); return; }
		$.each(urls, function (n, url) {
			var img = new Image();
			img.onload = img.onerror = function () { self.images[url] = img; if (--left == 0) done(); };
			img.src = url;
		});
	},

	Initialize: function () {
		if (this.layer == null)
		{
			this.layer = new Kinetic.Layer();
			stage.add(this.layer);
		}
		this.video = document.getElementById("movie_media");
		if (this.video != null && this.video.getElementsByTagName("source").length == 0)
			this.video = null;
		this.lastFrameIndex = 0;
		for (var f in MovieProps)
			this.lastFrameIndex++;
		this.Seek(0);
		if (this.isRecording())
			window.external.init();
	},

	Frame: function (n) { return MovieProps["frame" + n]; },
	FrameStart: function (n) { return parseInt(this.Frame(n).frameStart, 10); },
	FrameEnd: function (n) { return this.FrameStart(n) + parseInt(this.Frame(n).frameDuration, 10); },

	// The frame playing at a movie time (ms).
	FrameAt: function (t) {
		for (var n = 1; n < this.lastFrameIndex; n++)
			if (t < this.FrameEnd(n))
				return n;
		return this.lastFrameIndex;
	},

	Play: function () {
		if (this.playing || this.lastFrameIndex == 0)
			return;
		if (this.time >= this.FrameEnd(this.lastFrameIndex) - 1)
			this.Seek(0);
		this.playing = true;
		$("a.playButton").removeClass("paused").addClass("playing");
		if (this.video != null)
		{
			this.video.currentTime = this.time / 1000;
			this.video.muted = this.muted;
			this.video.play();
		}
		var self = this, last = new Date().getTime();
		this.timer = setInterval(function () {
			var now = new Date().getTime();
			self.Advance(self.video != null && !self.video.paused ? self.video.currentTime * 1000 : self.time + now - last);
			last = now;
		}, 40);
	},

	Pause: function () {
		this.playing = false;
		$("a.playButton").removeClass("playing").addClass("paused");
		if (this.timer != null)
			clearInterval(this.timer);
		this.timer = null;
		if (this.video != null)
			this.video.pause();
	},

	TogglePlay: function () {
		if (this.playing)
			this.Pause();
		else
			this.Play();
	},

	ToggleMute: function () {
		this.muted = !this.muted;
		if (this.video != null)
			this.video.muted = this.muted;
		$("a.muteButton").toggleClass("muted", this.muted);
	},

	// Moves the clock on while playing; a frame that waits for the viewer stops at its end.
	Advance: function (t) {
		var n = this.frameIndex;
		if (t >= this.FrameEnd(n))
		{
			if (this.Frame(n).pause || n == this.lastFrameIndex)
			{
				this.Pause();
				this.Render(this.FrameEnd(n) - 1);
				return;
			}
		}
		this.Render(t);
	},

	Seek: function (t) {
		this.Render(t);
		if (this.video != null)
			this.video.currentTime = t / 1000;
	},

	GotoFrame: function (n) {
		n = Math.max(1, Math.min(this.lastFrameIndex, parseInt(n, 10)));
		var playing = this.playing;
		this.Pause();
		this.Seek(this.FrameStart(n));
		if (playing || !this.Frame(n).pause)
			this.Play();
	},

	GotoFirst: function () { this.GotoFrame(1); },
	GotoLast: function () { this.GotoFrame(this.lastFrameIndex); },
	GotoNext: function () { if (this.frameIndex < this.lastFrameIndex) this.GotoFrame(this.frameIndex + 1); },
	GotoPrevious: function () { if (this.frameIndex > 1) this.GotoFrame(this.frameIndex - 1); },

	GotoMovie: function (i) {
		if (i >= 0 && i < Movies.length)
			window.location.href = Movies[i].replace(/\.mimov$/, ".htm");
	},

	// A shape's click or end action: GotoFrame(n), Open(url) and the frame steps.
	DoAction: function (action, arg) {
		switch (action)
		{
			case "GotoFrame": this.GotoFrame(arg); break;
			case "GotoNext": case "GotoNextFrame": this.GotoNext(); break;
			case "GotoPrevious": case "GotoPrev": case "GotoPreviousFrame": this.GotoPrevious(); break;
			case "GotoFirst": this.GotoFirst(); break;
			case "GotoLast": this.GotoLast(); break;
			case "Play": this.Play(); break;
			case "Pause": case "Stop": this.Pause(); break;
			case "Open": case "OpenUrl": case "OpenURL": if (arg) window.location.href = arg; break;
		}
	},

	// Draws the frame playing at time t with the shapes shown then.
	Render: function (t) {
		this.time = t;
		var n = this.FrameAt(t);
		this.frameIndex = n;
		$(".frameCounter").text(n + " / " + this.lastFrameIndex);
		var local = t - this.FrameStart(n), shapes = MovieShapes["frame" + n] || [];
		var key = n + ":" + $.map(shapes, function (s) { return s.start === undefined || (local >= s.start && (s.duration <= 0 || local < s.start + s.duration)) ? 1 : 0; }).join("");
		if (key == this.shownFrame)
			return;
		this.shownFrame = key;
		this.layer.destroyChildren();
		for (var i = 0; i < shapes.length; i++)
		{
			var s = shapes[i];
			if (s.start !== undefined && (local < s.start || (s.duration > 0 && local >= s.start + s.duration)))
				continue;
			this.AddShape(s);
		}
		this.layer.draw();
	},

	Fill: function (fill, config) {
		if (!fill || !fill.type)
			return;
		if (fill.type == "solid")
			config.fill = fill.color1;
		else
		{
			config.fillLinearGradientStartPoint = { x: fill.start[0], y: fill.start[1] };
			config.fillLinearGradientEndPoint = { x: fill.end[0], y: fill.end[1] };
			config.fillLinearGradientColorStops = [0, fill.color1, 1, fill.color2];
		}
	},

	AddShape: function (s) {
		var self = this, ox = s.offset ? s.offset[0] : 0, oy = s.offset ? s.offset[1] : 0;
		var group = new Kinetic.Group({ x: s.x + ox, y: s.y + oy, offsetX: ox, offsetY: oy, rotation: s.rotation || 0, opacity: s.opacity === undefined ? 1 : s.opacity });
		var box = { x: 0, y: 0, width: s.width, height: s.height, stroke: s.stroke, strokeWidth: s.strokeWidth || 0 };
		if (s.shadow && s.shadow.color)
		{
			box.shadowColor = s.shadow.color;
			box.shadowOffset = { x: s.shadow.offset[0], y: s.shadow.offset[1] };
			box.shadowOpacity = s.shadow.opacity;
		}
		var node = null;
		switch (s.shape)
		{
			case "background":
			case "rect":
			case "button":
			case "input":
			case "typing":
				box.cornerRadius = s.cornerRadius || 0;
				this.Fill(s.fill, box);
				node = new Kinetic.Rect(box);
				break;
			case "ellipse":
				box.x = s.width / 2;
				box.y = s.height / 2;
				box.radius = { x: s.width / 2, y: s.height / 2 };
				this.Fill(s.fill, box);
				node = new Kinetic.Ellipse(box);
				break;
			case "line":
			case "poly":
				box.points = $.map(s.data || [], function (v, i) { return v - (i % 2 == 0 ? s.x : s.y); });
				box.closed = s.shape == "poly";
				this.Fill(s.fill, box);
				node = new Kinetic.Line(box);
				break;
			case "path":
				box.sceneFunc = function (context) {
					context.beginPath();
					$.each(s.data || [], function (i, p) {
						var d = p.data;
						if (p.type == "start") context.moveTo(d[0] - s.x, d[1] - s.y);
						else if (p.type == "line") context.lineTo(d[0] - s.x, d[1] - s.y);
						else context.bezierCurveTo(d[0] - s.x, d[1] - s.y, d[2] - s.x, d[3] - s.y, d[4] - s.x, d[5] - s.y);
					});
					context.closePath();
					context.fillStrokeShape(this);
				};
				this.Fill(s.fill, box);
				node = new Kinetic.Shape(box);
				break;
		}
		if (node != null && s.shape != "border")
			group.add(node);
		if (s.imageSource && this.images[s.imageSource])
			group.add(new Kinetic.Image({ x: 0, y: 0, image: this.images[s.imageSource], width: s.shape == "image" || s.shape == "background" ? s.width : s.imageWidth, height: s.shape == "image" || s.shape == "background" ? s.height : s.imageHeight }));
		if (s.text && s.text.text)
		{
			var style = (s.text.fontStyle == "italic" ? "italic " : "") + (s.text.fontWeight == "bold" ? "bold" : "");
			group.add(new Kinetic.Text({ x: s.text.x - s.x, y: s.text.y - s.y, width: s.text.width, text: s.text.text, fontSize: s.text.fontSize, fontFamily: s.text.fontFamily, fontStyle: style || "normal", fill: s.text.textFill, align: s.text.align }));
		}
		if (s.clickAction)
		{
			group.on(s.clickAction.doubleClickEnabled ? "dblclick dbltap" : "click tap", function () { self.DoAction(s.clickAction.action, s.clickAction.actionArg); });
			group.on("mouseenter", function () { document.body.style.cursor = "pointer"; });
			group.on("mouseleave", function () { document.body.style.cursor = "default"; });
		}
		this.layer.add(group);
	},

	// For the single-file video: the picture at movie time t, as a PNG data url.
	CaptureImage: function (t) {
		this.Render(t);
		return this.layer.toDataURL({ mimeType: "image/png" });
	}
};


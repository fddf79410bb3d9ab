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
	ticker: null,	// moves the animated shapes on
	shownFrame: 0,
	back: null,	// the layer with the frame a transition leaves, under the new one
	inputs: {},	// the input boxes' <input> elements, by frame:id
	shown: {},	// callouts shown by the viewer (rollover, hint, success, failure), by id
	shownAt: {},	// when each was shown (ms of the clock), for its in and out animations
	hot: null,	// the id of the button under the mouse
	down: null,	// the id of the shape pressed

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
		if (this.ticker == null)
		{
			var self = this;
			this.ticker = setInterval(function () { self.Tick(); }, 40);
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
		var self = this, last = new Date().getTime();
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
			// a browser that lets no page start sound by itself plays it muted: the mute button shows it
			var video = this.video, started = video.play();
			if (started && started["catch"])
				started["catch"](function () { if (!video.muted) { self.ToggleMute(); video.play(); } });
		}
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

	// Moves the clock on while playing; a frame that waits for the viewer stops at its end, and a
	// shape's end action is done when its time is over.
	Advance: function (t) {
		var n = this.frameIndex, shapes = MovieShapes["frame" + n] || [];
		for (var i = 0; i < shapes.length; i++)
		{
			var s = shapes[i], end = this.FrameStart(n) + s.start + s.duration;
			if (s.endAction && s.duration > 0 && this.time < end && t >= end)
			{
				this.Render(end);
				this.DoAction(s.endAction.action, s.endAction.actionArg);
				return;
			}
		}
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
		// played from its start, so its transition shows
		if (playing || !this.Frame(n).pause)
		{
			this.time = this.FrameStart(n);
			this.Play();
			this.Render(this.time);
		}
		else
			this.Seek(this.FrameStart(n));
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

	// How a shape shows at a frame time: "" when hidden, else a key of its look (a typing box's
	// count of typed letters, each typed at the start of its share, so all show at the end).
	// Callouts that answer the viewer show only while shown.
	State: function (s, local) {
		if (/^bubble-(rollover|hint|success|failure)$/.test(s.pathType))
			return this.shown[s.id] ? "1" : "";
		if (s.start !== undefined && (local < s.start || (s.duration > 0 && local >= s.start + s.duration)))
			return "";
		var typed = s.typedText && s.typedText.typedText;
		return typed ? "t" + Math.min(typed.length, Math.ceil(typed.length * (local - s.start) / Math.max(s.typedText.duration, 1))) : "1";
	},

	// Draws the frame playing at time t with the shapes shown then.
	Render: function (t) {
		var n = this.FrameAt(t), self = this;
		if (n != this.frameIndex)
		{
			this.shown = {};
			this.shownAt = {};
			this.hot = null;
		}
		this.time = t;
		this.frameIndex = n;
		$(".frameCounter").text(n + " / " + this.lastFrameIndex);
		var local = t - this.FrameStart(n), shapes = MovieShapes["frame" + n] || [];
		var key = n + ":" + $.map(shapes, function (s) { return self.State(s, local); }).join(",");
		var changed = key != this.shownFrame;
		if (changed)
		{
			this.shownFrame = key;
			this.Draw(this.layer, n, local);
			$.each(this.inputs, function (k, input) {
				if (!input.shown)
				{
					$(input).remove();
					delete self.inputs[k];
				}
			});
		}
		if (this.Transition(n, local) || changed)
			this.layer.draw();
	},

	// Puts the shapes of frame n shown at its time local on the layer.
	Draw: function (layer, n, local) {
		var shapes = MovieShapes["frame" + n] || [];
		layer.destroyChildren();
		layer.animated = [];
		if (layer == this.layer)
			$.each(this.inputs, function (k, input) { input.shown = false; });
		for (var i = 0; i < shapes.length; i++)
		{
			var state = this.State(shapes[i], local);
			if (state != "")
				this.AddShape(layer, shapes[i], state);
		}
		this.Animate(layer, local);
	},

	// Moves the shapes that play animations on to the clock, while any shows.
	Tick: function () {
		if (this.layer != null && this.layer.animated && this.layer.animated.length > 0)
		{
			this.Animate(this.layer, this.time - this.FrameStart(this.frameIndex));
			this.layer.draw();
		}
	},

	// A shape's in and out animations (fade; reveal, a wipe across it in its direction) run from
	// its start and up to its end, its move (to xTo, yTo) over its time; a shake swings it by
	// xAlpha, yAlpha and back, a leg each duration, as long as it shows. Callouts the viewer
	// calls up play them from when they show.
	Animate: function (layer, local) {
		var now = new Date().getTime(), self = this;
		$.each(layer.animated || [], function (i, a) {
			var s = a.s, g = a.group, x = a.x, y = a.y, opacity = a.opacity, clip = null;
			var e = /^bubble-(rollover|hint|success|failure)$/.test(s.pathType) ? now - (self.shownAt[s.id] || now) : local - (s.start || 0);
			var effect = function (anim, v, out) {
				if (!anim || v >= 1)
					return;
				v = Math.max(v, 0);
				if (anim.effect == "fade")
					opacity *= v;
				else if (anim.effect == "reveal")
				{
					// the part shown grows from the side the wipe starts at; going out, the wipe hides it from there
					var across = anim.direction == "wiperight" || anim.direction == "wipeleft", m = (s.strokeWidth || 0) + 10;
					var w = s.width + 2 * m, h = s.height + 2 * m, fromStart = (anim.direction == "wiperight" || anim.direction == "wipedown") != out;
					clip = across ? { x: -m + (fromStart ? 0 : w * (1 - v)), y: -m, width: w * v, height: h }
						: { x: -m, y: -m + (fromStart ? 0 : h * (1 - v)), width: w, height: h * v };
				}
			};
			if (s.inAnim)
				effect(s.inAnim, e / Math.max(s.inAnim.duration, 1), false);
			if (s.outAnim && s.duration > 0)
				effect(s.outAnim, (s.duration - e) / Math.max(s.outAnim.duration, 1), true);
			var anim = s.animation;
			if (anim && anim.effect == "move")
			{
				var p = Math.min(Math.max(e / Math.max(anim.duration, 1), 0), 1);
				x += (anim.xTo - s.x) * p;
				y += (anim.yTo - s.y) * p;
			}
			else if (anim && anim.effect == "shake")
			{
				var d = Math.max(anim.duration, 1), t = now % (2 * d), leg = t < d ? t / d : 2 - t / d;
				x += (anim.xAlpha || 0) * leg;
				y += (anim.yAlpha || 0) * leg;
			}
			g.setAttrs({ x: x, y: y, opacity: opacity });
			g.clip(clip || { x: -1e5, y: -1e5, width: 2e5, height: 2e5 });
		});
	},

	// The frame's border: a line around the frame, dashed or dotted, two lines (double), or in
	// darker and lighter parts that make it look cut in (groove, inset) or raised (ridge, outset).
	AddBorder: function (group, s) {
		var w = s.strokeWidth, base = s.stroke || s.strokeInnerDarker, dark = s.strokeOuterDarker, light = s.stroke || s.strokeTopOuterDarker;
		var line = function (data, color, width, dash) {
			if (data)
				group.add(new Kinetic.Line({ points: $.map(data, function (v, i) { return v - (i % 2 == 0 ? s.x : s.y); }), stroke: color, strokeWidth: width, dash: dash, dashEnabled: !!dash, lineCap: "square" }));
		};
		switch (s.strokeType)
		{
			case "solid": line(s.data, base, w); break;
			case "dashed": line(s.data, base, w, [w * 3, w * 2]); break;
			case "dotted": line(s.data, base, w, [w, w]); break;
			case "double": line(s.data1, base, w / 3); line(s.data2, base, w / 3); break;
			case "groove": case "ridge":
				var a = s.strokeType == "groove" ? dark : light, b = s.strokeType == "groove" ? light : dark;
				line(s.data1, a, w / 2); line(s.data2, b, w / 2); line(s.data3, b, w / 2);
				break;
			case "inset": case "outset":
				var tl = s.strokeType == "inset" ? dark : light, br = s.strokeType == "inset" ? light : dark;
				line(s.data1, tl, w / 2); line(s.data2, s.strokeType == "inset" ? s.strokeInnerDarker : light, w / 2);
				line(s.data3, br, w / 2); line(s.data4, s.strokeType == "inset" ? light : s.strokeInnerDarker, w / 2);
				break;
		}
	},

	// The change into frame n from the one before while its transition lasts: the new frame fades
	// in, or slides in over the old one, or pushes it out. True while it moves the layers.
	Transition: function (n, local) {
		var f = this.Frame(n), d = parseInt(f.transitionDuration, 10) || 0;
		var effect = this.playing && n > 1 && local >= 0 && local < d ? f.transitionEffect : "";
		if (effect != "fade" && effect != "slide" && effect != "push")
		{
			var was = this.back != null;
			if (was)
				this.back.destroy();
			this.back = null;
			this.layer.setAttrs({ x: 0, y: 0, opacity: 1 });
			return was;
		}
		if (this.back == null || this.back.frame != n - 1)
		{
			if (this.back == null)
			{
				this.back = new Kinetic.Layer({ listening: false });
				stage.add(this.back);
				this.back.moveToBottom();
			}
			this.back.frame = n - 1;
			this.Draw(this.back, n - 1, this.FrameEnd(n - 1) - 1 - this.FrameStart(n - 1));
		}
		var p = local / d, w = stage.getWidth(), h = stage.getHeight();
		var dx = { left: -1, right: 1 }[f.transitionDirection] || 0, dy = { up: -1, down: 1 }[f.transitionDirection] || 0;
		if (effect == "fade")
			this.layer.opacity(p);
		else
		{
			this.layer.position({ x: -dx * w * (1 - p), y: -dy * h * (1 - p) });
			if (effect == "push")
				this.back.position({ x: dx * w * p, y: dy * h * p });
		}
		this.back.draw();
		return true;
	},

	// Shows or hides callouts by id; timed ones (success, failure) hide again after their time.
	Show: function (ids, on, timed) {
		var self = this, changed = false, shapes = MovieShapes["frame" + this.frameIndex] || [];
		$.each(ids || [], function (i, id) {
			changed = changed || !self.shown[id] != !on;
			self.shown[id] = on;
			if (on && !self.shownAt[id])
				self.shownAt[id] = new Date().getTime();
			if (!on)
				delete self.shownAt[id];
			$.each(shapes, function (j, s) {
				if (timed && s.id == id && s.duration > 0)
					setTimeout(function () { self.Show([id], false); }, s.duration);
			});
		});
		if (changed)
		{
			this.shownFrame = null;
			this.Render(this.time);
		}
	},

	// The viewer's answer in an input box: a right entry shows the success callouts, a wrong one
	// the failure callouts; after them the success action (else the movie goes on), or when the
	// attempts are used up the failure action.
	Answer: function (s, input) {
		var self = this, info = s.inputInfo || {}, entries = info.entries || [];
		var right = entries.length == 0 || $.inArray($.trim(input.value), entries) >= 0;
		input.tries = (input.tries || 0) + 1;
		this.Show(right ? info.failure : info.success, false);
		this.Show(right ? info.success : info.failure, true, true);
		if (!right && (info.attempts == "infinite" || input.tries < info.attempts))
			return;
		input.disabled = true;
		var action = right ? s.successAction : s.failureAction, wait = 0, ids = (right ? info.success : info.failure) || [];
		$.each(MovieShapes["frame" + this.frameIndex] || [], function (i, c) { if ($.inArray(c.id, ids) >= 0) wait = Math.max(wait, c.duration); });
		setTimeout(function () {
			if (action && action.action)
				self.DoAction(action.action, action.actionArg);
			else
				self.GotoNext();
		}, wait);
	},

	// The <input> the viewer types into, over an input box.
	AddInput: function (s) {
		var self = this, t = s.text || {}, k = this.frameIndex + ":" + s.id, input = this.inputs[k];
		if (input == null)
		{
			input = this.inputs[k] = $("<input type='text' class='mimicInput'/>").css({
				left: s.x, top: s.y, width: s.width, height: s.height, color: t.textFill, textAlign: t.align,
				font: (t.fontStyle || "normal") + " " + (t.fontWeight || "normal") + " " + t.fontSize + "px " + t.fontFamily
			}).appendTo("#MimicMovieHost")[0];
			var hints = (s.inputInfo || {}).hint;
			$(input).on("mouseenter focus", function () { self.Show(hints, true); }).on("mouseleave blur", function () { self.Show(hints, false); })
				.on("keydown", function (e) { if (e.keyCode == 13) self.Answer(s, input); });
		}
		input.shown = true;
	},

	// The fill of a shape; gradients of shapes drawn from their path's points are given in the
	// movie's coordinates, so they are moved by the shape's place (ox, oy).
	Fill: function (fill, config, ox, oy) {
		if (!fill || !fill.type)
			return;
		if (fill.type == "solid")
		{
			config.fill = fill.color1;
			config.fillPriority = "color";
		}
		else
		{
			config.fillLinearGradientStartPoint = { x: fill.start[0] - (ox || 0), y: fill.start[1] - (oy || 0) };
			config.fillLinearGradientEndPoint = { x: fill.end[0] - (ox || 0), y: fill.end[1] - (oy || 0) };
			config.fillLinearGradientColorStops = [0, fill.color1, 1, fill.color2];
			config.fillPriority = "linear-gradient";
		}
	},

	// A shape's text in its box, aligned across and down as the shape says.
	Text: function (s, t, text) {
		var node = new Kinetic.Text({ x: t.x - s.x, y: t.y - s.y, width: t.width, text: text, fontSize: t.fontSize, fontFamily: t.fontFamily,
			fontStyle: ((t.fontStyle == "italic" ? "italic " : "") + (t.fontWeight == "bold" ? "bold" : "")) || "normal", fill: t.textFill, align: t.align });
		if (t.height > 0 && (t.verticalAlign == "middle" || t.verticalAlign == "bottom"))
			node.y(node.y() + (t.height - node.getHeight()) / (t.verticalAlign == "middle" ? 2 : 1));
		return node;
	},

	AddShape: function (layer, s, state) {
		var self = this, ox = s.offset ? s.offset[0] : 0, oy = s.offset ? s.offset[1] : 0;
		var group = new Kinetic.Group({ x: s.x + ox, y: s.y + oy, offsetX: ox, offsetY: oy, rotation: s.rotation || 0, opacity: s.opacity === undefined ? 1 : s.opacity });
		var box = { x: 0, y: 0, width: s.width, height: s.height, stroke: s.strokeWidth > 0 ? s.stroke : null, strokeWidth: s.strokeWidth > 0 ? s.strokeWidth : 0 };
		if (s.shadow && s.shadow.color)
		{
			box.shadowColor = s.shadow.color;
			box.shadowOffset = { x: s.shadow.offset[0], y: s.shadow.offset[1] };
			box.shadowOpacity = s.shadow.opacity;
		}
		var node = null, text = null;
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
				this.Fill(s.fill, box, s.x, s.y);
				node = new Kinetic.Line(box);
				break;
			case "path":
				// each figure of the outline is closed before the next starts
				box.sceneFunc = function (context) {
					context.beginPath();
					$.each(s.data || [], function (i, p) {
						var d = p.data;
						if (p.type == "start")
						{
							if (i > 0) context.closePath();
							context.moveTo(d[0] - s.x, d[1] - s.y);
						}
						else if (p.type == "line") context.lineTo(d[0] - s.x, d[1] - s.y);
						else context.bezierCurveTo(d[0] - s.x, d[1] - s.y, d[2] - s.x, d[3] - s.y, d[4] - s.x, d[5] - s.y);
					});
					context.closePath();
					context.fillStrokeShape(this);
				};
				this.Fill(s.fill, box, s.x, s.y);
				node = new Kinetic.Shape(box);
				break;
		}
		if (s.shape == "border")
			this.AddBorder(group, s);
		if (node != null)
			group.add(node);
		if (s.imageSource && this.images[s.imageSource])
			group.add(new Kinetic.Image({ x: 0, y: 0, image: this.images[s.imageSource], width: s.shape == "image" || s.shape == "background" ? s.width : s.imageWidth, height: s.shape == "image" || s.shape == "background" ? s.height : s.imageHeight }));
		if (s.text && (s.text.text || state.charAt(0) == "t"))
			group.add(text = this.Text(s, s.text, state.charAt(0) == "t" ? s.typedText.typedText.substr(0, parseInt(state.substr(1), 10)) : s.text.text));
		if (s.shape == "input" && layer == this.layer)
			this.AddInput(s);
		if (s.clickAction)
		{
			// a click is a press and a release on the same shape, even when the layer is drawn anew between them
			var act = function () { self.DoAction(s.clickAction.action, s.clickAction.actionArg); };
			if (s.clickAction.doubleClickEnabled)
				group.on("dblclick dbltap", act);
			group.on("mousedown touchstart", function () { self.down = s.id; });
			group.on("mouseup touchend", function () { if (self.down === s.id && !s.clickAction.doubleClickEnabled) act(); self.down = null; });
			group.on("mouseenter", function () { document.body.style.cursor = "pointer"; });
			group.on("mouseleave", function () { document.body.style.cursor = "default"; });
		}
		if (s.hover && node != null)
		{
			// a button takes its hover and pressed looks under the mouse (kept while the layer is drawn anew)
			var look = function (l, hot) {
				self.hot = hot;
				var c = { stroke: l.strokeWidth > 0 ? l.stroke : null, strokeWidth: l.strokeWidth > 0 ? l.strokeWidth : 0 };
				self.Fill(l.fill, c);
				node.setAttrs(c);
				if (text != null && l.text && l.text.text)
					text.setAttrs(self.Text(s, l.text, l.text.text).getAttrs());
				layer.draw();
			};
			group.on("mouseenter mouseup touchend", function () { look(s.hover, s.id); });
			group.on("mouseleave", function () { look(s, null); });
			group.on("mousedown touchstart", function () { look(s.pressed || s.hover, s.id); });
			if (this.hot === s.id && layer == this.layer)
				look(s.hover, s.id);
		}
		if (s.rollover)
		{
			group.on("mouseenter", function () { self.Show(s.rollover, true); });
			group.on("mouseleave", function () { self.Show(s.rollover, false); });
		}
		if (s.inAnim || s.outAnim || s.animation)
			layer.animated.push({ s: s, group: group, x: group.x(), y: group.y(), opacity: group.opacity() });
		layer.add(group);
	},

	// For the single-file video: the picture at movie time t, as a PNG data url.
	CaptureImage: function (t) {
		this.Render(t);
		return this.layer.toDataURL({ mimeType: "image/png" });
	}
};


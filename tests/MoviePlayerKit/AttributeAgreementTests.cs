using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.MoviePlayerKit;
using Xunit;

namespace Tests
{
	// The shape attributes as the editor, recorder and dialogs write them.
	public class AttributeAgreementTests
	{
		static XmlNode Node(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			return doc.SelectSingleNode("//Shape");
		}

		// TipX/TipY are a point of the frame (017's new bubble: X=100, Width=90, Bottom=150 give 160,180):
		// a move takes it along, a resize leaves it, and a group's origin shifts it like X/Y.
		[Fact]
		public void CalloutTipIsAPointOfTheFrame()
		{
			BubbleShape b = (BubbleShape)Shape.CreateShape(Node("<Shape Type=\"Bubble\" X=\"100\" Y=\"100\" Width=\"90\" Height=\"50\" TipX=\"160\" TipY=\"180\"/>"));
			Assert.Equal(new PointF(160, 180), b.Tip);
			Assert.Equal(180, b.GetPathBounds().Bottom, 0);

			b.Normalize(5, 5);
			Assert.Equal(new PointF(5, 5), b.GetPathBounds().Location);
			Assert.Equal(new PointF(65, 85), b.Tip);

			PropertyBag bag = new PropertyBag();
			b.Reshape(bag, 0, 0, 40, 10);
			b.ReadBag(bag);
			Assert.Equal(new PointF(65, 85), b.Tip);

			Shape.RelativizePosition(b.XmlSource, new Point(10, 20), Point.Empty);
			Assert.Equal("75", b.XmlSource.Attributes["TipX"].Value);
			Assert.Equal("105", b.XmlSource.Attributes["TipY"].Value);

			XmlNode fresh = Node("<Shape Type=\"Annotation\" X=\"300\" Y=\"200\" Width=\"90\" Height=\"40\"/>");
			BubbleShape.SetDefaults(fresh);
			Assert.Equal(new PointF(360, 270), ((BubbleShape)Shape.CreateShape(fresh)).Tip);
		}

		// The dialogs' seconds, percents and check boxes land in the attributes the drawing,
		// the compilers and the Format commands read; undo gives the old values back.
		[Fact]
		public void DialogFormsOfAttributesWriteTheKeptOnes()
		{
			Shape s = Shape.CreateShape(Node("<Frame TimeSpan=\"4000\"><Shapes><Shape Type=\"Rectangle\" StartTime=\"0.25\" EndTime=\"0.5\"/></Shapes></Frame>"));
			XmlNode n = s.XmlSource;
			Assert.Equal(1.0, Value.GetDoubleValue(s.TryGetProperty(new PropertyPath("attribute", "TimeLengthSeconds"), null), 0), 3);

			PropertyBag bag = new PropertyBag();
			bag[new PropertyPath("attribute", "StartTimeSeconds")] = 2m;
			bag[new PropertyPath("attribute", "TransparencyPercentage")] = 40m;
			bag[new PropertyPath("attribute", "HoverFontBold")] = true;
			bag[new PropertyPath("attribute", "ShapeTimeSpanSeconds")] = 5m;
			PropertyChange change = new PropertyChange(s, bag);
			change.Do();
			Assert.Equal(2000, s.ComputedStartTime);
			Assert.Equal(3000, s.ComputedEndTime);
			Assert.Equal(0.4f, s.Style.Transparency, 3);
			Assert.Equal("bold", s.Style.HoverFontWeight);
			Assert.Equal("Normal", s.Style.FontWeight);
			Assert.Equal(5000, s.GetSourceAttributeInt("ShapeTimeSpan", 0));

			// The Format menu's transparency (a fraction) is the one the dialog changed.
			s.SetProperty(new PropertyPath("attribute", "Transparency"), "0.1");
			Assert.Equal(10.0, Value.GetDoubleValue(s.TryGetProperty(new PropertyPath("attribute", "TransparencyPercentage"), null), 0), 3);

			change.Undo();
			Assert.Equal(1000, s.ComputedStartTime);
			Assert.Equal(2000, s.ComputedEndTime);
			Assert.Equal(0f, s.Style.Transparency);
			Assert.Equal("normal", s.Style.HoverFontWeight, true);
			s.SetProperty(new PropertyPath("attribute", "TimeLengthPercent"), 50m);
			Assert.Equal(3000, s.ComputedEndTime);

			// A frame's dialog length (seconds) is its TimeSpan (ms); without one a frame lasts 10 s, as 005 reads it.
			MovieAlterEgoShape frame = new MovieAlterEgoShape(n.ParentNode.ParentNode);
			frame.SetProperty(new PropertyPath("attribute", "TimeSpanSeconds"), 2.5m);
			Assert.Equal("2500", n.ParentNode.ParentNode.Attributes["TimeSpan"].Value);
			n.ParentNode.ParentNode.Attributes.RemoveNamedItem("TimeSpan");
			Assert.Equal(10000, s.FrameTimeLength);
		}

		// Saving writes the sounds and drops the files of removed and renamed ones; files the
		// manager did not read (the soundtrack moved in on save) stay, and a save elsewhere leaves
		// the old folder alone.
		[Fact]
		public void SavedMovieForgetsRemovedAndRenamedSounds()
		{
			using (MimicFolder dir = new MimicFolder())
			{
				dir.Movie("M");
				dir.Write("M.mimovf/Sounds/A.wav", "a");
				dir.Write("M.mimovf/Sounds/B.wav", "b");
				MimicMovieFile movie = new MimicMovieFile(MimicProject.SharedTemporaryProject);
				movie.Load(dir.Url("M.mimovf/M.mimov"));
				dir.Write("M.mimovf/Sounds/AudioClip.mp3", "t");
				movie.SoundManager.RemoveSound("A.wav");
				movie.SoundManager.RenameSound("B.wav", "C.wav");
				movie.Save();

				MimicMovieFile again = new MimicMovieFile(MimicProject.SharedTemporaryProject);
				again.Load(dir.Url("M.mimovf/M.mimov"));
				Assert.Equal(new[] { "AudioClip.mp3", "C.wav" }, again.SoundManager.Sounds.Select(x => x.Name).OrderBy(x => x).ToArray());
				Assert.Equal("b", File.ReadAllText(dir.File("M.mimovf/Sounds/C.wav")));

				again.SoundManager.RemoveSound("C.wav");
				again.SaveAs(dir.Url("N.mimovf/N.mimov"));
				Assert.True(File.Exists(dir.File("M.mimovf/Sounds/C.wav")));
				Assert.True(File.Exists(dir.File("N.mimovf/Sounds/AudioClip.mp3")));
			}
		}
	}
}

/*
 * Tests for the XML toolkit: condition expressions that prune elements, the expression parser,
 * variable substitution into attributes and text, node-editing helpers, layered style lookup, and
 * saving pages as XHTML. Each test builds its own documents from inline strings through Doc. The
 * tests that write files use unique temp paths and delete them when done.
 */
using System;
using System.IO;
using System.Xml;
using TELTATRO;
using TELTATRO.CoreKit;
using TELTATRO.CssKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlStylesKit;
using Xunit;

namespace Tests
{
	public class XmlKitTests
	{
		/// <summary>
		/// Parses a string into a new document; LoadXml throws on malformed input, so a bad literal
		/// fails the test during setup.
		/// </summary>
		static XmlDocument Doc(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			return doc;
		}

		[Fact]
		public void ConditionExpressionDropsExcludedElements()
		{
			XmlDocument doc = Doc("<Movie><Frame Name='a' Conditions='Movie.Demo,Collection.Demo'/>" +
				"<Frame Name='b' Conditions='Movie.Practice'><Shape/></Frame><Frame Name='c'/>" +
				"<Frame Name='d'><Shape Name='s1' Conditions='Movie.Practice'/><Shape Name='s2' Conditions='Movie.Demo'/></Frame></Movie>");
			// Frame a carries Movie.Demo and stays; b carries Movie.Practice and is removed
			// together with its Shape; c has no Conditions and stays; inside d only s1 is removed.
			new ConditionApplyer("include[Movie.Demo] exclude[Movie.Practice]").ApplyConditions(doc);
			Assert.Equal("<Movie><Frame Name=\"a\" Conditions=\"Movie.Demo,Collection.Demo\" /><Frame Name=\"c\" />" +
				"<Frame Name=\"d\"><Shape Name=\"s2\" Conditions=\"Movie.Demo\" /></Frame></Movie>", doc.OuterXml);

			XmlNode node = Doc("<Shape Conditions='A.x,A.y'/>").DocumentElement;
			// The node holds A.x and A.y, so A.x is true and A.z and B.q are false; not (false or
			// false) is true, the include matches, and the node is kept.
			Assert.False(new ConditionApplyer("include[A.x and not (A.z or B.q)]").Exclude(node));
			// A.z is absent, so the include fails and the node is excluded.
			Assert.True(new ConditionApplyer("include[A.x and A.z]").Exclude(node));
			// The pipe is accepted as "or"; A.y is present, so the exclude matches.
			Assert.True(new ConditionApplyer("exclude[A.q | A.y]").Exclude(node));
			// An empty expression excludes nothing.
			Assert.False(new ConditionApplyer("").Exclude(node));
		}

		[Fact]
		public void ParsedExpressionRenamesAndPrintsBack()
		{
			string include = "", exclude = "";
			// The text inside each bracket comes back unchanged in the matching ref string.
			ConditionApplyer.GetExpressions("include[Project.A or Movie.B] exclude[not Project.C]", ref include, ref exclude);
			Assert.Equal("Project.A or Movie.B", include);
			Assert.Equal("not Project.C", exclude);
			using (Parser parser = Parser.Create("Project.A and (Movie.B or Project.C)"))
			{
				parser.Parse();
				BinaryOperatorNode and = (BinaryOperatorNode)parser.RootNode;
				// The root is the "and" node because the "or" sits inside the parentheses;
				// renaming a token's Text changes the printed output, and the parentheses are
				// kept.
				and.Operand1.Token.Text = "Collection.A";
				Assert.IsType<BinaryOperatorNode>(and.Operand2);
				Assert.Equal("Collection.A and (Movie.B or Project.C)", parser.RootNode.ToString());
			}
			// An unclosed group makes Parse throw FormatException.
			Assert.Throws<FormatException>(() => Parser.Create("A.b and (").Parse());
		}

		/// <summary>
		/// Answers only System.FrameCount, with "7"; every other lookup returns null.
		/// </summary>
		class FrameSource : IVariableSource
		{
			public string GetVariableValue(string longname) { return null; }
			public string LookupVariable(string set, string name) { return set == "System" && name == "FrameCount" ? "7" : null; }
		}

		[Fact]
		public void VariablesFromAVariablesFileAreFormattedIntoText()
		{
			VariablesFile movie = new VariablesFile();
			movie.LoadRootContents("<Variables><Variable Name='Title' Comment='shown first'>Intro</Variable></Variables>");
			movie.Name = "Movie";
			Assert.Equal("Intro", movie.Lookup("Title"));
			Assert.Equal("shown first", movie.LookupComment("Title"));
			movie.Define("Author", "Ann", null);
			// Names keeps definition order: the loaded Title first, then the defined Author.
			Assert.Equal(new[] { "Title", "Author" }, movie.Names.ToArray());

			VariableFormatter formatter = new VariableFormatter();
			formatter.VariableSets.Add(movie);
			formatter.VariableSource = new FrameSource();
			XmlDocument frame = Doc("<Frame Tip='[%=Movie.Author%]'><Shape>[%=Movie.Title%] of [%=System.FrameCount%] frames, [%=Movie.Nope%]</Shape></Frame>");
			formatter.SetVariables(frame.DocumentElement);
			// Each [%=Set.Name%] token is replaced in both attributes and text; Movie.Nope cannot
			// be resolved and stays as written.
			Assert.Equal("<Frame Tip=\"Ann\"><Shape>Intro of 7 frames, [%=Movie.Nope%]</Shape></Frame>", frame.OuterXml);

			VariablesFile overrides = new VariablesFile();
			overrides.Define("Title", "Outro", null);
			formatter.Overrides = overrides;
			// The override's Title wins, while Author, which is not overridden, still comes from
			// the Movie set.
			Assert.Equal("Outro/Ann", formatter.Format("[%=Movie.Title%]/[%=Movie.Author%]"));
			Assert.Equal("[%=Movie.Title%]", VariableFormatter.FormatTextVariable("Movie.Title"));
		}

		[Fact]
		public void NodeWrapperLooksUpAndEdits()
		{
			XmlDocument doc = Doc("<Movie><Frames><Frame Name='a'/><Frame Name='b'/></Frames></Movie>");
			// AquireChild returns the existing Frames element instead of adding another one, as
			// Assert.Same shows.
			XmlNode frames = XmlNodeWrapper.AquireChild(doc.DocumentElement, "Frames");
			Assert.Same(frames, doc.DocumentElement.FirstChild);
			XmlNode b = XmlNodeWrapper.LookupChildWithAttribute(frames, "Frame", "Name", "b");
			// The index is zero-based among the parent's children, so b, the second child, is 1.
			Assert.Equal(1, XmlNodeWrapper.GetChildIndex(b));

			XmlNode c = XmlNodeWrapper.AddChild(frames, "Frame");
			XmlNodeWrapper.SetAttribute(c, "Name", "c");
			XmlNodeWrapper.SetAttribute(c, "Width", 12.5);
			XmlNodeWrapper.SetAttribute(c, "Loop", true);
			// c is already the last child, so inserting it at 0 moves it and gives "c a b", not
			// four children; Insert then moves it after b.
			XmlNodeWrapper.InsertChildAt(frames, 0, c);
			Assert.Equal("c a b".Split(), Names(frames));
			XmlNodeWrapper.Insert(b, InsertWhere.AfterSibling, c);
			Assert.Equal("a b c".Split(), Names(frames));
			// Width was stored as 12.5 and reads back as 12 through GetAttributeInt.
			Assert.Equal(12, XmlNodeWrapper.GetAttributeInt(c, "Width", 0));
			Assert.True(XmlNodeWrapper.GetAttributeBool(c, "Loop", false));
			// Setting a null value removes the attribute.
			XmlNodeWrapper.SetAttribute(c, "Loop", null);
			Assert.Null(c.Attributes["Loop"]);

			// b is replaced by a copy of a node from another document; AppendChildren parses the
			// fragment and appends both frames in order.
			XmlNodeWrapper.ReplaceChildWithClone(b, Doc("<Frame Name='B'/>").DocumentElement);
			XmlNodeWrapper.AppendChildren(frames, "<Frame Name='d'/><Frame Name='e'/>");
			Assert.Equal("a B c d e".Split(), Names(frames));
			// AquirePath creates both missing levels, so the following LookupChild finds Master.
			Assert.Equal("Shapes", XmlNodeWrapper.AquirePath(doc.DocumentElement, "Master/Shapes").Name);
			Assert.NotNull(XmlNodeWrapper.LookupChild(doc.DocumentElement, "Master"));

			XmlFile targets = new XmlFile("<TargetSet />");
			// LoadRootContents replaces the root, attributes included, with the given markup.
			targets.LoadRootContents("<TargetSet Default='x'><Target Title='Demo'/></TargetSet>");
			Assert.Equal("<TargetSet Default=\"x\"><Target Title=\"Demo\" /></TargetSet>", targets.Root.OuterXml);

			XmlNodeWrapper wrapper = new XmlNodeWrapper(c);
			PropertyBag bag = new PropertyBag();
			bag[new PropertyPath("attribute", "Color")] = "red";
			wrapper.ReadBag(bag);
			// A value put into the bag under an "attribute" path is read back through the wrapper
			// with the same path.
			Assert.Equal("red", wrapper.TryGetProperty(new PropertyPath("attribute", "Color"), null));
		}

		/// <summary>
		/// Lists each child's Name attribute in order; every child must be an element that carries
		/// Name.
		/// </summary>
		static string[] Names(XmlNode parent)
		{
			string[] names = new string[parent.ChildNodes.Count];
			for (int i = 0; i < names.Length; i++)
				names[i] = parent.ChildNodes[i].Attributes["Name"].Value;
			return names;
		}

		[Fact]
		public void ComputedStylesLayerLanguageOverLocalOverMaster()
		{
			XmlStylesDocument master = new XmlStylesDocument();
			master.Load(Doc("<Stylesheet><Style Name='ToolbarItem' Tooltip='?' Icon='resource:none.gif'>" +
				"<Class Name='Play' Icon='resource:play.gif' Tooltip='Play'/><Class Name='Stop'/></Style>" +
				"<Resource Name='play.gif'>" + Convert.ToBase64String(new byte[] { 1, 2, 3 }) + "</Resource></Stylesheet>").DocumentElement);
			XmlStylesDocument local = new XmlStylesDocument();
			local.Load(Doc("<Stylesheet><Style Name='ToolbarItem'><Class Name='Stop' Icon='resource:stop.gif'/><Class Name='Logo'/></Style></Stylesheet>").DocumentElement);
			// Lookups go local class, then master class, then master style: Play's Icon comes from
			// the master class, Stop's Icon from the local class, Stop's Tooltip falls back to the
			// style's "?", and an unknown style gives the supplied default.
			XmlComputedStylesDocument styles = new XmlComputedStylesDocument(master, local);

			Assert.Equal("resource:play.gif", styles.LookupString(new XmlStyleSelector("ToolbarItem", "Play"), "Icon", null));
			Assert.Equal("resource:stop.gif", styles.LookupString(new XmlStyleSelector("ToolbarItem", "Stop"), "Icon", null));
			Assert.Equal("?", styles.LookupString(new XmlStyleSelector("ToolbarItem", "Stop"), "Tooltip", null));
			Assert.Equal("def", styles.LookupString(new XmlStyleSelector("Toolbar", null), "Height", "def"));

			XmlStylesDocument language = new XmlStylesDocument();
			language.Load(Doc("<Stylesheet><Style Name='ToolbarItem'><Class Name='Play' Tooltip='Abspielen'/></Style></Stylesheet>").DocumentElement);
			// A language document set later overrides the master class's "Play" tooltip.
			styles.LanguageDocument = language;
			Assert.Equal("Abspielen", styles.LookupString(new XmlStyleSelector("ToolbarItem", "Play"), "Tooltip", null));

			StringList classes = new StringList();
			// Classes from both documents are merged with Stop listed once; the order is not
			// fixed, so the list is sorted before comparing.
			styles.CollectClasses("ToolbarItem", classes);
			classes.Sort();
			Assert.Equal(new[] { "Logo", "Play", "Stop" }, classes.ToArray());

			// The base64 resource is decoded into a temporary file, and CleanupTemporaryResources
			// deletes that file.
			IUrl image = styles.GetTemporaryResourceUrl("play.gif");
			Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(image.ToFileSystemPath()));
			styles.CleanupTemporaryResources();
			Assert.False(File.Exists(image.ToFileSystemPath()));
		}

		[Fact]
		public void PagesAreSavedAsXhtmlWithStyles()
		{
			XmlDocument page = Doc("<html><head><script src='a.js'/></head><body><br/><div/></body></html>");
			XmlNode body = page.DocumentElement.LastChild;
			// Setting width twice leaves a single declaration that holds the last value.
			body.SetStyleProperty("width", 200);
			body.SetStyleProperty("margin", "0");
			body.SetStyleProperty("width", "50%");
			Assert.Equal("margin: 0; width: 50%", body.Attributes["style"].Value);
			page.InsertMarkOfTheWeb();
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".htm");
			try
			{
				// No XML declaration is written and the doctype comes first; the empty script and
				// div get explicit end tags, while br stays self-closed.
				page.SaveWithoutXmlDeclaration(new Url(path), "<!DOCTYPE html>", new System.Text.UTF8Encoding(false));
				string text = File.ReadAllText(path);
				Assert.StartsWith("<!DOCTYPE html>", text);
				Assert.Contains("<!--" + XmlDocumentWrapper.MarkOfTheWeb + "-->", text);
				Assert.Contains("<script src=\"a.js\"></script>", text);
				Assert.Contains("<br />", text);
				Assert.Contains("<div></div>", text);
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}

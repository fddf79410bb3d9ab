/*
 * Image shape that routes certain property paths to the capture editor hosting it, or to its own
 * XML when no editor is present. Paths are read as two keys. Under "prop", file metadata such as
 * name, size and dates cannot be set here and is read from the editor's CaptureEditor. Condition
 * tags and variables go to the editor's files, or else to child elements of this shape's
 * XmlSource, and the linked project lives on the editor's root node. Every other path falls
 * through to ImageShape, including the "attribute" path for condition expressions once its side
 * effect is done.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CaptureCompilerKit;
using TELTATRO.CoreKit;
using TELTATRO.ControlsKit;
using TELTATRO.ControlsKit.Structure;
using TELTATRO.CssKit;
using TELTATRO.CssKit.Api;
using TELTATRO.GradientEditorKit;
using TELTATRO.ImageViewerKit;
using TELTATRO.MoviePlayerKit;
using TELTATRO.SpellCheckKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.XmlFormatKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlTextApi;
using IUrl=TELTATRO.CoreKit.IUrl;
using Path=TELTATRO.CoreKit.Path;
using Value=TELTATRO.CoreKit.Value;
using TELTATRO.AppKit.Attributes;
using TELTATRO.ControlsKit.FormElements;

namespace TELTATRO.CaptureEditorKit
{
	public class FileEditorImageShape : ImageShape
	{
		public FileEditorImageShape( XmlNode src ) : base(src)
		{
		}
		
		public FileEditorImageShape( XmlNode src, Image image, bool ownIt ) : base(src, image, ownIt)
		{
		}
		
		/// <summary>
		/// View is cast to the editor pane, and when the shape is shown elsewhere ed is null. The
		/// offline branches below then store data in XmlSource instead. Handled prop keys return
		/// early, so the base setter never sees them.
		/// </summary>
		public override void SetProperty( PropertyPath path, object value )
		{
			CaptureEditorPaneView ed = View as CaptureEditorPaneView;

			string key1 = path.TryGetAt(0);
			string key2 = path.TryGetAt(1);
			
			if ( key1 == "prop" )
			{
				if ( key2 == "name" || key2 == "type" || key2 == "location" || key2 == "modified" || key2 == "created" || key2 == "readonly" || key2 == "size" )
				{
					throw new Exception("Please use the editor instead of the alter ego shape to set this property.");
				}
				else if ( key2 == "ConditionTagSet" )
				{
					if ( ed != null )
					{
						ed.ConditionTagSetFile.LoadRootContents( value.GetStringValue() );
						// Every shape is reinitialised so its conditions are evaluated against the
						// newly loaded tag set.
						foreach ( Shape sh in ed.Shapes )
						{
							sh.Reinit();
						}
					}
					else
					{
						XmlDocument doc = new XmlDocument();
						XmlDocumentWrapper.Load(doc, new Url("C:"), value.GetStringValue() );
						// An empty tag set leaves any existing ConditionTagSet child untouched.
						// The VariableSet branch below copies even empty contents, and so clears
						// the Variables child.
						if ( doc.DocumentElement != null && !String.IsNullOrEmpty( doc.DocumentElement.InnerXml ) )
						{
							XmlNode cn = XmlNodeWrapper.AquireChild( this.XmlSource, "ConditionTagSet");
							cn.InnerXml = doc.DocumentElement.InnerXml;
						}
					}
					return;
				}
				else if ( key2 == "VariableSet" )
				{
					if ( ed != null )
					{
						ed.VariablesFile.LoadRootContents( value.GetStringValue() );
						foreach ( Shape sh in ed.Shapes )
						{
							sh.Reinit();
						}
					}
					else
					{
						XmlDocument doc = new XmlDocument();
						XmlDocumentWrapper.Load(doc, new Url("C:"), value.GetStringValue() );
						if ( doc.DocumentElement != null )
						{
							XmlNode cn = XmlNodeWrapper.AquireChild( this.XmlSource, "Variables");
							cn.InnerXml = doc.DocumentElement.InnerXml;
						}
					}
					return;
				}
				else if ( key2 == "LinkedProject" && ed != null )
				{
					ed.Root.SetAttribute("LinkedProject", value);
					ed.LoadVariables();
					foreach ( Shape sh in ed.Shapes )
					{
						sh.Reinit();
					}
					return;
				}
				else if ( key2 == "AbsoluteLinkedProject" )
				{
					throw new NotSupportedException();
				}
			}
			else if ( key1 == "attribute" )
			{
				// The expression takes effect on the view at once only while condition preview is
				// on. The call still falls through, so the base setter stores the value.
				if ( key2 == "ConditionTagExpression" && ed != null && ed.Shapes != null && ed.Settings.PreviewConditions )
				{
					ed.Shapes.ConditionApplyer = new ConditionApplyer( ( string ) value );
					ed.UpdateSelection();
				}
			}
			
			base.SetProperty(path, value);
		}
		
		public override object TryGetProperty( PropertyPath path, object defaultValue )
		{
			CaptureEditorPaneView ed = View as CaptureEditorPaneView;

			string key1 = path.TryGetAt(0);
			string key2 = path.TryGetAt(1);
			
			if ( key1 == "prop" )
			{
				// Reads of file metadata go to the owning CaptureEditor. They return defaultValue
				// when there is no editor or no CaptureEditor.
				if ( key2 == "name" || key2 == "type" || key2 == "location" || key2 == "modified" || key2 == "created" || key2 == "readonly" || key2 == "size" )
				{
					if ( ed == null )
					{
						return defaultValue;
					}
					
					CaptureEditor cap = ed.CaptureEditor;
					if ( cap == null )
					{
						return defaultValue;
					}
					
					return cap.TryGetProperty( path, defaultValue );
				}
				else if ( key2 == "ConditionTagSet" )
				{
					if ( ed != null )
					{
						return ed.ConditionTagSetFile.Root.OuterXml;
					}
					else
					{
						XmlNode cn = XmlNodeWrapper.LookupChild( this.XmlSource, "ConditionTagSet");
						if ( cn == null )
						{
							// A missing child yields an empty element of the same name, so this
							// branch always returns an XML string.
							return "<ConditionTagSet />";
						}
						return cn.OuterXml;
					}
				}
				else if ( key2 == "VariableSet" )
				{
					if ( ed != null )
					{
						return ed.VariablesFile.Root.OuterXml;
					}
					else
					{
						XmlNode cn = XmlNodeWrapper.LookupChild( this.XmlSource, "Variables");
						if ( cn == null )
						{
							return "<Variables />";
						}
						return cn.OuterXml;
					}
				}
				else if ( key2 == "LinkedProject" && ed != null )
				{
					// defaultValue must be a string or null here, since the cast throws for any
					// other type.
					return ed.Root.GetAttributeString("LinkedProject", (string)defaultValue);
				}
				else if ( key2 == "AbsoluteLinkedProject" && ed != null )
				{
					return ed.Root.GetAttributeString("AbsoluteLinkedProject", (string)defaultValue);
				}
			}
			
			return base.TryGetProperty(path, defaultValue);
		}
	}
}

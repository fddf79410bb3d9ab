/*
 * Wraps a skin document rooted at MimicSkin and builds a computed stylesheet from two sources: the
 * skin's own Stylesheet child and a master stylesheet loaded from resources. LoadNode swaps in a
 * new root by clearing first, then rebuilding the stylesheet through Cache. Save writes the
 * document to SourceUrl. SaveAs first repoints SourceUrl, so later Save calls go to the new file.
 * Three toolbar and progress-bar attributes get fixed defaults before the base default lookup.
 */
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.XmlConditionsKit;
using TELTATRO.XmlStylesKit;
using TELTATRO.AppKit;

namespace TELTATRO.MimicProjectKit {
	public class MimicSkinFile : MimicFile {
		private XmlComputedStylesDocument mComputedStylesheet;
		public XmlComputedStylesDocument ComputedStylesheet { get { return mComputedStylesheet; } }
		
		public static string Extension{ get { return "miskn"; } }

		public MimicSkinFile( MimicProject proj ) : base( proj ) {
			XmlDocument doc = new XmlDocument();
			doc.InnerXml = "<MimicSkin/>";
			this.Document = doc;
		}
		
		/// <summary>
		/// Local styles come from the root's Stylesheet child. They are combined with the master
		/// stylesheet, master passed first, into ComputedStylesheet.
		/// </summary>
		protected override void Cache(){

			XmlStylesDocument local = new XmlStylesDocument();
			local.Load( this.Root.AquireChild( "Stylesheet" ) );

			XmlStylesDocument master = new XmlStylesDocument();
			Url url = new Url( "resources:Stylesheets/MasterMimicSkin.xmlstylesdef" );
			master.Load( url );
			this.mComputedStylesheet = new XmlComputedStylesDocument( master, local );
		}
		
		protected override void Clear(){
			base.Clear();
		}

		/// <summary>
		/// Clear runs before the root is replaced so that state from the old root is dropped; Cache
		/// afterwards rebuilds ComputedStylesheet for the new node.
		/// </summary>
		public void LoadNode( XmlNode node ){
			this.Clear();
			this.Root = node;
			this.Cache();
		}

		/// <summary>
		/// The root's markup is reparsed into a new document, so changes to the result do not touch
		/// this file's document.
		/// </summary>
		public XmlDocument ToXmlDocument(){
			XmlDocument doc = new XmlDocument();
			doc.InnerXml = this.Root.OuterXml;
			return doc;
		}

		public override void Save(){
			this.Uncache();
			TELTATRO.XmlKit.XmlDocumentWrapper.Save( this.Document, this.SourceUrl );
		}
		public void SaveAs( IUrl file ){
			this.SourceUrl = file;
			this.Uncache();
			TELTATRO.XmlKit.XmlDocumentWrapper.Save( this.Document, file );
		}

		protected override void Uncache(){
		}
		
		/// <summary>
		/// The defaults are the strings "true" and "false", not booleans; any other attribute falls
		/// through to the base lookup with the caller's default.
		/// </summary>
		public override object GetDefaultAttributeValue( string attribute, object defValue ){
			if ( attribute == "ToolbarAtTop" ){
				return "true";
			} else if ( attribute == "ToolbarAtBottom" ){
				return "false";
			} else if ( attribute == "CenterScreenProgressBar" ){
				return "true";
			}
			return base.GetDefaultAttributeValue( attribute, defValue );
		}

		public override void SetProperty( PropertyPath path, object value ){
			base.SetProperty( path, value );
		}
		public override object TryGetProperty( PropertyPath path, object defValue ){
			return base.TryGetProperty( path, defValue );
		}
	}
}

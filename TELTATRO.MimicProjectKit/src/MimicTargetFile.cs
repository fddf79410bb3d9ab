/*
 * Represents a target document rooted at Target, created in the shared temporary project from the
 * given XML or empty. Its Skin and Variables children are wrapped lazily on first access, and
 * Clear drops both wrappers so they are rebuilt from the new root. Under "prop", Skin and
 * VariableSet are read and written as XML strings through those wrappers. Writes to sections,
 * TargetSet and ConditionTagSet are ignored, and every other path goes to the base file.
 */
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;


namespace TELTATRO.MimicProjectKit {
	public class MimicTargetFile : MimicFile {
		private MimicSkinFile mSkin;
		private VariablesFile mVariables;
		private MimicSkinFile Skin{ get {
			if ( mSkin == null ) {
				XmlNode node = Root.AquireChild( "Skin" );
				mSkin = new MimicSkinFile( Project );
				mSkin.LoadNode( node );
			}
			return mSkin;
		} }
		public VariablesFile Variables{ get {
			if ( mVariables == null ) {
				XmlNode node = Root.AquireChild( "Variables" );
				mVariables = new VariablesFile();
				mVariables.LoadRoot( node );
			}
			return mVariables;
		} }
		
		public MimicTargetFile() : this( null ){}
		public MimicTargetFile( string src )
			: base( MimicProject.SharedTemporaryProject ) {
			Document = new XmlDocument();

			if ( src != null )
				Document.InnerXml = src;
			else
				Document.InnerXml = "<Target/>";
		}
		
		/// <summary>
		/// Each bag entry passes through SetProperty, so ignored keys are dropped, while Skin or
		/// VariableSet entries replace those sections.
		/// </summary>
		public void ReadBag( PropertyBag bag ){
			foreach ( PropertyPath path in bag.Keys ) {
				this.SetProperty( path, bag[path] );
			}
		}

		protected override void Clear(){
			base.Clear();
			// The skin wrapper is disposed before being released; the variables wrapper is only
			// set to null.
			if ( mSkin != null ) {
				mSkin.Dispose();
				mSkin = null;
			}
			mVariables = null;
		}
		
		public override void SetProperty( PropertyPath path, object value ){
			string key1 = path.TryGetAt( 0 );
			string key2 = path.TryGetAt( 1 );
			if ( key1 == "sections" ){
				return;
			} else if ( key1 == "prop" ){
				if ( key2 == "TargetSet" ){
					return;
				} else if ( key2 == "ConditionTagSet" ){
					return;
				} else if ( key2 == "Skin" ){
					Skin.ReplaceRootContent( Value.GetStringValue( value, (string)null ) );
					return;
				} else if ( key2 == "VariableSet" ){
					Variables.LoadRootContents( Value.GetStringValue( value, (string)null ) );
					return;
				}
			}
			base.SetProperty( path, value );
		}
		public override object TryGetProperty( PropertyPath path, object defValue ){
			string key1 = path.TryGetAt( 0 );
			string key2 = path.TryGetAt( 1 );
			if ( key1 == "prop" ){
				if ( key2 == "Skin" ){
					return Skin.Root.OuterXml;
				}
				if ( key2 == "VariableSet" ){
					return Variables.Root.OuterXml;
				}
			}
			return base.TryGetProperty( path, defValue );
		}
	}
}

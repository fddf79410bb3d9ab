/*
 * Records, for each destination name, the files uploaded and the files removed, backed by an XML
 * log rooted at MimicUploadLog. Cache reads each Destination element into two dictionaries keyed
 * by its Name, with URLs resolved against the project output folder. Uncache rebuilds the XML from
 * those dictionaries. Both maps are always written together, so they hold the same keys.
 */
using System.Xml;
using System.Collections.Generic;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.MimicProjectKit {
	public class MimicUploadLogFile : MimicFile {
		Dictionary<string, UrlList>	mRemovedMap = new Dictionary<string, UrlList>();
		Dictionary<string, UrlList>	mUploadedMap = new Dictionary<string, UrlList>();

		public IUrl OutputFolder { get { return Project.OutputFolder; } }
		
		public MimicUploadLogFile( MimicProject proj ) : base( proj ) {
			Document = new XmlDocument();
			Document.InnerXml = "<MimicUploadLog/>";
		}
		protected override void Cache(){
			base.Cache();
			if ( this.Root == null ) return;

			foreach ( XmlNode node in Root.ChildNodes ) {
				if ( node.NodeType == XmlNodeType.Element && node.Name == "Destination" ){
					// A Destination without a Name is stored under "Unknown". When names repeat,
					// only the last element is kept.
					string name = node.GetAttributeString( "Name", "Unknown" );
					UrlList removed = node.GetUrlList( "Removed", OutputFolder );
					UrlList uploaded = node.GetUrlList( "Uploaded", OutputFolder );

					mUploadedMap[name] = uploaded;
					mRemovedMap[name] = removed;
				}
			}
		}
		protected override void Clear(){
			base.Clear();
			mUploadedMap.Clear();
			mRemovedMap.Clear();
		}

		public StringList GetDestinations(){
			StringList list = new StringList();
			foreach ( string key in mUploadedMap.Keys ) {
				list.Add( key );
			}
			return list;
		}
		/// <summary>
		/// A destination that is not in the map throws KeyNotFoundException.
		/// </summary>
		public UrlList GetRemoved( string key ){
			return mRemovedMap[key];
		}
		public UrlList GetUploaded( string key ){
			return mUploadedMap[key];
		}
		
		public void SetFiles( string destination, UrlList removed, UrlList uploaded ){
			mUploadedMap[destination] = uploaded;
			mRemovedMap[destination] = removed;
		}
		protected override void Uncache(){
			// The root is emptied first so each write reflects only the maps. Keys are taken from
			// the uploaded map and looked up in the removed map.
			Root.InnerXml = "";
			foreach ( var key in mUploadedMap.Keys ) {
				XmlNode dest = Root.AddChild( "Destination" );
				dest.SetAttribute( "Name", (object)key );
				UrlList uploaded = mUploadedMap[key];
				UrlList removed = mRemovedMap[key];
				dest.AddUrlList( uploaded, "Uploaded", OutputFolder );
				dest.AddUrlList( removed, "Removed", OutputFolder );
			}
			base.Uncache();
		}

	}

}

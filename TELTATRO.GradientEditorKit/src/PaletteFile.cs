/*
 * Keeps a gradient palette as an XML document whose root is a GradientPalette element, alongside a
 * list of PaletteFileEntry objects, one for each Gradient child. Cache rebuilds that list from the
 * XML. Insert and Remove change both the XML and the list, so the two stay in step. Each of these
 * changes, and Clear, increments a change counter. GenerateNew builds a Gradient element with
 * default colours and creator metadata. That element is not yet attached to the document; the
 * entry holding it has to be passed to Insert to join the palette.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.GradientEditorKit
{
	#region PaletteFile
	public class PaletteFile : XmlFile, IDisposable {
		private bool mDisposed;
		/// <summary>
		/// Guarded by mDisposed, so repeated Dispose calls clear the entries only once.
		/// </summary>
		private void Dispose (bool disposing) {
			if (mDisposed)
				return;
			mDisposed = true;
			if (disposing) {
				Clear ();
			}
		}
		public void Dispose () {
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		/// <summary>
		/// Raised by Clear, Insert and Remove, so a rising value shows the palette contents have
		/// changed.
		/// </summary>
		private int mChangeCount;

		public int ChangeCount {
			get { return mChangeCount; }
			set { mChangeCount = value; }
		}

		public static string Extension {
			get { return "mcgradpal"; }
		}

		private List<PaletteFileEntry> mGradients = new List<PaletteFileEntry> ();
		public List<PaletteFileEntry> Gradients {
			get { return mGradients; }
		}


		public XmlNode GradientsRoot {
			get { return this.Root; }
		}


		public PaletteFile () {
		
			XmlDocument doc = new XmlDocument ();
		
			// A new palette starts as a single empty GradientPalette element with no Gradient
			// children.
			doc.InnerXml = "<GradientPalette/>";
			
			this.XmlDocument = doc;
		}
		protected override void Cache () {
		
			mGradients.Clear ();

			// Only children named Gradient become entries. Other child nodes stay in the XML but
			// are not listed.
			foreach (XmlNode node in GradientsRoot)
				if (node.Name == "Gradient") {

					PaletteFileEntry entry = new PaletteFileEntry (node);
				
					mGradients.Add (entry);
				}
			
		}
		public override void Clear () {
			base.Clear ();
		
			// Each cached entry is disposed before the list is emptied, so entries removed this
			// way should not be used again.
			foreach (PaletteFileEntry entry in mGradients)
				entry.Dispose ();
			mGradients.Clear ();
			mChangeCount++;
		}

		public void Insert (int pos, PaletteFileEntry e) {
			// The same pos indexes the XML children and the list. A pos of -1 appends to the list.
			XmlNodeWrapper.InsertChildAt (Root, pos, e.Gradient.Root);
			if (pos == -1)
				mGradients.Add (e);
			else
				mGradients.Insert (pos, e);
			mChangeCount++;
		}
		public int IndexOf (PaletteFileEntry e)
		{
			return mGradients.IndexOf (e);
		}
		public void Remove (PaletteFileEntry e)
		{
			mGradients.Remove (e);
			// The element is taken out of whatever parent it currently has. The entry itself is
			// not disposed here.
			e.Gradient.Root.ParentNode.RemoveChild (e.Gradient.Root);
			mChangeCount++;
		}

		public PaletteFileEntry Lookup (XmlNode node)
		{
			// Matches by node reference rather than content, and returns null when no cached entry
			// wraps that node.
			foreach (PaletteFileEntry entry in mGradients)
				if (entry.Gradient.Root == node)
					return entry;
			
			return null;
		}
		public PaletteFileEntry GenerateNew ()
		{
			// CreateElement produces a node owned by this document but not yet placed under the
			// root.
			XmlNode newNode = this.XmlDocument.CreateElement ("Gradient");
			
			XmlNodeWrapper.SetAttribute (newNode, "BackgroundType", "Path");
			XmlNodeWrapper.SetAttribute (newNode, "BackgroundColor", "Red");		
			XmlNodeWrapper.SetAttribute (newNode, "BackgroundColorAlt", "Yellow");		
			XmlNodeWrapper.SetAttribute (newNode, "GradientBlend", "Color");

			InitNew (newNode);

			return new PaletteFileEntry (newNode);
		}

		public void InitNew (XmlNode node)
		{
			XmlNodeWrapper.SetAttribute (node, "GradientMetaName", null);
			// Creator is stored as user@domain, and the date as the local time in the current
			// culture's default format.
			XmlNodeWrapper.SetAttribute (node, "GradientMetaCreator", System.Environment.UserName + "@" + System.Environment.UserDomainName);
			XmlNodeWrapper.SetAttribute (node, "GradientMetaCreateDate", System.DateTime.Now.ToString ());
		}
	}
	#endregion
}

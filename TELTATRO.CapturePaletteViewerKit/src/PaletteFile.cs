/*
 * Holds a palette document: an XML tree with a CapturePalette root and a Shapes child, plus a
 * ShapeCollection built over that Shapes element. A new instance starts with an empty tree. Load
 * swaps in a parsed document, takes its base URI as the source, then runs Clear and Cache so the
 * collection matches the new tree. Save and SaveToMemory call Uncache before they write the
 * document.
 */
using System;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.MoviePlayerKit;
using System.IO;

namespace TELTATRO.CapturePaletteViewerKit
{
    /// <summary>
    /// Represents a .capal file: a CapturePalette document holding a Shapes element.
    /// </summary>
    public class PaletteFile : Controller
    {
        IUrl mSourceUrl;
        bool mDisposed;
        XmlDocument mDocument;
        ShapeCollection mShapesCollection;

        public IUrl SourceUrl
        {
            get { return mSourceUrl; }
            set { mSourceUrl = value; }
        }

        /// <summary>
        /// Folder that contains the source file, or null when no source is known.
        /// </summary>
        public IUrl BaseUrl
        {
            get
            {
                if (mSourceUrl == null)
                    return null;
                else
                    return mSourceUrl.ToFolder();
            }
        }

        public XmlDocument Document
        {
            get { return mDocument; }
            internal set { mDocument = value; }
        }

        public XmlNode Root
        {
            get { return mDocument.DocumentElement; }
        }

        public XmlNode Shapes
        {
            get { return Root.AquireChild("Shapes"); }
        }

        /// <summary>
        /// Null until Load has run, because only Cache creates it and the constructor does not call
        /// Cache.
        /// </summary>
        public ShapeCollection ShapesCollection
        {
            get { return mShapesCollection; }
        }

        public PaletteFile()
        {
            XmlDocument doc = new XmlDocument();
            doc.InnerXml = "<CapturePalette/>";
            doc.DocumentElement.AquireChild("Shapes");
            mDocument = doc;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // A second or later call returns at once.
            if (mDisposed)
                return;
            mDisposed = true;
            if (disposing)
            {
                Clear();
                // After this, Root, Shapes and the save methods have no document to work on.
                mDocument = null;
            }
        }

        public void Load(IUrl url)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(url);
            Load(doc);
        }

        public void Load(XmlDocument doc)
        {
            mSourceUrl = new TELTATRO.CoreKit.Url(doc.BaseURI);
            mDocument = doc;
            // Clear runs before Cache, so state tied to the old document can be dropped before the
            // new collection is built.
            Clear();
            Cache();
        }

        protected virtual void Cache()
        {
            mShapesCollection = new ShapeCollection(null, Shapes, true);
            mShapesCollection.VariableFormatter = null;
        }

        protected virtual void Uncache()
        {
        }

        protected virtual void Clear()
        {
        }

        public MemoryStream SaveToMemory(IUrl url)
        {
            Uncache();
            return mDocument.SaveToMemory();
        }

        public void Save()
        {
            Uncache(); 
            // Writes back to the source location; a palette made with the constructor needs
            // SourceUrl set first.
            mDocument.Save(mSourceUrl);
        }
    }
}

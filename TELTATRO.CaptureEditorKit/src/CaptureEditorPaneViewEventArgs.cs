/*
 * Event data that carries one Shape in the read-write Node property. Node starts as null and
 * handlers may read it or replace it.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TELTATRO;
using TELTATRO.Xml;
using TELTATRO.Xml.Text;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.Formats;
using TELTATRO.Formats.Video;
using TELTATRO.MoviePlayerKit;
using TELTATRO.MoviePlayerKit.Commands;
using TELTATRO.CaptureEditorApi;
using TELTATRO.CaptureEditorApi.Commands;

namespace TELTATRO.CaptureEditorKit
{
	public class CaptureEditorPaneViewEventArgs : EventArgs
	{
		private Shape mNode;
		public  Shape  Node { get { return mNode; } set { mNode = value; } }		
	}
}

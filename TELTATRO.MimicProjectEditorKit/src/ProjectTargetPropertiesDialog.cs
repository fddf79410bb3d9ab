/*
 * Makes the target properties dialog show a plain BasicDialogPage titled "Output Format" in its
 * output slot and a SkinDialogPage in its skin slot.
 */
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.AppKit;

using TELTATRO.MimicControlsKit;
using TELTATRO.MimicProjectKit;

namespace TELTATRO.MimicProjectEditorKit
{
	public class ProjectTargetPropertiesDialog : TargetPropertiesDialog
	{
		public ProjectTargetPropertiesDialog()
		{
		}

		protected override void AddOutputFormatDialogPage()
		{
			AddPage(new BasicDialogPage(), "Output", "Output Format");
		}

		protected override void AddSkinDialogPage()
		{
			AddPage(new SkinDialogPage(), "Skin", "Skin");
		}
	}
}

/*
 * Produces the same page as the Flex skin compiler except for the stage cell, whose border and
 * background are read from the "AdobeAIR" style section rather than "FlashPlayer".
 */
using System.Xml;
using TELTATRO.XmlKit;
using TELTATRO.CssKit;
using TELTATRO.CoreKit;
using TELTATRO.MimicProjectKit;
using TELTATRO.SwfKit;

namespace TELTATRO.MimicCompilerKit
{
    public class AdobeAirSkinCompiler : FlexSkinCompiler
    {
		#region Construction

		public AdobeAirSkinCompiler ()
			: base ()
		{

		}

		public AdobeAirSkinCompiler (MimicSkinFile file)
			: base (file)
		{

		}

		#endregion

		#region Helper Methods
		
		protected override void SetStageBorderAndBackground (XmlNode td, string item)
		{
			SetBorderAndBackground (td, "AdobeAIR", item);
		}
		
		#endregion
    }
}

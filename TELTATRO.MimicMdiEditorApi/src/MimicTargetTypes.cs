/*
 * Provides the output target types as pairs of display name and short key, built on first read and
 * held in a static field.
 */
using System.Collections.Generic;
using TELTATRO.AppKit;

namespace TELTATRO.MimicMdiEditorApi
{
    public static class MimicTargetTypes
    {
        static private List<System.Tuple<string,string>> smTargetTypes = null;

        /// <summary>
        /// Calls PopulateTargetTypes only while the field is null, then returns that same list
        /// instance on every later read, so a change one caller makes to it is seen by all.
        /// </summary>
        static public List<System.Tuple<string, string>> TargetTypes
        {
            get
            {
                if (smTargetTypes == null)
                {
                    PopulateTargetTypes();
                }
                return smTargetTypes;
            }
        }

        static void PopulateTargetTypes()
        {
            smTargetTypes = new List<System.Tuple<string, string>>();

            // Item1 is the name shown to users and Item2 a lowercase key. The seven entries appear
            // to callers in this order.
            smTargetTypes.Add(new System.Tuple<string, string>("TorbeTra Movie Player", "mcmovie"));
            smTargetTypes.Add(new System.Tuple<string, string>("HTML5", "html5"));
            smTargetTypes.Add(new System.Tuple<string, string>("Microsoft Silverlight", "silverlight"));
            smTargetTypes.Add(new System.Tuple<string, string>("Adobe Flash", "flash"));
            smTargetTypes.Add(new System.Tuple<string, string>("Adobe AIR", "adobeair"));
            smTargetTypes.Add(new System.Tuple<string, string>("PDF", "pdf"));
            smTargetTypes.Add(new System.Tuple<string, string>("XPS", "xps"));
        }
    }
}

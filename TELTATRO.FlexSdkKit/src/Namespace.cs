/*
 * Fixed namespace strings for MXML documents. The first three are ActionScript package patterns
 * ending in .*, which MXML uses to map a prefix to every class in a package. The rest are the
 * namespace URIs of Flex 3 MXML and of Flex 4 core, FXG, Spark and Halo.
 */
namespace TELTATRO.FlexSdkKit
{
    public static class Namespace
    {
        public static string Echo
        {
            get { return @"com.torbetra.echo.*"; }
        }
        public static string Mimic
        {
            get { return @"com.torbetra.mimic.*"; }
        }
        public static string TorbeTra
        {
            get { return @"com.torbetra.*"; }
        }
        public static string Flex3
        {
            get { return @"http://www.adobe.com/2006/mxml"; }
        }
        public static string Flex4Core
        {
            get { return @"http://ns.adobe.com/mxml/2009"; }
        }
        public static string Flex4Fxg
        {
            get { return @"http://ns.adobe.com/fxg/2008"; }
        }
        public static string Flex4Spark
        {
            get { return @"library://ns.adobe.com/flex/spark"; }
        }
        public static string Flex4Halo
        {
            get { return @"library://ns.adobe.com/flex/halo"; }
        }
    }
}

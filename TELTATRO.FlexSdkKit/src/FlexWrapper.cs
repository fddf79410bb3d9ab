/*
 * Runs the Flex SDK command-line compiler, mxmlc, from bundled resources, and offers small helpers
 * for building MXML. Compile builds the process start info once, then runs the compiler in a loop.
 * A shared handler scans every output line into two captured flags. Those flags decide whether to
 * stop, or to rewrite the -Xmx setting in the SDK's bin/jvm.config and run again. Because that
 * file is rewritten in place, heap changes carry over into later compiles.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml;
using System.Drawing;

using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using System.IO;
using Microsoft.Win32;

namespace TELTATRO.FlexSdkKit
{
    public static class FlexWrapper
    {
        public static bool IsRequiredJavaRuntimeInstalled()
        {
            // Passes 1.5 as the version to GlobalVariables.IsJavaRuntimeAvailable and returns its
            // answer unchanged.
            return GlobalVariables.IsJavaRuntimeAvailable(1.5);
        }

        #region Utility functions for Flex XML creation

        public static XmlNode AddChild(XmlNode el, string tag, string ns)
        {
            // Creates the element in the parent's own document so it can be appended directly, and
            // returns the child so callers can keep nesting.
            XmlNode el2 = XmlDocumentWrapper.CreateElement(el.OwnerDocument, tag, ns);
            el.AppendChild(el2);
            return el2;
        }

        /// <summary>
        /// Converts from a color composed from component values into the MXML format
        /// which Flex's mxmlc will accept.
        /// </summary>
        /// <param name="color">The color to convert.</param>
        /// <returns>The color components, converted to an html color string.</returns>
        public static string ToMxml(Color color)
        {
            string s = color.ToArgb().ToString("x");

            // For an opaque colour such as ARGB (255, 16, 32, 48), ToArgb is negative and formats
            // as the eight digits ff102030; dropping the first two leaves 102030, giving 0x102030.
            // Shorter hex strings are kept whole.
            if( s.Length == 8 )
                s = s.Substring(2, 6);

            return "0x" + s;
        }

        public static double ToMxmlAlpha(byte argbAlpha)
        {
            // Scales the byte to the 0 to 1 range used for MXML alpha: 255 gives 1.0, 128 about
            // 0.502.
            return argbAlpha / 255.0;
        }

        #endregion

        public static void Compile(ExecContext context, IUrl mxmlSource, IUrl swfOutput, IUrl library)
        {
            context.SetStatus2(Strings.Get(1, "Compiling SWF..."));

            bool notEnoughSpaceForHeap = false;
            bool outOfMemory = false;


            // Runs on reader threads for each output and error line; it sets the two flags
            // captured from this method, and the loop below reads them after each run.
            DataReceivedEventHandler handler = delegate(object sender, DataReceivedEventArgs e)
            {
                string data = e.Data;
                // A null line marks the end of a stream.
                if (string.IsNullOrEmpty(data))
                    return;

                // Lower-casing makes the message checks case-insensitive.
                data = data.ToLowerInvariant();

                // Once a heap reservation failure is seen, later lines change neither flag, so
                // that failure outranks an out-of-memory report from the same run.
                if (!notEnoughSpaceForHeap)
                {
                    if (data.Contains("error occurred during initialization of vm") ||
                        data.Contains("could not reserve enough space for object heap"))
                    {
                        notEnoughSpaceForHeap = true;
                    }
                    else if (!outOfMemory && data.Contains("outofmemory"))
                    {
                        outOfMemory = true;
                    }
                }

                // Raw compiler output is logged only in debug or non-release builds, and only
                // under a matching user domain.
                if (GlobalVariables.DebugMode ||
                    GlobalVariables.ReleaseStatus != ReleaseStatus.Release)
                {
                    if (Environment.UserDomainName.Contains("TORBETRA"))
                    {
                        context.LogStandard(data);
                    }
                }
            };

            // Built once, so a missing mxmlc.exe or frameworks folder throws before any run.
            ProcessStartInfo startInfo = BuildMxmlcStartInfo(mxmlSource, swfOutput, library);
            while (true)
            {
                if (context.CheckAborted())
                    context.ThrowOnAborted();

                // Reset before each attempt so a retry is judged only on its own output.
                notEnoughSpaceForHeap = false;
                outOfMemory = false;

                RunProcess(context, startInfo, handler);

                // A JVM that cannot reserve its heap gets 200 less for the next compile, but this
                // compile stops after logging. An out-of-memory run instead gets 200 more and is
                // retried at once.
                if (notEnoughSpaceForHeap)
                {
                    ChangeJavaHeapSize(-200);
                    context.LogException("Mimic was unable to compile the Flash output due to the size of your movie and full-motion video (FMV). You can try recording your movie without FMV or use another output format.");
                    break;
                }
                else if (outOfMemory)
                {
                    ChangeJavaHeapSize(+200);
                }
                else
                {
                    break;
                }
            }
        }

        private static ProcessStartInfo BuildMxmlcStartInfo(IUrl mxmlSource, IUrl swfOutput, IUrl library)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();

            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.CreateNoWindow = true;

            var urlMxmlc = new Url("resources:FlexSDK/bin/mxmlc.exe");
            if (!urlMxmlc.DoesFileExist())
                throw new MxmlcNotFoundException();

            startInfo.FileName = urlMxmlc.ToFileSystemPath();

            var urlFrameworks = new Url("resources:FlexSDK/frameworks/");
            if (!urlFrameworks.DoesDirectoryExist())
                throw new FlexFrameworkNotFoundException();

            startInfo.WorkingDirectory = urlFrameworks.ToFileSystemPath();

            StringBuilder args = new StringBuilder();
            // A library folder becomes a source path and a library file is appended to the library
            // path; a path that is neither adds no option. Every path is quoted so spaces survive.
            if (library != null)
            {
                if (library.DoesDirectoryExist())
                {
                    args.Append(string.Format(" -source-path=\"{0}\" ", library.ToFileSystemPath()));
                }
                else if (library.DoesFileExist())
                {
                    args.Append(string.Format(" -library-path+=\"{0}\" ", library.ToFileSystemPath()));
                }
            }

            args.Append(" --strict=true ");
            args.Append(string.Format(" --output  \"{0}\" ", swfOutput.ToFileSystemPath()));
            args.Append('"' + mxmlSource.ToFileSystemPath() + '"');
            startInfo.Arguments = args.ToString();
            return startInfo;
        }

        private static void RunProcess(ExecContext context, ProcessStartInfo startInfo, DataReceivedEventHandler handler)
        {
            using (Process process = new Process())
            {
                process.StartInfo = startInfo;
                // One handler serves both streams, so messages written to stderr are scanned too.
                // The async reads can only begin after Start.
                process.OutputDataReceived += handler;
                process.ErrorDataReceived += handler;

                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // Polls until exit so an abort can kill the compiler and raise the context's abort
                // instead of waiting for it to finish.
                do
                {
                    if (context.CheckAborted())
                    {
                        if (!process.HasExited)
                        {
                            process.Kill();
                        }

                        context.ThrowOnAborted();
                        break;
                    }
                } while (!process.HasExited);

                // The parameterless wait also lets the async output handlers finish before the flags are read.
                process.WaitForExit();

                 process.Close();
            }
        }

        private static void ChangeJavaHeapSize(int change)
        {
            // Reads the whole config, adds up the digits after the first -Xmx into size, and
            // writes the file back with that text replaced.
            string javaConfigFilePath = new Url("resources:FlexSDK/bin/jvm.config").ToFileSystemPath();
            string config;

            using (var sr = File.OpenText(javaConfigFilePath))
            {
                config = sr.ReadToEnd();
            }

            int size = 0;

            int pos;
            const string KEY = "-Xmx";
            string value = null;

            {
                // With -Xmx1024m and change -200, the loop stops at m, value is -Xmx1024 and
                // becomes -Xmx824, so the file then holds -Xmx824m.
                int startPos = config.IndexOf(KEY);
                pos = startPos + KEY.Length;
                for (; pos < config.Length; ++pos)
                {
                    char c = config[pos];

                    if (!char.IsNumber(c))
                        break;

                    int charVal = Value.GetIntValue(c, 0);
                    size = size * 10 + charVal;
                }

                value = config.Substring(startPos, pos - startPos);
            }

            string newValue = KEY + Value.GetStringValue(size + change);

            using (var sw = File.CreateText(javaConfigFilePath))
            {
                // Replace swaps every copy of the old text, and CreateText empties the file before
                // writing.
                sw.Write(config.Replace(value, newValue));
            }
        }
    }
}

/*
 * Runs the FFmpeg executable as a child process and, when asked, reads its console output line by
 * line to fill a VideoInfo. The executable path comes from a per-user registry value or, when that
 * is blank, from an encoder bundled in the resources folder. CreateProcess builds the hidden start
 * info used by both Run overloads. With parseOutput set, standard output goes to OutputLog and
 * standard error goes to ErrorLog; error lines are also matched against static regular expressions
 * that copy title, comment, duration, stream, size, bitrate, codec, frame rate and audio details
 * into VideoInfo. A single VideoInfo lasts for the object's lifetime, so values from earlier runs
 * stay until a later line overwrites them.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

using TELTATRO.AdobeAirKit;
using TELTATRO.CoreKit;
using TELTATRO.FlexSdkKit;
using Microsoft.Win32;

namespace TELTATRO.MimicCompilerKit
{
    /// <summary>
    ///   This class provide process support by using FFMPEG lib.
    /// </summary>
    public class FFMPEGProcess
    {
        public FFMPEGProcess()
        {
            VideoInfo = new VideoInfo();
        }

        /// <summary>
        /// Runs and waits: output is neither redirected nor parsed, and the call blocks until
        /// FFmpeg exits.
        /// </summary>
        public static void Run(string arguments, string workingDirectory = null)
        {
            var process = CreateProcess(arguments, workingDirectory);
            process.Start();
            process.WaitForExit();
            process.Close();
        }

        /// <summary>
        /// Returns the Process. When close is false the process is still running, the caller has to
        /// wait on it and close it, and the asynchronous reads keep feeding the logs.
        /// </summary>
        public Process Run(string arguments, bool parseOutput, bool close, string workingDirectory = null)
        {
            var process = CreateProcess(arguments, workingDirectory);

            if (parseOutput)
            {
                // Redirection needs UseShellExecute set to false and has to be configured before
                // Start. FFmpeg writes its stream details and progress to standard error, and the
                // parsing handler is attached to that stream.
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.CreateNoWindow = true;
                process.EnableRaisingEvents = true;

                process.ErrorDataReceived += Process_ErrorDataReceived;
                process.OutputDataReceived += Process_OutputDataReceived;
                process.Exited += Process_Exited;

                // Each parsed run gets fresh logs. Without parseOutput, the logs from the previous
                // parsed run, or null, are left as they are.
                OutputLog = new StringBuilder();
                ErrorLog = new StringBuilder();
            }

            process.Start();

            if (parseOutput)
            {
                // Asynchronous reading can only begin after Start. Both streams are drained so
                // that neither pipe fills up and stalls FFmpeg.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            if (close)
            {
                // The parameterless WaitForExit also waits for the redirected asynchronous reads
                // to finish, so the logs are complete before Close releases the process.
                process.WaitForExit();
                process.Close();
            }

            return process;
        }

        public static String GetFFmpegPath()
        {
            String path = null;
            // Reads a string value from a per-user registry key; a missing key, a missing value or
            // a value that is not a string leaves path null.
            using (RegistryKey subKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\TorbeTra Software\Mimic\UI"))
            {
                if (subKey != null)
                {
                    path = subKey.GetValue("FFmpegEncoder", null) as String;
                }
            }
            // A blank or absent setting falls back to the encoder bundled under the resources
            // folder.
            if (path.IsNullOrWhiteSpace())
            {
                path = new Url("resources:SkinCompiler/ffmpeg_vpx.exe").ToFileSystemPath();
            }
            return path;
        }

        private static Process CreateProcess(string arguments, string workingDirectory)
        {
            // The default is shell execution with a hidden window; the parsing Run overload
            // switches shell execution off so it can redirect streams. The executable path is
            // looked up again for every process.
            var startInfo = new ProcessStartInfo
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = true,
                FileName = GetFFmpegPath(),
                Arguments = arguments
            };

            if (workingDirectory != null)
            {
                startInfo.WorkingDirectory = workingDirectory;
            }

            var process = new Process
            {
                StartInfo = startInfo
            };

            return process;
        }

        private void Process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null line marks the end of the stream and is neither parsed nor logged here.
            if (e.Data == null)
            {
                return;
            }

            // The branches are tested in this order and a line is handled by the first one that
            // matches, so a comment line that also contains "title" is parsed as a title. Every
            // non-null line, the ignored progress prompt included, is appended to ErrorLog at the
            // end.
            if (e.Data.Contains("Press [q] to stop,"))
            {
                // There is no useful data until we quit.
            }
            else if (e.Data.Contains("title"))
            {
                // Example: "title : My Clip" gives the title "My Clip".
                Match titleMatch = _titleRegex.Match(e.Data.Trim());
                if (titleMatch.Success)
                {
                    VideoInfo.Title = titleMatch.Groups["vtitle"].Value;
                }
            }
            else if (e.Data.Contains("comment"))
            {
                // Example: "comment: Footage: A | Producer: B | Music: C" gives footage "A |",
                // producer "B |" and music "C", because each lazy group stops at a pipe and keeps
                // it.
                Match commentMatch = _commentRegex.Match(e.Data.Trim());
                if (commentMatch.Success)
                {
                    VideoInfo.Footage = commentMatch.Groups["comment_footage"].Value;
                    VideoInfo.Producer = commentMatch.Groups["comment_producer"].Value;
                    VideoInfo.Music = commentMatch.Groups["comment_music"].Value;
                }
            }
            else if (e.Data.Contains("Duration"))
            {
                // Example: "Duration: 00:01:23.45, start: 0.000000, bitrate: 1205 kb/s" gives a
                // duration of 1 min 23.45 s, start "0.000000" and bitrate "1205 kb/s". Groups that
                // did not match yield empty strings, which still overwrite Start and VideoBitrate.
                // A duration that TimeSpan cannot parse leaves Duration unchanged.
                Match infoMatch = _infoRegex.Match(e.Data.Trim());
                if (infoMatch.Success)
                {
                    TimeSpan duration;
                    if (TimeSpan.TryParse(infoMatch.Groups["duration"].Value, out duration))
                    {
                        VideoInfo.Duration = duration;
                    }
                    VideoInfo.Start = infoMatch.Groups["start"].Value;
                    VideoInfo.VideoBitrate = infoMatch.Groups["bitrate"].Value;
                }
            }
            else if (e.Data.Contains("frame") && e.Data.Contains("size"))
            {
                Match frameMatch = _frameRegex.Match(e.Data);
                if (frameMatch.Success)
                {
                    Convert.ToInt32(frameMatch.Groups["frame"].Value);
                }
            }
            else if (e.Data.Contains("Stream"))
            {
                string videoQuality = "";
                string audioQuality = "";

                // Two stream-line layouts are tried: first dotted numbering such as "#0.0", then
                // colon numbering such as "#0:0" with an optional bracketed tag. A type of "Video"
                // fills the video details and any other type is handled as audio. InputType ends
                // up holding the type of the last stream line parsed.
                Match matchInfo = _streamRegex.Match(e.Data);
                if (matchInfo.Success)
                {
                    VideoInfo.InputType = matchInfo.Groups["type"].Value;

                    if (VideoInfo.InputType == "Video")
                    {
                        videoQuality = matchInfo.Groups["data"].Value;
                    }
                    else
                    {
                        audioQuality = matchInfo.Groups["data"].Value;
                    }
                }
                else
                {
                    matchInfo = _streamRegex2.Match(e.Data);
                    if (matchInfo.Success)
                    {
                        VideoInfo.InputType = matchInfo.Groups["type"].Value;

                        if (VideoInfo.InputType == "Video")
                        {
                            videoQuality = matchInfo.Groups["data"].Value;
                        }
                        else
                        {
                            audioQuality = matchInfo.Groups["data"].Value;
                        }
                    }
                }

                if (videoQuality != "")
                {
                    // Takes the first WIDTHxHEIGHT pair, so "640x480" gives 640 by 480. A pair
                    // containing a zero or a side above 4000 is dropped and the next pair is
                    // tried: in "h264 (0x12), 640x480" the first match is 0 by 12, so both sizes
                    // are reset and 640 by 480 is used. The second pair is not range-checked, a
                    // missing second pair leaves both sides at zero, and a first match of 0x0
                    // stops without looking further.
                    string patternSize = @"(?<width>\d+)x(?<height>\d+)";
                    matchInfo = Regex.Match(videoQuality, patternSize);
                    if (matchInfo.Success)
                    {
                        VideoInfo.Width = Convert.ToInt32(matchInfo.Groups["width"].Value);
                        VideoInfo.Height = Convert.ToInt32(matchInfo.Groups["height"].Value);

                        if (VideoInfo.Width == 0 || VideoInfo.Width > 4000 ||
                                VideoInfo.Height == 0 || VideoInfo.Height > 4000)
                        {
                            // we did assign values for VideoInfo.Width and VideoInfo.Height, but matchInfo was not updated
                            if (VideoInfo.Width != 0 ||
                                    VideoInfo.Height != 0)
                            {
                                VideoInfo.Width = 0;
                                VideoInfo.Height = 0;
                                // If there is no second match, the size stays zero.
                                matchInfo = matchInfo.NextMatch();
                                if (matchInfo.Success)
                                {
                                    VideoInfo.Width = Convert.ToInt32(matchInfo.Groups["width"].Value);
                                    VideoInfo.Height = Convert.ToInt32(matchInfo.Groups["height"].Value);
                                }
                            }
                        }
                    }

                    // The first "N kb/s" in the stream text becomes the video bitrate, replacing
                    // any value taken from the Duration line.
                    matchInfo = _bitRateRegex.Match(videoQuality);
                    if (matchInfo.Success)
                    {
                        VideoInfo.VideoBitrate = matchInfo.Groups["bitrate"].Value;
                    }

                    // The codec is the first word before the first comma, for example
                    // "h264" in "h264 (High), yuv420p, ...".
                    matchInfo = _codecRegex.Match(videoQuality);
                    if (matchInfo.Success)
                    {
                        VideoInfo.VideoCodec = matchInfo.Groups["codec"].Value;
                    }

                    // Takes the first number followed by "tbr" or "fps", unit included, for
                    // example "25 fps".
                    matchInfo = _frameRateRegex.Match(videoQuality);
                    if (matchInfo.Success)
                    {
                        VideoInfo.FrameRate = matchInfo.Groups["framerate"].Value;
                    }
                }

                if (audioQuality != "")
                {
                    // Example: "aac (LC), 44100 Hz, stereo, fltp, 128 kb/s" gives sampling rate
                    // "44100 Hz", channel "stereo", audio bitrate "128 kb/s" and codec "aac".
                    matchInfo = _samplingRateRegex.Match(audioQuality);
                    if (matchInfo.Success)
                    {
                        VideoInfo.SamplingRate = matchInfo.Groups["samplingrate"].Value;
                        VideoInfo.Channel = matchInfo.Groups["channel"].Value;
                    }

                    matchInfo = _bitRateRegex.Match(audioQuality);
                    if (matchInfo.Success)
                    {
                        VideoInfo.AudioBitrate = matchInfo.Groups["bitrate"].Value;
                    }

                    matchInfo = _codecRegex.Match(audioQuality);
                    if (matchInfo.Success)
                    {
                        VideoInfo.AudioCodec = matchInfo.Groups["codec"].Value;
                    }
                }
            }

            ErrorLog.AppendLine(e.Data);
        }

        private void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null end-of-stream line is appended too, adding an empty line.
            OutputLog.AppendLine(e.Data);
        }

        private void Process_Exited(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Created once in the constructor and updated in place by every parsed run.
        /// </summary>
        public VideoInfo VideoInfo { get; private set; }

        /// <summary>
        /// Null until the first Run with parseOutput set; replaced at the start of each such run.
        /// </summary>
        public StringBuilder OutputLog { get; private set; }

        public StringBuilder ErrorLog { get; private set; }

        /// <summary>
        /// Throughout these patterns, (\s+|) stands for an optional run of whitespace around
        /// keywords and colons.
        /// </summary>
        private static Regex _titleRegex = new Regex(@"(\s+|)title(\s+|):(\s+|)(?<vtitle>.+)");

        private static Regex _commentRegex = new Regex(@"(\s+|)comment(\s+|):(\s+|)Footage(\s+|):(\s+|)(?<comment_footage>.+?\|)(\s+|)Producer(\s+|):(\s+|)(?<comment_producer>.+?\|)(\s+|)Music(\s+|):(\s+|)(?<comment_music>.+)");

        private static Regex _infoRegex = new Regex(@"Duration: (?<duration>\d{1,3}:\d{2}:\d{2}.\d{1,3})?(, start: (?<start>\d+(\.\d+)?))?(, bitrate: (?<bitrate>\d+(\.\d+)?(\s+)kb/s)?)?");

        private static Regex _streamRegex = new Regex(@"Stream(\s|)#(?<number>\d+?\.\d+?)(\((?<language>\w+)\))?(\s|):(\s|)(?<type>\w+)(\s|):(\s|)(?<data>.+)");

        private static Regex _streamRegex2 = new Regex(@"Stream #(?<number>\d+:\d+?)(\((?<language>\w+)\))?(\[(?<abc>\w+)\])?:\s(?<type>\w+):\s(?<data>.+)");

        private static Regex _frameRegex = new Regex(@"frame=(\s+|)(?<frame>\d+)?(\s+|)fps=(\s+|)(?<fps>\d+)?(\s+|)q=(?<q>\d+.\d+)?(\s+|)size=(\s+|)(?<fsize>\d+)?kB(\s+|)time=(?<time_hr>\d+)?:(?<time_min>\d+)?:(?<time_sec>\d+)?.(?<time_frac>\d+)?\sbitrate=(\s+|)(?<bitrate>\d+.\d+)kbits/s");

        private static Regex _bitRateRegex = new Regex(@"(?<bitrate>\d+(\.\d+)?(\s+)kb/s)");

        private static Regex _codecRegex = new Regex(@"(?<codec>\w+)[^,]*,");

        private static Regex _frameRateRegex = new Regex(@"(?<framerate>\d+(\.\d+)?(\s|)(tbr|fps))");

        private static Regex _samplingRateRegex = new Regex(@"(?<samplingrate>\d+(\.\d+)?(\s+)Hz),(\s|)(?<channel>\w+)");
    }
}

/*
 * Extends the screen region context with an audio on/off switch. The switch is stored in the
 * shared "Capture" registry section under the value "AudioInput", where the string "(No Audio)"
 * means no audio. Turning audio off remembers the selected device in mAudioDeviceName so that
 * turning it on again can restore it. InvokeOptions refreshes that stored name from the registry
 * and raises a change notification for EnableAudio.
 */
using System.Drawing;
using System.Text;

using System.Windows.Forms;
using System.Windows.Threading;
using System.Windows;
using System.Drawing.Imaging;

using Dalretro.Audio;

using TELTATRO.CoreKit;
using TELTATRO.CaptureControllerKit;

namespace TELTATRO.MimicRecorderKit {
    public class RecordingScreenRegionControlContext : ScreenRegionControlContext {

        private static readonly string smRegistryPath = "AudioInput";

        private string AudioDeviceName { get { return mAudioDeviceName; } set { mAudioDeviceName = value; } }
        private static string RegistryPath { get { return smRegistryPath; } }

        /// <summary>
        /// Device to restore when audio is turned back on; when it is null, the setter falls back
        /// to recorder -1.
        /// </summary>
        private string mAudioDeviceName;

        public RecordingScreenRegionControlContext(Dispatcher dispatcher, Rectangle rectangle)
            : base(dispatcher, rectangle) {
        }

        public bool EnableAudio {

            get {
                using (Registry registry = new Registry(Registry.Shared, "Capture")) {
                    string name = registry.GetString(RegistryPath, null);
                    // A missing or empty value counts as off, just like "(No Audio)".
                    if (!string.IsNullOrEmpty(name) && name != "(No Audio)") {
                        return true;
                    } else {
                        return false;
                    }
                }
            }

            set {
                using (Registry registry = new Registry(Registry.Shared, "Capture")) {
                    if (value) {
                        string name = registry.GetString(RegistryPath, null);
                        if (!string.IsNullOrEmpty(name) && name != "(No Audio)") {
                            // No need to change: audio device is already selected
                        } else {
                            // Select a device
                            try {
                                name = AudioDeviceName ?? Dalretro.Audio.RecorderEx.GetRecorderName(-1);
                            } catch {
                                name = "(No Audio)";
                            }
                            registry.Set(RegistryPath, name);
                        }
                    } else {
                        AudioDeviceName = registry.GetString(RegistryPath, null);
                        registry.Set(RegistryPath, "(No Audio)");
                    }
                }
            }
        }

        protected override void InvokeOptions() {
            base.InvokeOptions();

            using (Registry registry = new Registry(Registry.Shared, "Capture")) {
                string name = registry.GetString(RegistryPath, null);
                // Only a device name is kept for the next enable; both the "(No Audio)" value and
                // a missing value leave null.
                if (name == "(No Audio)") {
                    AudioDeviceName = null;
                } else {
                    AudioDeviceName = name;
                }
            }

            // Raised whether or not the stored value changed.
            InvokePropertyChanged("EnableAudio");
        }
    }
}

/*
 * Holds a target package path and two private helpers that copy a file into a caller's stream in
 * 4096-byte chunks. One copies the file unchanged; the other first XOR-masks its leading 32 bytes
 * with a key taken from a GUID in the resource name.
 */
using System;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using System.IO;
using dbAutoTrack.PDFWriter;

namespace TELTATRO.PdfKit
{
    public class PdfPackageWriter : Controller
    {
        private IUrl mPackageName;
        private void WriteObfuscatedStream(string resourceName, Stream stream, string resource)
        {
            const int buffSize = 4096;
            const int keySize = 16;
            const int skipBytes = 32;

            // Takes the text between the last '/' and the last '.', so "fonts/X.dat" yields "X".
            // That text must parse as a GUID, or the Guid constructor throws FormatException. If
            // there is no '.', len is negative and Substring throws.
            int x = resourceName.LastIndexOf('/') + 1;
            int len = resourceName.LastIndexOf('.') - x;

            resourceName = resourceName.Substring(x, len);

            Guid guid = new Guid(resourceName);
            // Format "N" yields 32 hex digits without dashes, so key byte i is parsed from digits
            // 2i and 2i+1.
            string guidString = guid.ToString("N");

            byte[] key = new byte[keySize];
            for (int i = 0; i < key.Length; i++)
            {
                key[i] = Convert.ToByte(guidString.Substring(i * 2, 2), 16);
            }

            // Write the obfuscated content into the stream
            using (FileStream fs = new FileStream(resource, FileMode.Open))
            {
                byte[] buffer = new byte[skipBytes];
                fs.Read(buffer, 0, skipBytes);

                int j;
                int k;
                for (j = 0; j < skipBytes; j++)
                {
                    // The key is applied reversed and then repeated: byte 0 uses key[15], byte 15
                    // uses key[0], and byte 16 uses key[15] again.
                    k = key.Length - (j % key.Length) - 1;
                    buffer[j] ^= key[k];
                }

                stream.Write(buffer, 0, skipBytes);

                // Everything after the first 32 bytes is copied unchanged.
                buffer = new byte[buffSize];
                int read = 0;
                while ((read = fs.Read(buffer, 0, buffSize)) > 0)
                {
                    stream.Write(buffer, 0, read);
                }
            }
        }

        private void WriteToStream(Stream stream, string resource)
        {
            byte[] buffer = new byte[4096];
            int read = 0;

            // Opened read-only, and the file is closed by the using block even if a write to the
            // caller's stream throws.
            using (FileStream fs = new FileStream(resource, FileMode.Open, FileAccess.Read))
            {
                while ((read = fs.Read(buffer, 0, 4096)) > 0)
                {
                    stream.Write(buffer, 0, read);
                }
            }
        }

        public IUrl PackageName { get { return this.mPackageName; } set { this.mPackageName = value; } }

        public PdfPackageWriter(IUrl package)
        {
            this.mPackageName = package;
        }

        public void Run()
        {
        }

        private void AddPackageContent()
        {
        }
    }
}

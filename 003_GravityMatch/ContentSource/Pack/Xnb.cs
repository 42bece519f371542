using System;
using System.IO;

namespace GravityMatch.ContentPack
{
    /// <summary>
    /// Writes uncompressed XNB files for MonoGame's DesktopGL ContentManager.
    /// </summary>
    static class Xnb
    {
        /// <summary>
        /// Writes an XNB file: the header, the type readers, then the body (the primary object and any
        /// shared resources, which the body writes itself, each starting with its 7-bit reader index + 1).
        /// </summary>
        public static void Write(string path, string[] readers, int sharedResources, Action<BinaryWriter> body)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            MemoryStream content = new MemoryStream();
            BinaryWriter w = new BinaryWriter(content);
            w.Write7BitEncodedInt(readers.Length);
            foreach (string reader in readers)
            {
                w.Write(reader);
                w.Write(0);
            }
            w.Write7BitEncodedInt(sharedResources);
            body(w);
            w.Flush();

            using (BinaryWriter file = new BinaryWriter(File.Create(path)))
            {
                file.Write(new byte[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', 5, 0 });
                file.Write((int)(content.Length + 10));
                file.Write(content.ToArray());
            }
        }
    }
}

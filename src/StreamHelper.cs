using System.IO;

namespace InstalledPrograms
{
    /// <summary>
    /// Stream utilities.
    /// </summary>
    internal static class StreamHelper
    {
        /// <summary>
        /// Reads the whole stream, chunkSize bytes at a time, into one byte array.
        /// </summary>
        internal static byte[] CopyStream(int chunkSize, Stream input)
        {
            byte[] chunk = new byte[chunkSize];
            using (MemoryStream output = new MemoryStream())
            {
                int read;
                while ((read = input.Read(chunk, 0, chunk.Length)) > 0)
                {
                    output.Write(chunk, 0, read);
                }

                return output.ToArray();
            }
        }
    }
}

// Replacement for Atozed.Core's stream helpers, which are not served: only what src calls.
using System.IO;
using System.Text;

namespace Atozed.Core
{
    /// <summary>
    /// A readable, writable, seekable stream in memory.
    /// </summary>
    public class HsmStream : MemoryStream
    {
    }

    /// <summary>
    /// A UTF-8 writer that leaves its stream open when disposed.
    /// </summary>
    public class StreamWriter2 : StreamWriter
    {
        public StreamWriter2(Stream aStream) : base(aStream, new UTF8Encoding(false), 1024, true)
        {
        }
    }

    public static class TextReaderExtensions
    {
        /// <summary>
        /// Copies the rest of the reader to the writer.
        /// </summary>
        public static void CopyTo(this TextReader aReader, TextWriter aWriter)
        {
            aWriter.Write(aReader.ReadToEnd());
        }
    }
}

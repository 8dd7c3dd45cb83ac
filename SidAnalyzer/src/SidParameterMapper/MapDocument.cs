using System.IO;
using System.IO.Compression;
using System.Xml;

namespace Obtanix.SidParameterMapper
{
    /// <summary>
    /// Reads a map file, plain XML or gzip-compressed XML, told apart by the gzip header.
    /// </summary>
    public class MapDocumentReader
    {
        public XmlReader XmlRead { get; private set; }

        public MapDocumentReader(string file) : this(File.OpenRead(file)) { }

        public MapDocumentReader(Stream str)
        {
            long start = str.Position;
            bool isGZip = str.ReadByte() == 0x1f && str.ReadByte() == 0x8b;
            str.Position = start;

            Stream input = isGZip ? new GZipStream(str, CompressionMode.Decompress) : str;
            XmlRead = XmlReader.Create(input, new XmlReaderSettings { CloseInput = true });
        }
    }

    /// <summary>
    /// Writes a map file as gzip-compressed XML; closing XmlWrite closes the file.
    /// </summary>
    public class MapDocumentWriter
    {
        public XmlWriter XmlWrite { get; private set; }

        public MapDocumentWriter(string file)
        {
            Stream output = new GZipStream(File.Create(file), CompressionLevel.Optimal);
            XmlWrite = XmlWriter.Create(output, new XmlWriterSettings { CloseOutput = true });
        }
    }
}

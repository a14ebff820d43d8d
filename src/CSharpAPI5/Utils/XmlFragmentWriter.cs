using System.IO;
using System.Xml;

namespace CSharpAPI5.Utils
{
    /// <summary>
    /// An XmlTextWriter that writes no XML declaration, so that serialized objects can be sent
    /// one after another inside a single message and wrapped in one root element by the reader.
    /// </summary>
    public class XmlFragmentWriter : XmlTextWriter
    {
        public XmlFragmentWriter(TextWriter w) : base(w)
        {
        }

        public override void WriteStartDocument()
        {
        }

        public override void WriteStartDocument(bool standalone)
        {
        }
    }
}

/*
 * A StringWriter that reports UTF-8 as its Encoding, which XML writers use for the declaration
 * they emit.
 */
using System.IO;
using System.Text;

namespace FenbeRio.EPiServer75.Workspace.Helpers
{
    public class Utf8StringWriter : StringWriter
    {
        public override Encoding Encoding
        {
            get { return Encoding.UTF8; }
        }
    }
}

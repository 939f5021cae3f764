/*
 * XML shape for one block: its content ID, name and nested properties.
 */
using System.Xml.Serialization;

namespace Garveno.Translate.Xml
{
    
    public class Block
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public PageProperties Properties { get; set; }
    }
}

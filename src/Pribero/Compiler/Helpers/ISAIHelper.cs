/*
 * Reads an isai XML document into an ISAI_section_list object tree, from a file path or a byte
 * buffer, by passing it to XmlUtils.FromXml.
 */
using ObvaVex.Utils;

namespace Pribero.Compiler.Helpers
{
    public class ISAIHelper
    {
        public static Pribero.Compiler.DataModel.ISAI_section_list Load(string filePath)
        {
            return XmlUtils.FromXml<Pribero.Compiler.DataModel.ISAI_section_list>(filePath);
        }

        /// <summary>
        /// Same result as the path overload, for XML content already held in memory.
        /// </summary>
        public static Pribero.Compiler.DataModel.ISAI_section_list Load(byte[] buffer)
        {
            return XmlUtils.FromXml<Pribero.Compiler.DataModel.ISAI_section_list>(buffer);
        }
    }
}

/*
 * Turns a BaseData tree into an XML document of nested Data elements, encodes the UTF-8 bytes and
 * writes them to a file, creating its folder if needed. Loading reverses this into a new tree.
 * WriteNode and ReadNode walk the tree recursively, and ReadValue rebuilds each value from the
 * Type and Value attributes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Base.TOOL
{
    /// <summary>
    /// Saves a BaseData tree as XML, encoded with BRIRERELCommonAlgorithm.SimpleEncrypt, and loads it
    /// back. Each node is an element with its key, its value's type and its value as text, so values
    /// come back with the type they were saved with. A file that cannot be decoded or parsed throws;
    /// the callers then delete it.
    /// </summary>
    public static class XmlTool
    {
        private const string NodeName = "Data";

        public static void EncryptSaveData<T>(T data, string path) where T : BaseData<T>, new()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            doc.AppendChild(WriteNode(doc, data));
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
                {
                    // The writer is closed before stream.ToArray, so the whole document has been
                    // flushed into the stream.
                    doc.Save(writer);
                }
                string folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                File.WriteAllBytes(path, BRIRERELCommonAlgorithm.SimpleEncrypt(stream.ToArray()));
            }
        }

        /// <summary>
        /// Replaces data with the tree read from the file.
        /// </summary>
        public static void DecryptLoadData<T>(ref T data, string path) where T : BaseData<T>, new()
        {
            byte[] bytes = BRIRERELCommonAlgorithm.SimpleDecrypt(File.ReadAllBytes(path));
            XmlDocument doc = new XmlDocument();
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                doc.Load(stream);
            }
            XmlElement root = doc.DocumentElement;
            if (root == null || root.Name != NodeName)
            {
                throw new XmlException("Not a data file: " + path);
            }
            // The tree is built fresh and handed back only at the end, so on any exception the
            // caller's data is left as it was.
            T result = new T();
            ReadNode(root, result);
            data = result;
        }

        private static XmlElement WriteNode<T>(XmlDocument doc, BaseData<T> node) where T : BaseData<T>, new()
        {
            XmlElement element = doc.CreateElement(NodeName);
            element.SetAttribute("Key", node.Key ?? "");
            // A null value writes neither attribute, and ReadValue gives null back.
            if (node.Value != null)
            {
                Type type = node.Value.GetType();
                // Enums and core types keep their type name; any other value is saved as its
                // ToString text and comes back as a string. For example, int 5 gives Type
                // "System.Int32" and Value "5".
                element.SetAttribute("Type", type.IsEnum || type.Assembly == typeof(int).Assembly ? type.FullName : typeof(string).FullName);
                element.SetAttribute("Value", Convert.ToString(node.Value, CultureInfo.InvariantCulture));
            }
            foreach (T child in node.Children)
            {
                element.AppendChild(WriteNode(doc, child));
            }
            return element;
        }

        private static void ReadNode<T>(XmlElement element, T node) where T : BaseData<T>, new()
        {
            node.Key = element.GetAttribute("Key");
            node.Value = ReadValue(element);
            foreach (XmlNode child in element.ChildNodes)
            {
                XmlElement childElement = child as XmlElement;
                if (childElement != null && childElement.Name == NodeName)
                {
                    // CreatChildData replaces a sibling with the same key, so of two such elements
                    // only the later one survives; elements not named Data are skipped.
                    ReadNode(childElement, node.CreatChildData(childElement.GetAttribute("Key"), null));
                }
            }
        }

        private static object ReadValue(XmlElement element)
        {
            if (!element.HasAttribute("Value"))
            {
                return null;
            }
            string text = element.GetAttribute("Value");
            // Type.GetType with a name that has no assembly searches only the calling assembly and
            // the core library. A type it cannot find leaves the text as a string, which
            // BaseData.GetValue can still parse into an enum or a number.
            Type type = Type.GetType(element.GetAttribute("Type"));
            if (type == null || type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}

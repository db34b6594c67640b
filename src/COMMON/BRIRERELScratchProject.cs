/*
 * Keeps a project as an XML document whose brirerel root holds an attribute section of plain-text
 * fields and a code section whose fields are stored as CDATA. Every property reads and writes
 * through GetNodeValue and SetNodeValue, which create the root, the section and the field element
 * when they are missing. Each write to a field other than sign or modify_time recomputes an
 * MD5-based sign and refreshes the modify time. A write to python_code also rebuilds the variable
 * and list names parsed from the code. Projects are loaded from AES-encrypted text and saved
 * either encrypted or as plain XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Base.AppService;
using COMMON;
using UnityEngine;


namespace COMMON
{
    /// <summary>
    /// Project file as XML under a root named brirerel, with an attribute section and a code
    /// section. Every setter except sign and modify_time updates the signature and modify time.
    /// </summary>
    public class BRIRERELScratchProject
    {
        /// <summary>
        /// Placed in front of the concatenated fields in RegenerateSign, so the sign depends on
        /// this value as well as on the project fields.
        /// </summary>
        private string mKey = "SIGN_KEY_PLACEHOLDER";
        /// <summary>
        /// Root brirerel element. It stays null until a load succeeds or the first setter builds a
        /// new document, and IsValid reports exactly that.
        /// </summary>
        private XmlNode mRoot;
        private XmlDocument mDoc;

        public string Creeator
        {
            get { return GetAttributeNodeValue("creator"); }
            set { SetAttributeNodeValue("creator", value); }
        }

        public string CreatDate
        {
            get { return GetAttributeNodeValue("creation_date"); }
            set { SetAttributeNodeValue("creation_date", value); }
        }

        public string ModifyTime
        {
            get { return GetAttributeNodeValue("modify_time"); }
            set { SetAttributeNodeValue("modify_time", value); }
        }

        public string FirmwareDependencyVersion
        {
            get { return GetAttributeNodeValue("firmware_version_dependency"); }
            set { SetAttributeNodeValue("firmware_version_dependency", value); }
        }

        public string Title
        {
            get { return GetAttributeNodeValue("title"); }
            set { SetAttributeNodeValue("title", value); }
        }

        public string GuidNum
        {
            get { return GetAttributeNodeValue("guid"); }
            set { SetAttributeNodeValue("guid", value); }
        }

        public DspCodeType CodeType
        {
            get
            {
                // Only the exact stored text "python" reads as Python; a missing field (read as
                // "") or any other text reads as Scratch.
                if (GetAttributeNodeValue("code_type") == "python") return DspCodeType.Python;
                return DspCodeType.Scratch;
            }

            set
            {
                if (value == DspCodeType.Python)
                    SetAttributeNodeValue("code_type", "python");
                else
                    SetAttributeNodeValue("code_type", "scratch");
            }
        }

        public string AppMinVersion
        {
            get { return GetAttributeNodeValue("app_min_version"); }
            set { SetAttributeNodeValue("app_min_version", value); }
        }

        public string AppMaxVersion
        {
            get { return GetAttributeNodeValue("app_max_version"); }
            set { SetAttributeNodeValue("app_max_version", value); }
        }

        /// <summary>
        /// Written only by RegenerateSign. SetNodeValue skips re-signing for this field, so writing
        /// the sign does not start another sign.
        /// </summary>
        public string Sign
        {
            get { return GetAttributeNodeValue("sign"); }
            private set { SetAttributeNodeValue("sign", value); }
        }

        public string PythonCode
        {
            get { return GetCodeNodeValue("python_code"); }
            set
            {
                SetCodeNodeValue("python_code", value);
                // SetNodeValue has just rebuilt the list from the new code; clearing it here makes
                // VariableList rebuild it again on its next read.
                m_VariableList = null;
            }
        }

        public string ScratchDescription
        {
            get { return GetCodeNodeValue("scratch_description"); }
            set { SetCodeNodeValue("scratch_description", value); }
        }

        public string RawContent
        {
            get { return mRoot.OwnerDocument.InnerXml; }
        }

        public List<string> VariableList
        {
            get
            {
                // When PythonCode is empty, RegenerateVariableList leaves the field null, so this
                // getter can return null instead of an empty list.
                if (m_VariableList == null)
                    RegenerateVariableList();
                return m_VariableList;
            }
        }

        public List<string> ArrayList
        {
            get
            {
                // RegenerateArrayList sets the field to null for empty code, so this can also
                // return null.
                if (m_ArrayList == null)
                    RegenerateArrayList();
                return m_ArrayList;
            }
        }

        /// <summary>
        /// The first setter creates the document and root. Each later setter re-signs, so the final
        /// sign covers all the defaults, CodeType included.
        /// </summary>
        public BRIRERELScratchProject()
        {
            CreatDate = DateTime.Now.ToString("yyyy/MM/dd");
            // The "N" format gives 32 hex digits with no hyphens.
            GuidNum = Guid.NewGuid().ToString("N");
            Creeator = "Anonymous";
            FirmwareDependencyVersion = "00.00.0000";
            PythonCode = "";
            ScratchDescription = "";
            Title = "untitled";
            CodeType = DspCodeType.Scratch;
        }

        /// <summary>
        /// Decrypts with the given key and vector, then parses the result. Empty input, malformed
        /// XML or a root not named brirerel all leave mRoot null, and IsValid then returns false. A
        /// later setter on such an object starts a fresh document.
        /// </summary>
        public BRIRERELScratchProject(string encryptedContent, string encryptKey, string encryptVector)
        {
            if (!String.IsNullOrEmpty(encryptedContent))
            {
                string content = AESCrypt.decryptAES(encryptedContent, encryptKey, encryptVector, false);
                mDoc = new XmlDocument();
                // With no resolver, external resources referenced by the decrypted text are not
                // fetched while loading.
                mDoc.XmlResolver = null;
                try
                {
                    mDoc.LoadXml(content);
                }
                catch (XmlException)
                {
                    return;
                }

                // Null if the document root is not brirerel, so IsValid is false there too.
                mRoot = mDoc.SelectSingleNode("/brirerel");
            }
        }

        public bool IsValid()
        {
            if (mRoot == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the document as plain XML; returns true whenever Save completes without throwing.
        /// </summary>
        public bool safeToXML(String path)
        {
            mDoc.Save(path);
            return true;
        }

        /// <summary>
        /// Encrypts the document's outer XML with the given key and vector and overwrites the file
        /// at path.
        /// </summary>
        public bool SaveWithAesEncrypt(string path, string encryptKey, string encryptVector)
        {
            string content = AESCrypt.encryptAES(mDoc.OuterXml, encryptKey, encryptVector, false);
            System.IO.File.WriteAllText(path, content);
            return true;
        }

        private void SetAttributeNodeValue(String subNodeName, String value)
        {
            SetNodeValue("attribute", subNodeName, value, false);
        }

        private void SetCodeNodeValue(String subNodeName, String value)
        {
            // Code fields are wrapped in CDATA, so characters such as < and & in code need no
            // escaping.
            SetNodeValue("code", subNodeName, value, true);
        }

        private String GetAttributeNodeValue(String subNodeName)
        {
            return GetNodeValue("attribute", subNodeName);
        }

        private String GetCodeNodeValue(String subNodeName)
        {
            return GetNodeValue("code", subNodeName);
        }

        /// <summary>
        /// Finds or creates the section and field, writes the value, then regenerates the derived
        /// values. This order matters because RegenerateSign reads the fields back, including the
        /// one just written.
        /// </summary>
        private void SetNodeValue(String primeNodeName, String subNodeName, String value, bool isCData)
        {
            //如果是默认的空值文件,需要执行一些初始化
            if (this.mRoot == null)
            {
                this.mDoc = new XmlDocument();
                this.mDoc.CreateXmlDeclaration("1.0", "utf-8", "yes");
                XmlNode root = mDoc.CreateElement("brirerel");
                this.mDoc.AppendChild(root);
                this.mRoot = root;
            }

            XmlNode primeNode = mRoot.SelectSingleNode("//" + primeNodeName);
            if (primeNode == null)
            {
                primeNode = mDoc.CreateElement(primeNodeName);
                mRoot.AppendChild(primeNode);
            }

            // A path starting with // searches the whole document, not only this section, so a
            // field name must not appear anywhere else in the document or the wrong node is
            // written.
            XmlNode subNode = primeNode.SelectSingleNode("//" + subNodeName);
            if (subNode != null)
            {
                writeNodeValue(mDoc, subNode, value, isCData);
            }
            else
            {
                subNode = mDoc.CreateElement(subNodeName);
                writeNodeValue(mDoc, subNode, value, isCData);
                primeNode.AppendChild(subNode);
            }

            // RegenerateSign and RegenerateModityTime write sign and modify_time through this same
            // method. Without this check, each of those writes would trigger itself again without
            // end.
            if (subNodeName != "sign" && subNodeName != "modify_time")
            {
                RegenerateSign();
                RegenerateModityTime();
            }

            if (subNodeName == "python_code")
            {
                RegenerateVariableList();
                RegenerateArrayList();
            }
        }

        private String GetNodeValue(String primeNodeName, String subNodeName)
        {
            // A missing document, section or field all read as an empty string; only a missing
            // document is logged.
            if (mRoot == null)
            {
                Debug.LogError("BRIRERELScratchProject:GetNodeValue:mRoot is null");
                return "";
            }
            XmlNode primeNode = mRoot.SelectSingleNode("//" + primeNodeName);
            if (primeNode == null)
            {
                return "";
            }

            XmlNode subNode = primeNode.SelectSingleNode("//" + subNodeName);
            if (subNode != null)
            {
                // InnerText returns CDATA content as plain text, so code fields read back without
                // the CDATA wrapper.
                return subNode.InnerText;
            }

            return "";
        }

        private List<string> m_VariableList;
        private List<string> m_ArrayList;

        private void writeNodeValue(XmlDocument doc, XmlNode node, String value, bool isCData)
        {
            if (node == null)
            {
                return;
            }

            if (!isCData)
            {
                node.InnerText = value;
                return;
            }

            XmlCDataSection xmlSec = doc.CreateCDataSection(value);
            // Clearing InnerText first removes the old text or CDATA child, so repeated writes
            // leave a single CDATA section.
            node.InnerText = "";
            node.AppendChild(xmlSec);
        }

        private void RegenerateSign()
        {
            // CodeType adds its enum name, Python or Scratch. Fields not yet written read as "",
            // which happens while the constructor is still filling them in.
            string beforeSingString = mKey + CreatDate + Title + Creeator + FirmwareDependencyVersion + GuidNum + PythonCode + ScratchDescription + CodeType;
            string md5 = FilesHelper.md5(beforeSingString);
            // Takes 16 of the 32 hex characters, starting at index 7 (indices 7 to 22). If the
            // hash is not 32 characters long, the previous sign is kept.
            if (md5.Length == 32)
            {
                Sign = md5.Substring(7, 16);
            }
        }

        private void RegenerateModityTime()
        {
            ModifyTime = BRIRERELHelper.GetDateTimeString();
        }

        private void RegenerateVariableList()
        {

            if (PythonCode == null || PythonCode == "")
            {
                return;
            }
            // Captures text that follows "global ", starts with variable and runs up to the next
            // newline. For example, "global variable_a\n" yields variable_a, but a declaration on
            // the last line with no trailing newline is not matched.
            Regex findVariablesRegex = new Regex("(?<=global )(variable.*?)(?=\n)");

            MatchCollection variables = findVariablesRegex.Matches(PythonCode);
            m_VariableList = variables.Cast<Match>().Select(match => (match.Value)).ToList();
            // Duplicates are removed and names are sorted ordinally, so the order does not depend
            // on where the declarations appear in the code.
            m_VariableList = m_VariableList.Distinct().ToList();
            m_VariableList.Sort(string.CompareOrdinal);
        }
        private void RegenerateArrayList()
        {

            if (PythonCode == null || PythonCode == "")
            {
                // Unlike RegenerateVariableList, this clears the cached list when the code is
                // empty.
                m_ArrayList = null;
                return;
            }
            // Same capture as for variables, but for names starting with list.
            Regex findVariablesRegex = new Regex("(?<=global )(list.*?)(?=\n)");

            MatchCollection variables = findVariablesRegex.Matches(PythonCode);
            m_ArrayList = variables.Cast<Match>().Select(match => (match.Value)).ToList();
            m_ArrayList = m_ArrayList.Distinct().ToList();
            m_ArrayList.Sort(string.CompareOrdinal);
        }
    }
}

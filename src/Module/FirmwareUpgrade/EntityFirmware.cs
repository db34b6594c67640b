/*
 * Holds firmware-upgrade data and the helpers that fill it. FirmwareUtils reads a CFG file as
 * UTF-8 text and parses its XML from the "<brirerel>" tag into a FirmwareRelease, with one
 * FirmwareModule per module node. Each module path is built from the given directory, the release
 * version and the node text. CompareVersion orders dotted version strings numerically,
 * UnpackTarFiles extracts a tar archive into a directory, and CanCopy filters file names by
 * suffix. FirmwareRelease also carries isValid and isReceiveCfg, which the parser leaves unchanged
 * and Reset clears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text;
using System.Xml;
using ICSharpCode.SharpZipLib.Tar;

namespace Module.FirmwareUpgrade
{
    public class VersionFile
    {
        public string product_version { get; set; }
        public string flow { get; set; }
        public string released_time { get; set; }
        public Dictionary<string, object> release_note { get; set; }
    }
    /// <summary>
    /// 固件模块
    /// </summary>
    public class FirmwareModule
    {
        /// <summary>
        /// 序列id
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string version { get; set; }
        /// <summary>
        /// 升级类型: app/boot/vendor package
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 目标升级组: main/camera/gimbal/ESC/RM
        /// </summary>
        public string group { get; set; }
        /// <summary>
        /// 固件大小: 设备上传进度计算
        /// </summary>
        public int size { get; set; }
        /// <summary>
        /// 固件md5值
        /// </summary>
        public string md5 { get; set; }
        /// <summary>
        /// 固件文件名
        /// </summary>
        public string filename { get; set; }
    }
    /// <summary>
    /// 固件升级需要的配置信息
    /// </summary>
    public class FirmwareRelease
    {
        /// <summary>
        /// 序列Id 机器人类型+区域（smsdk,firwarePath）
        /// </summary>
        public string deviceid { set; get; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string version { set; get; }
        /// <summary>
        /// 反滚码-软件抗降级
        /// </summary>
        public string antirollback { set; get; }
        /// <summary>
        /// 反降级扩展码
        /// </summary>
        public string antirollback_ext { set; get; }
        /// <summary>
        /// 强制升级标志码-类似于一些安全的补丁
        /// </summary>
        public string enforce { set; get; }
        /// <summary>
        /// 强制升级扩展码
        /// </summary>
        public string enforce_ext { set; get; }
        /// <summary>
        /// 强制升级时间
        /// </summary>
        public string enforce_time { set; get; }
        /// <summary>
        /// 固件来源： server/local
        /// </summary>
        public string from { set; get; }
        /// <summary>
        /// 固件文件升级过期时间
        /// </summary>
        public string expire { set; get; }
        public bool isValid;
        public bool isReceiveCfg;
        /// <summary>
        /// 升级模块信息
        /// </summary>
        public List<FirmwareModule> mModuleList;
        /// <summary>
        /// The default "00.00.00" compares below any version with a positive part under
        /// CompareVersion; against "00.00.01" the third parts give 0 &lt; 1, so the result is -1.
        /// </summary>
        public FirmwareRelease()
        {
            version = "00.00.00";
        }

        /// <summary>
        /// Only the two flags and the version are reset; deviceid, the antirollback and enforce
        /// fields and mModuleList keep their last parsed values.
        /// </summary>
        public void Reset()
        {
            isReceiveCfg = false;
            isValid = false;
            version = "00.00.00";
        }
    }

    public class FirmwareUtils
    {
        /// <summary>
        /// These are the suffixes that CanCopy rejects; EndsWith compares them case-sensitively, so
        /// ".META" still passes.
        /// </summary>
        static string[] exts = new string[] { ".DS_Store", ".meta" };
        /// <summary>
        /// A missing file gives an empty string rather than an error; that empty string then fails
        /// the "&lt;brirerel&gt;" check in the CFG parser.
        /// </summary>
        public static string LoadFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                // FileShare.Read lets other readers keep the file open while its whole content is
                // read as UTF-8.
                Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                StreamReader reader = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
                string result = reader.ReadToEnd();
                reader.Close();
                stream.Close();
                return result;
            }
            return string.Empty;
        }

        /// <summary>
        /// 解析CFG 文件
        /// </summary>
        public static bool ParserCFGByFileNmae(string path, string dir, ref FirmwareRelease pCfgRelease)
        {
            // The CFG path and dir are independent: dir is used only as the prefix of each module
            // filename.
            return ParserCFGByContent(LoadFile(path), dir, ref pCfgRelease);
        }
        /// <summary>
        /// Parses CFG text into pCfgRelease, creating it when null so the caller receives the new
        /// instance through ref. Returns false when the tag is missing, when the XML fails to load
        /// or when either expected child level is absent. Fields assigned before such a failure
        /// stay assigned; for example, deviceid is set before the device node is checked.
        /// </summary>
        public static bool ParserCFGByContent(string content, string dir, ref FirmwareRelease pCfgRelease)
        {
            if (pCfgRelease == null)
            {
                pCfgRelease = new FirmwareRelease();
            }
            int start = content.IndexOf("<brirerel>");
            // Anything before the tag is dropped.
            if (start < 0)
            {
                Debug.Log("CFG 文件错误");
                return false;
            }
            // Trim('\0') strips NUL characters at both ends, since NUL is not a legal XML
            // character and LoadXml would reject it.
            content = content.Substring(start).Trim('\0');
            XmlDocument document = new XmlDocument();
            // With XmlResolver set to null, LoadXml resolves no external DTD or entity references.
            document.XmlResolver = null;
            try
            {
                document.LoadXml(content);
            }
            catch (Exception exception)
            {
                Debug.Log("CFG 文件错误：" + exception.Message);
                return false;
            }

            // Because the text now begins with the tag, document.FirstChild is the <brirerel>
            // element itself, and its first child is the node that carries the id attribute.
            XmlNode node = document.FirstChild.FirstChild;
            if (node != null)
            {
                pCfgRelease.deviceid = node.Attributes["id"].Value;
                // The device node is the first grandchild of that node. Only the first child at
                // each of these levels is read, so any sibling entries are ignored.
                XmlNode deviceNode = node.FirstChild.FirstChild;
                if (deviceNode != null)
                {
                    // The device node must carry all eight attributes, since each one is read
                    // through the attribute indexer without a check.
                    pCfgRelease.version = deviceNode.Attributes["version"].Value;
                    pCfgRelease.antirollback = deviceNode.Attributes["antirollback"].Value;
                    pCfgRelease.antirollback_ext = deviceNode.Attributes["antirollback_ext"].Value;
                    pCfgRelease.enforce = deviceNode.Attributes["enforce"].Value;
                    pCfgRelease.enforce_ext = deviceNode.Attributes["enforce_ext"].Value;
                    pCfgRelease.enforce_time = deviceNode.Attributes["enforce_time"].Value;
                    pCfgRelease.from = deviceNode.Attributes["from"].Value;
                    pCfgRelease.expire = deviceNode.Attributes["expire"].Value;
                    pCfgRelease.mModuleList = new List<FirmwareModule>();
                    //解析升级模块文件信息
                    foreach (XmlNode child in deviceNode.ChildNodes)
                    {
                        // Each child of the device node becomes one module and must carry the id,
                        // version, type, group, size and md5 attributes.
                        FirmwareModule module = new FirmwareModule();
                        module.id = child.Attributes["id"].Value;
                        module.version = child.Attributes["version"].Value;
                        module.type = child.Attributes["type"].Value;
                        module.group = child.Attributes["group"].Value;
                        int size = 0;
                        // A size that does not parse as an int leaves the size at 0 rather than
                        // failing the parse.
                        int.TryParse(child.Attributes["size"].Value, out size);
                        module.size = size;
                        module.md5 = child.Attributes["md5"].Value;
                        // The path is a plain concatenation, so dir needs its own trailing
                        // separator: dir "fw/", version "01.02.03" and text "a.bin" give
                        // "fw/01.02.03/a.bin".
                        var filename = new StringBuilder();
                        filename.Append(dir);
                        filename.Append(pCfgRelease.version);
                        filename.Append("/");
                        filename.Append(child.InnerText);
                        module.filename = filename.ToString();
                        pCfgRelease.mModuleList.Add(module);
                    }
                }
                else
                {
                    Debug.Log("解析CFG文件错误");
                    return false;
                }
            }
            else
            {
                Debug.Log("解析CFG文件错误");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares dotted versions part by part as integers and returns 1, -1 or 0. Null or empty
        /// input counts as equal, and a part that is not a number counts as 0. Only the common
        /// number of parts is compared: "01.02.10" vs "01.02.9" gives 1 at the third part, while
        /// "1.2" vs "1.2.3" gives 0.
        /// </summary>
        public static int CompareVersion(string ver1, string ver2)
        {
            if (String.IsNullOrEmpty(ver1) || String.IsNullOrEmpty(ver2))
                return 0;

            var arrVer1 = ver1.Split('.');
            var arrVer2 = ver2.Split('.');

            for (int i = 0; i < arrVer1.Length && i < arrVer2.Length; i++)
            {
                int start = 0, end = 0;
                int.TryParse(arrVer1[i], out start);
                int.TryParse(arrVer2[i], out end);
                if (start > end)
                    return 1;
                if (start < end)
                    return -1;
            }

            return 0;
        }

        /// <summary>
        /// Extracts every file entry of the tar at strFilePath under strUnpackDir, creating
        /// directories as needed. Returns false if the archive is missing or any step throws.
        /// strUnpackDir is joined by plain concatenation, so it needs a trailing separator. Entries
        /// rejected by IsRelativeEntryName are skipped.
        /// </summary>
        public static bool UnpackTarFiles(string strFilePath, string strUnpackDir)
        {
            try
            {
                if (!File.Exists(strFilePath))
                    return false;

                if (!Directory.Exists(strUnpackDir))
                    Directory.CreateDirectory(strUnpackDir);

                FileStream fsInStream = new FileStream(strFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                TarInputStream stream = new TarInputStream(fsInStream);
                TarEntry entity;

                while ((entity = stream.GetNextEntry()) != null)
                {
                    if (!IsRelativeEntryName(entity.Name))
                        continue;

                    string directoryName = Path.GetDirectoryName(entity.Name);
                    string fileName = Path.GetFileName(entity.Name);

                    // Path.GetDirectoryName returns an empty string for a bare file name, so
                    // top-level entries need no directory.
                    if (directoryName != string.Empty)
                    {
                        Directory.CreateDirectory(strUnpackDir + directoryName);
                    }

                    // used to identify is it a folder.
                    if (fileName != string.Empty)
                    {
                        FileStream fsOutStream = File.Create(strUnpackDir + entity.Name);
                        int bufferLen = 2048;
                        byte[] buffer = new byte[bufferLen];

                        while (true)
                        {
                            // TarInputStream.Read returns only the current entry's data and
                            // returns 0 at its end, which ends this copy loop.
                            bufferLen = stream.Read(buffer, 0, buffer.Length);

                            if (bufferLen > 0)
                                fsOutStream.Write(buffer, 0, bufferLen);
                            else
                                break;
                        }
                        fsOutStream.Close();
                    }
                }
                stream.Close();
                fsInStream.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts a non-null name that is not rooted and has no ".." segment. It splits on both
        /// '/' and '\\', so either separator style is checked.
        /// </summary>
        private static bool IsRelativeEntryName(string name)
        {
            if (name == null || Path.IsPathRooted(name))
                return false;
            foreach (var part in name.Split('/', '\\'))
            {
                if (part == "..")
                    return false;
            }
            return true;
        }
        /// <summary>
        /// 不能Copy的文件
        /// </summary>
        /// <returns></returns>
        public static bool CanCopy(string filename)
        {
            foreach (var ex in exts)
            {
                if (filename.EndsWith(ex))
                {
                    return false;
                }
            }
            return true;
        }
    }
}

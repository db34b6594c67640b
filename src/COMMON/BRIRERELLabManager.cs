using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Base.TOOL;
using BRIREREL;
using Newtonsoft.Json;
using UnityEngine;

namespace COMMON
{
    /// <summary>
    /// The lab's programs: one file each, "&lt;title&gt;.dsp" in the dsp_projects data folder, the
    /// project's signed XML encrypted with the robot's DSP key chain entries. The list is read from
    /// the folder when the manager is made, newest first; a file that does not decrypt, parse or
    /// carry its own signature is refused. Which programs are installed as skills is kept per slot
    /// (the skill type's number).
    /// </summary>
    public class BRIRERELLabManager : Singleton<BRIRERELLabManager>
    {
        /// <summary>
        /// The setting for the address of the folder the lab pages are served from; without it the
        /// pages shipped in StreamingAssets/visual_programming are loaded.
        /// </summary>
        public const string kPageURLSetting = "LAB_PAGE_URL";

        private const string kProjectFolder = "dsp_projects";
        private const string kGuideFolder = "dsp_guides";
        private const string kProjectExtension = ".dsp";
        private const string kSkillProjectsKey = "LabSkillProjects";

        public LabEnvironment mLabEnvironment = LabEnvironment.TestEnvironment;
        public LabEnvironment mCourseEnvironment = LabEnvironment.TestEnvironment;

        public BRIRERELScratchProject CurrentEditingProject { get; set; }

        /// <summary>
        /// Every program, newest first.
        /// </summary>
        public List<BRIRERELScratchProject> ScratchProjects { get; private set; }

        /// <summary>
        /// The program installed in each skill slot, by the slot's number as text.
        /// </summary>
        public Dictionary<string, BRIRERELScratchProject> SkillProjects { get; private set; }

        /// <summary>
        /// The file each program was last read from or first written to, by guid.
        /// </summary>
        private readonly Dictionary<string, string> mFilePaths = new Dictionary<string, string>();

        public List<BRIRERELScratchProject> BlockProjects
        {
            get { return ScratchProjects.Where(p => p.CodeType == DspCodeType.Scratch).ToList(); }
        }

        public List<BRIRERELScratchProject> PythonProjects
        {
            get { return ScratchProjects.Where(p => p.CodeType == DspCodeType.Python).ToList(); }
        }

        public static string ProjectFolder
        {
            get { return Path.Combine(Common.GetPersistentDataPath, kProjectFolder); }
        }

        /// <summary>
        /// The address of a lab page (with its route), under the LAB_PAGE_URL setting.
        /// </summary>
        public static string PageURL(string page)
        {
            string url = Environment.GetEnvironmentVariable(kPageURLSetting);
            if (string.IsNullOrEmpty(url))
            {
                url = "file://" + Path.Combine(Application.streamingAssetsPath, "visual_programming");
            }
            return url.TrimEnd('/') + "/" + page;
        }

        public BRIRERELLabManager()
        {
            ScratchProjects = new List<BRIRERELScratchProject>();
            SkillProjects = new Dictionary<string, BRIRERELScratchProject>();
            LoadProjects();
            LoadSkillProjects();
        }

        public BRIRERELScratchProject NewProject()
        {
            BRIRERELScratchProject project = new BRIRERELScratchProject();
            project.Title = GetUnusedTitle(project.Title, project.GuidNum);
            ScratchProjects.Insert(0, project);
            return project;
        }

        /// <summary>
        /// A program from a file's content; when it is refused the project returned is not valid and
        /// nothing is added.
        /// </summary>
        public BRIRERELScratchProject NewProjectWithContent(string content)
        {
            BRIRERELScratchProject project = LoadProject(content);
            if (project.IsValid())
            {
                AddReceivedProject(project);
            }
            return project;
        }

        /// <summary>
        /// Imports a .dsp file; null when it is refused.
        /// </summary>
        public BRIRERELScratchProject OnReceivedDspFile(string path)
        {
            string content;
            try
            {
                content = File.ReadAllText(path);
            }
            catch (IOException e)
            {
                Debug.LogError("lab : cannot read " + path + " : " + e.Message);
                return null;
            }
            BRIRERELScratchProject project = LoadProject(content);
            if (!project.IsValid())
            {
                return null;
            }
            AddReceivedProject(project);
            return project;
        }

        public BRIRERELScratchProject GetProjectByGuid(string guid)
        {
            return ScratchProjects.Find(p => p.GuidNum == guid);
        }

        public string PathForProject(BRIRERELScratchProject project)
        {
            return Path.Combine(ProjectFolder, project.Title + kProjectExtension);
        }

        public void SaveProject(BRIRERELScratchProject project)
        {
            Directory.CreateDirectory(ProjectFolder);
            string path = PathForProject(project);
            project.SaveWithAesEncrypt(path, EncryptKey(), EncryptVector());
            if (!ScratchProjects.Contains(project))
            {
                ScratchProjects.Insert(0, project);
            }
            if (!mFilePaths.ContainsKey(project.GuidNum))
            {
                mFilePaths[project.GuidNum] = path;
            }
        }

        /// <summary>
        /// Deletes the file the program was read from when it is no longer its file (its title
        /// changed).
        /// </summary>
        public void DeleteOldNameProject(BRIRERELScratchProject project)
        {
            string path = PathForProject(project);
            string old;
            if (mFilePaths.TryGetValue(project.GuidNum, out old) && old != path)
            {
                File.Delete(old);
            }
            mFilePaths[project.GuidNum] = path;
        }

        public void DeleteProjectFile(BRIRERELScratchProject project)
        {
            File.Delete(PathForProject(project));
            string old;
            if (mFilePaths.TryGetValue(project.GuidNum, out old))
            {
                File.Delete(old);
                mFilePaths.Remove(project.GuidNum);
            }
        }

        public void DeleteProject(BRIRERELScratchProject project)
        {
            DeleteProjectFile(project);
            ScratchProjects.Remove(project);
            if (IsSkill(project))
            {
                SetSkillProjectType(project, BrirerelScratchProjectSkillType.Normal);
            }
        }

        public string EncryptedContentForProject(BRIRERELScratchProject project)
        {
            return AESCrypt.encryptAES(project.RawContent, EncryptKey(), EncryptVector(), false);
        }

        /// <summary>
        /// The title itself when no other program has it, else the title with the first free
        /// number, e.g. "untitled(1)".
        /// </summary>
        public string GetUnusedTitle(string title, string guid)
        {
            string result = title;
            for (int i = 1; ScratchProjects.Exists(p => p.Title == result && p.GuidNum != guid); i++)
            {
                result = title + "(" + i + ")";
            }
            return result;
        }

        public BrirerelScratchProjectSkillType SkillTypeForProject(BRIRERELScratchProject project)
        {
            foreach (KeyValuePair<string, BRIRERELScratchProject> item in SkillProjects)
            {
                if (item.Value.GuidNum == project.GuidNum)
                {
                    return (BrirerelScratchProjectSkillType)int.Parse(item.Key);
                }
            }
            return BrirerelScratchProjectSkillType.Normal;
        }

        public bool IsSkill(BRIRERELScratchProject project)
        {
            return project != null && SkillTypeForProject(project) != BrirerelScratchProjectSkillType.Normal;
        }

        /// <summary>
        /// Puts the program in the skill type's slot (taking it out of any other), or out of every
        /// slot for Normal.
        /// </summary>
        public void SetSkillProjectType(BRIRERELScratchProject project, BrirerelScratchProjectSkillType type)
        {
            foreach (string slot in SkillProjects.Where(item => item.Value.GuidNum == project.GuidNum).Select(item => item.Key).ToList())
            {
                SkillProjects.Remove(slot);
            }
            if (type != BrirerelScratchProjectSkillType.Normal)
            {
                SkillProjects[((int)type).ToString()] = project;
            }
            Dictionary<string, string> slots = SkillProjects.ToDictionary(item => item.Key, item => item.Value.GuidNum);
            BRIRERELPlayerPrefs.SetString(kSkillProjectsKey, JsonConvert.SerializeObject(slots));
        }

        public void SaveGuideWithName(string guideName, string content)
        {
            string folder = Path.Combine(Common.GetPersistentDataPath, kGuideFolder);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, guideName + ".xml"), content);
        }

        /// <summary>
        /// The saved guide, or null.
        /// </summary>
        public string GetGuideWithName(string guideName)
        {
            string path = Path.Combine(Common.GetPersistentDataPath, kGuideFolder, guideName + ".xml");
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        private void LoadProjects()
        {
            if (!Directory.Exists(ProjectFolder))
            {
                return;
            }
            IEnumerable<FileInfo> files = new DirectoryInfo(ProjectFolder).GetFiles("*" + kProjectExtension)
                .OrderByDescending(f => f.LastWriteTimeUtc);
            foreach (FileInfo file in files)
            {
                BRIRERELScratchProject project = LoadProject(File.ReadAllText(file.FullName));
                if (!project.IsValid() || GetProjectByGuid(project.GuidNum) != null)
                {
                    Debug.LogWarning("lab : program file refused : " + file.Name);
                    continue;
                }
                ScratchProjects.Add(project);
                mFilePaths[project.GuidNum] = file.FullName;
            }
        }

        private void LoadSkillProjects()
        {
            string json = BRIRERELPlayerPrefs.GetString(kSkillProjectsKey, "");
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            foreach (KeyValuePair<string, string> slot in JsonConvert.DeserializeObject<Dictionary<string, string>>(json))
            {
                BRIRERELScratchProject project = GetProjectByGuid(slot.Value);
                if (project != null)
                {
                    SkillProjects[slot.Key] = project;
                }
            }
        }

        /// <summary>
        /// A received program gets a new guid when one with its guid is already here, and a free
        /// title; it goes first in the list and is saved.
        /// </summary>
        private void AddReceivedProject(BRIRERELScratchProject project)
        {
            if (GetProjectByGuid(project.GuidNum) != null)
            {
                project.GuidNum = Guid.NewGuid().ToString("N");
            }
            project.Title = GetUnusedTitle(project.Title, project.GuidNum);
            ScratchProjects.Insert(0, project);
            SaveProject(project);
        }

        /// <summary>
        /// Decrypts and checks a program file's content; what is refused comes back as a project
        /// that is not valid.
        /// </summary>
        private BRIRERELScratchProject LoadProject(string content)
        {
            BRIRERELScratchProject project;
            try
            {
                project = new BRIRERELScratchProject(content, EncryptKey(), EncryptVector());
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
            {
                Debug.LogWarning("lab : program does not decrypt : " + e.Message);
                return new BRIRERELScratchProject(null, null, null);
            }
            if (project.IsValid() && !IsSigned(project))
            {
                Debug.LogWarning("lab : program signature does not match : " + project.GuidNum);
                return new BRIRERELScratchProject(null, null, null);
            }
            return project;
        }

        /// <summary>
        /// Setting a field signs the project again with the project's own algorithm: a program whose
        /// stored sign differs from that was changed after it was signed.
        /// </summary>
        private static bool IsSigned(BRIRERELScratchProject project)
        {
            string sign = project.Sign;
            string modifyTime = project.ModifyTime;
            project.Title = project.Title;
            bool signed = !string.IsNullOrEmpty(sign) && sign == project.Sign;
            project.ModifyTime = modifyTime;
            return signed;
        }

        private static string EncryptKey()
        {
            return BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.BRIRERELDspEncryptKey);
        }

        private static string EncryptVector()
        {
            return BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.BRIRERELDspEncryptVector);
        }
    }
}

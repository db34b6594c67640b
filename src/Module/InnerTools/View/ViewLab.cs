/*
 * Lab debugging panel that edits the BRIRERELLabManager environment settings and converts DSP
 * project files and saved projects. Awake mirrors the manager's current lab and course
 * environments into two dropdowns, whose change handlers write the chosen index straight back as a
 * LabEnvironment. DecryptDsp and EncryptDsp share the key and IV from GetDspEncryptKey and
 * GetDspEncryptVector. Decryption reads from dsp_projects into its decrypted_project subfolder,
 * while encryption works within that subfolder. BlockDspToPythonDsp rewrites each non-Python
 * project in the manager's list as a Python project and saves it.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Base.AppService;
using COMMON;
using BRIREREL;
using UnityEngine;
using UnityEngine.UI;

namespace Module.InnerTools.View
{
    public class ViewLab : UITool
    {
        public override string GetName()
        {
            return "实验室";
        }

        private Dropdown mLabEnvironmentDropdown;
        private Dropdown mCourseEnvironmentDropDown;
        private void Awake()
        {
            mLabEnvironmentDropdown = transform.Find("Viewport/Content/LabEnvironmentNode/Dropdown").GetComponent<Dropdown>();
            mCourseEnvironmentDropDown = transform.Find("Viewport/Content/CourseEnvironmentNode/Dropdown").GetComponent<Dropdown>();
            // Dropdown index and enum value are used interchangeably, so the dropdown's option
            // order must follow the LabEnvironment declaration order.
            mLabEnvironmentDropdown.value = (int) BRIRERELLabManager.Instance.mLabEnvironment;
            mCourseEnvironmentDropDown.value = (int) BRIRERELLabManager.Instance.mCourseEnvironment;
        }

        void OnDestroy()
        {
            
        }
        
        public void SetLabEnvironment(int value)
        {
            BRIRERELLabManager.Instance.mLabEnvironment = (LabEnvironment) value;
        }
        
        public void SetCourseEnvironment(int value)
        {
            // The course setting uses the same LabEnvironment enum, so both dropdowns map index to
            // value the same way.
            BRIRERELLabManager.Instance.mCourseEnvironment = (LabEnvironment) value;
        }

        
        public void DecryptDsp()
        {
            string sourcePath = Common.GetPersistentDataPath+"/dsp_projects";
            string decryptPath = sourcePath + "/decrypted_project";
            string KEY = GetDspEncryptKey();
            string IV = GetDspEncryptVector();
            // CreateDirectory does nothing if the folder already exists, so repeated runs reuse it
            // and overwrite files of the same name.
            Directory.CreateDirectory(decryptPath);
            // GetFiles is not recursive, so files already in decrypted_project are not picked up
            // again. The name test is case-sensitive and matches dsp or DSP but not Dsp.
            foreach (var filePath in Directory.GetFiles(sourcePath))
            {
                if (Path.GetFileName(filePath).Contains("dsp") || Path.GetFileName(filePath).Contains("DSP"))
                {
                    string src = File.ReadAllText(filePath);
                    // Each file is handled as text in and text out, with the key and IV coming
                    // from the same getters EncryptDsp uses.
                    string dest = AESCrypt.decryptAES(src, KEY, IV, false);
                    string decryptFilePath = decryptPath + "/" + Path.GetFileName(filePath);
                    File.WriteAllText(decryptFilePath, dest);

                    Debug.Log("Decrypt："  + "decryptFilePath:" + decryptFilePath);
                }
            }
            
            Debug.Log("Decrypt："  + "Complete");
        }
        
        public void EncryptDsp()
        {
            string encryptPath = Common.GetPersistentDataPath+"/dsp_projects"+"/decrypted_project";
            string KEY = GetDspEncryptKey();
            string IV = GetDspEncryptVector();
            Directory.CreateDirectory(encryptPath);
            foreach (var filePath in Directory.GetFiles(encryptPath))
            {
                if (Path.GetFileName(filePath).Contains("dsp") || Path.GetFileName(filePath).Contains("DSP"))
                {
                    string src = File.ReadAllText(filePath);
                    string dest = AESCrypt.encryptAES(src, KEY, IV, false);
                    string EncryptPath = encryptPath;
                    string EncryptFilePath = EncryptPath + "/" + Path.GetFileName(filePath);
                    // Source and destination are the same folder and file name, so each file is
                    // replaced by its encrypted text, and a second run encrypts already encrypted
                    // content again.
                    File.WriteAllText(EncryptFilePath, dest);
                    Debug.Log("Encrypt："  + "encryptFilePath:" + EncryptFilePath);
                }
            }
            
            Debug.Log("Encrypt："  + "Complete");
        }

        public void BlockDspToPythonDsp()
        {
            for (int i = 0; i < BRIRERELLabManager.Instance.ScratchProjects.Count; i++)
            {
                BRIRERELScratchProject project = BRIRERELLabManager.Instance.ScratchProjects[i];
                // Python projects are skipped, so running this again converts only projects that
                // still have another code type.
                if (project.CodeType == DspCodeType.Python)
                {
                    continue;
                }
                project.CodeType = DspCodeType.Python;
                // A new GUID in format N (32 hex digits, no hyphens) is assigned on conversion.
                project.GuidNum = Guid.NewGuid().ToString("N");
                // The pattern matches a line start (string start or newline), one whitespace
                // character, any further spaces, then '#' and the rest of the line, and the
                // replacement keeps one newline. Example: "x=1\n  # note\ny=2" becomes "x=1\ny=2".
                Regex regexComment = new Regex(@"(^|\n)[\s] *#[^\n]+(\n|$)");
                string originalStr = project.PythonCode;
                project.PythonCode = regexComment.Replace(originalStr, "\n");
                // Projects are saved one at a time, so an exception part-way leaves earlier
                // projects already converted and saved.
                BRIRERELLabManager.Instance.SaveProject(project);

                Debug.Log("BlockDspToPythonDsp: Saved pyProject: "+project.Title + ",index:" + i);
            }
            Debug.Log("BlockDspToPythonDsp: Complete" );
        }

        /// <summary>
        /// Used by both DecryptDsp and EncryptDsp, so both directions always use the same keychain
        /// entry.
        /// </summary>
        public static string GetDspEncryptKey()
        {
            return BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.BRIRERELDspEncryptKey);
        }

        public static string GetDspEncryptVector()
        {
            return BRIRERELRoboSecurity.GetSecurityKeyByKeyChainIndex(BRIRERELKeyChainIndex.BRIRERELDspEncryptVector);
        }
    }
}

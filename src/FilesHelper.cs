/*
 * Copies bundled StreamingAssets files into writable storage, and checks and writes files by hash.
 * FilesCopy reads two name lists, and CopyFilesInFileListPath copies each listed file that is
 * missing at the destination. CopyFileToDataPath copies a "file|md5" manifest, then recopies each
 * listed file whose existing copy is absent or has a different hash, using md5file. All reads go
 * through WWW and wait in a busy loop, so every call blocks the calling thread until the data
 * arrives.
 */
using COMMON;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class FilesHelper
{
    /// <summary>
    /// Prefs key holding 0 until the one-time list has been copied, after which FilesCopy stores 1.
    /// </summary>
    static string dspCopyKey = "dspCopyKey";

    #region 拷贝StreamingAssets下的文件到Android的可读写区 V2版本
    /// <summary>
    /// 拷贝StreamingAssets下的文件到Android的可读写区 V2版本
    /// </summary>
    public static void FilesCopy()
    {
        //拷贝动打不覆盖文件
        CopyFilesInFileListPath(Common.GetStreamingAssetsPath + "/CopyIfNotExist.txt");

        //boat新功能，dsp目录下存在插件时不覆盖
        string persDsppath = Common.GetPersistentDataPath + "/dsp_projects";
        // On a fresh install this branch and the prefs check below both run the OnlyCopyOnce list.
        // The second pass finds every file present and only logs "Exist".
        if (!Directory.Exists(persDsppath))
        {
            Directory.CreateDirectory(persDsppath);
            CopyFilesInFileListPath(Common.GetStreamingAssetsPath + "/OnlyCopyOnce.txt");
        }

        // A nonzero flag means the one-time copy already happened on an earlier run.
        if (BRIRERELPlayerPrefs.GetInt(dspCopyKey) != 0) return;

        BRIRERELPlayerPrefs.SetInt(dspCopyKey, 1);//不存在时才会存值。
        //拷贝动打只拷贝一次
        CopyFilesInFileListPath(Common.GetStreamingAssetsPath + "/OnlyCopyOnce.txt");
    }

    /// <summary>
    /// 拷贝Android下的StreamingAssets目录下的文件到可读写区。
    /// </summary>
    /// <param name="filelistname">文件列表的完整路径</param>
    private static void CopyFilesInFileListPath(string filelistname)
    {
        // Outside Android the plain path is made into a file URL so WWW can read it.
        if (RuntimePlatform.Android != Application.platform)
        {
            filelistname = "file://" + filelistname;
        }

        string filelist;
        using (WWW www = new WWW(filelistname))
        {
            while (!www.isDone)
            {
            }
            filelist = www.text;

            // All spaces, tabs and line breaks are removed, so only commas separate names, and
            // names cannot contain spaces.
            filelist = filelist.Replace(" ", "");
            filelist = filelist.Replace("\t", "");
            filelist = filelist.Replace("\n", "");
            filelist = filelist.Replace("\r", "");
        }

        int i = 0, last = 0;
        while (filelist.Length > i)
        {
            // Entries are read as comma-terminated names. For example, "a.txt,sub/b.bin," yields
            // "a.txt" (i = 0 → 6) and then "sub/b.bin" (i = 6 → 16 = length).
            last = filelist.IndexOf(",", i) - i;
            string name = filelist.Substring(i, last);
            i += last + 1;
            string copyPath = Common.GetStreamingAssetsPath + "/" + name;
            string desPath = Common.GetPersistentDataPath + "/" + name;
            if (RuntimePlatform.Android != Application.platform)
            {
                copyPath = "file://" + copyPath;
            }
            // Existing destination files are never overwritten by this list copy.
            if (!File.Exists(desPath))
            {
                // Creates the parent folders so names with subfolders can be written.
                string dirPath = Path.GetDirectoryName(desPath);
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                using (WWW www = new WWW(copyPath))
                {
                    while (!www.isDone)
                    {
                    }

                    byte[] bytes = www.bytes;
                    System.IO.File.WriteAllBytes(desPath, bytes);
                }

                Debug.Log(name + ":Copy");
            }
            else
            {
                Debug.Log(name + ":Exist");
            }
        }
    }
    #endregion 拷贝StreamingAssets下的文件到Android的可读写区 V2版本

    #region 拷贝更新文件列表到DataPath
    /// <summary>
    /// 拷贝更新文件列表到DataPath
    /// </summary>
    /// <param name="filename"></param>
    public static void CopyFileToDataPath(string filename)
    {
        //----获取
        string sourcePath = Common.DataPath;//可读写区
        string streamingPath = Common.GetStreamingAssetsPath;//内置区
        string readPath = streamingPath + "/" + filename;
        // The data path and the file name are joined with no separator added.
        string writePath = sourcePath + filename;

        Debug.Log("更新文件列表目录" + readPath);

        //----删除
        if (File.Exists(writePath))
        {
            // The old manifest is deleted first so the fresh copy replaces it.
            File.Delete(writePath);
        }

        //----拷贝
        if (Application.platform == RuntimePlatform.Android)
        {
            using (WWW www = new WWW(readPath))
            {
                while (!www.isDone)
                {
                }
                File.WriteAllBytes(writePath, www.bytes);
            }
        }
        else
        {
            File.Copy(readPath, writePath, true);
        }

        //----更新覆盖文件
        string[] lines = System.IO.File.ReadAllLines(writePath);
        foreach (string line in lines)
        {
            // Each line is "file|hash". A line without '|' leaves both fields empty.
            string[] keyValue = line.Split('|');
            string file = "";
            string md5KeyHash = "";
            if (keyValue.Length >= 2)
            {
                file = keyValue[0];
                md5KeyHash = keyValue[1];
            }

            readPath = streamingPath + "/" + file;
            writePath = sourcePath + file;

            //文件存放判断
            string var = Path.GetDirectoryName(writePath);
            if (!Directory.Exists(var))
            {
                Directory.CreateDirectory(var);
            }

            //文件拷贝
            bool isCopy = true;
            // Skips the copy only when the destination exists and its lowercase-hex MD5 equals the
            // listed hash. The comparison is case-sensitive, so hashes in the manifest must be
            // lowercase.
            if (File.Exists(writePath) && md5KeyHash.Equals(md5file(writePath)))
            {
                isCopy = false;
            }

            if (isCopy)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    using (WWW www = new WWW(readPath))
                    {
                        while (!www.isDone)
                        {
                        }
                        File.WriteAllBytes(writePath, www.bytes);
                    }
                }
                else
                {
                    if (File.Exists(writePath))
                    {
                        File.Delete(writePath);
                    }
                    File.Copy(readPath, writePath, true);
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Returns the MD5 of the string's UTF-8 bytes as lowercase hex, with each byte padded to two
    /// digits (0x0A → "0a").
    /// </summary>
    public static string md5(string source)
    {
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] data = System.Text.Encoding.UTF8.GetBytes(source);
        byte[] md5Data = md5.ComputeHash(data, 0, data.Length);
        md5.Clear();

        string destString = "";
        for (int i = 0; i < md5Data.Length; i++)
        {
            destString += System.Convert.ToString(md5Data[i], 16).PadLeft(2, '0');
        }
        destString = destString.PadLeft(32, '0');
        return destString;
    }

    /// <summary>
    /// Hashes the file's contents to 32 lowercase hex characters. Any failure is rethrown as a
    /// plain Exception whose message carries the cause.
    /// </summary>
    public static string md5file(string file)
    {
        try
        {
            FileStream fs = new FileStream(file, System.IO.FileMode.Open);
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(fs);
            fs.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (Exception ex)
        {
            throw new Exception("md5file() fail, error:" + ex.Message);
        }
    }

    /// <summary>
    /// If a "patch" folder exists in StreamingAssets, copies two runtime DLLs into
    /// %SystemRoot%\System32 when that folder exists. The patch folder is then deleted, so this
    /// work happens at most once.
    /// </summary>
    public static void CopyPatch()
    {
        var path = Path.Combine(Common.GetStreamingAssetsPath, "patch");
        if (!Directory.Exists(path))
            return;

        var dstPath = Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), "System32");
        if (Directory.Exists(dstPath))
        {
            CopyFile(path, dstPath, "msvcp120.dll");
            CopyFile(path, dstPath, "msvcr120.dll");
        }

        Directory.Delete(path, true);
    }

    /// <summary>
    /// Copies a single file without overwriting. A missing source is skipped silently.
    /// </summary>
    static void CopyFile(string srcFolder, string dstFolder, string fileName)
    {
        var dst = Path.Combine(dstFolder, fileName);
        if (File.Exists(dst))
            return;

        var src = Path.Combine(srcFolder, fileName);
        if (File.Exists(src))
            File.Copy(src, dst);
    }
}

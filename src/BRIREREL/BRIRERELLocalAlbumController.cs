/*
 * Lists, fetches and deletes album media kept under the app's persistent data path, with originals
 * in a Media folder and .jpg thumbnails in Media/Thumb. The controller's constructor sends both
 * paths to the native side through BRIRERELUnityBridge and registers for LocalAblum events.
 * Recording, photo and original-image requests go out as events, and results come back through
 * OnEventCallback. LoadAlbumFiles builds AlbumFileEntity records from thumbnail names decoded by
 * BRIRERELLocalAlbumFile. LoadOrignalFile pairs a fetch request with a callback that runs when the
 * matching success or failure event arrives.
 */
using System.Collections.Generic;
using BRIREREL;
using ValnoRex;
using System.IO;
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace BRIREREL
{
    /// <summary>
    /// Decodes an underscore-separated base name with exactly five parts, ignoring the first; e.g.
    /// "X_12_3456_2_30" gives Index 12, Size 3456, Type 2, Duration 30, HasDuration true. Any other
    /// part count leaves every number 0 and HasDuration false.
    /// </summary>
    public class BRIRERELLocalAlbumFile
    {
        // 文件类型
        public int Type { get; private set; }

        // 文件索引
        public int Index { get; private set; }

        // 文件大小
        public int Size { get; private set; }

        // 视频时长
        public int Duration { get; private set; }

        // 文件名带有时长
        public bool HasDuration { get; private set; }

        // 文件名
        public string FileName { get; private set; }

        public BRIRERELLocalAlbumFile(string fileName)
        {
            FileName = fileName;
            string[] fileDetail = fileName.Split('_');
            if(fileDetail.Length == 5)
            {
                // TryParse yields 0 on failure, so a non-numeric part becomes 0.
                int returnValue = 0;
                int.TryParse(fileDetail[1], out returnValue);
                Index = returnValue;
                returnValue = 0;
                int.TryParse(fileDetail[2], out returnValue);
                Size = returnValue;
                returnValue = 0;
                int.TryParse(fileDetail[3], out returnValue);
                Type = returnValue;
                returnValue = 0;
                // HasDuration separates a parsed 0 from a missing or non-numeric duration;
                // LoadAlbumFiles checks it before deleting zero-length videos.
                HasDuration = int.TryParse(fileDetail[4], out returnValue);
                Duration = returnValue;
            }
        }
    }
    
    public class BRIRERELLocalAlbumController : BRIRERELEventHandler
    {
        /// <summary>
        /// Ends in a separator so file names can be appended directly.
        /// </summary>
        public string mBaseFile;
        public string mThumbnailFile;
        
        /// <summary>
        /// Filled by LoadOrignalFile and looked up by the file name carried in fetch result events.
        /// </summary>
        private Dictionary<string, Action<bool, string>> mFetchOriginPhotoCallbackDictionary;

        public BRIRERELLocalAlbumController()
        {
            mBaseFile = Application.persistentDataPath + Path.DirectorySeparatorChar + "Media" + Path.DirectorySeparatorChar;
            mFetchOriginPhotoCallbackDictionary = new Dictionary<string, Action<bool, string>>();

            mThumbnailFile = mBaseFile + "Thumb" + Path.DirectorySeparatorChar;

            // One event object is reused: its subtype is switched to send the thumbnail path after
            // the base path.
            BRIRERELUnityEvent e = new BRIRERELUnityEvent(BRIRERELUnityEventType.LocalAblum, (uint) BRIRERELLocalAblumKeys.Path);
            BRIRERELUnityBridge.Instance().SendEvent(e, mBaseFile);
            
            e.ResetSubType((uint) BRIRERELLocalAblumKeys.ThumbnailPath);
            BRIRERELUnityBridge.Instance().SendEvent(e, mThumbnailFile);
            
            // Registration comes after both paths have been sent.
            BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.LocalAblum);
        }

        /// <summary>
        /// Dispatches LocalAblum events by subtype. The payload is read from ptr before any hop to
        /// the main thread, and a zero ptr skips the branches that need one.
        /// </summary>
        public void OnEventCallback(BRIRERELUnityEvent e, IntPtr ptr, Int32 length, ulong tag)
        {
            if (e.Type == BRIRERELUnityEventType.LocalAblum)
            {
                if (e.SubType == (uint)BRIRERELLocalAblumKeys.FileUpdates)
                {
                    string fileName = "";
                    if (ptr != IntPtr.Zero)
                    {
                        // File-update events only log the name.
                        fileName = BRIRERELTextCoding.StringFromPtr(ptr);
                        Debug.Log("download call back fileName: " + fileName);
                    }
                }
                else if (e.SubType == (uint)BRIRERELLocalAblumKeys.RecordTime)
                {
                    if (ptr != IntPtr.Zero)
                    {
                        // Reads a 64-bit value from the native buffer and forwards it as the
                        // record-time event.
                        var time = Convert.ToUInt64(Marshal.ReadInt64(ptr));
                        BRIRERELThreading.DispatchOnMainThread(() =>
                        {
                            Debug.Log ("BRIRERELLocalAblumKeys.RecordTime:" + time);
                            COMMON.EventMachine.SendEvent (COMMON.CommonEventID.Event_RecordVideoTimeUpdate, time);
                        });
                    }
                }
                else if(e.SubType == (uint) BRIRERELLocalAblumKeys.FetchThumbnailSuceed)
                {
                    BRIRERELThreading.DispatchOnMainThread(() =>
                    {
                        Debug.Log("FetchThumbnailSuceed: true");
                            
                        COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_FetchThumbnailSuceed);
                    });
                }
                else if(e.SubType == (uint) BRIRERELLocalAblumKeys.FetchOriginPhotoSucceed)
                {
                    string name = "";
                    if (ptr != IntPtr.Zero)
                    {
                        name = BRIRERELTextCoding.StringFromPtr(ptr);
                        // This name is the key LoadOrignalFile registered the callback under.
                        InvokeFetchOriginNotificationWithResult(true, name);
                    }
                }
                else if(e.SubType == (uint) BRIRERELLocalAblumKeys.FetchOriginPhotoFailed)
                {
                    string name = "";
                    if (ptr != IntPtr.Zero)
                    {
                        name = BRIRERELTextCoding.StringFromPtr(ptr);
                        InvokeFetchOriginNotificationWithResult(false, name);
                    }
                }
            }
        }

        private void InvokeFetchOriginNotificationWithResult(bool result, string key)
        {
            BRIRERELThreading.DispatchOnMainThread(() =>
            {
                Debug.Log("FetchOriginPhoto result: " + result);
                    
                // Unknown names are ignored; a found callback stays registered after it runs.
                if(mFetchOriginPhotoCallbackDictionary.ContainsKey(key))
                {
                    Action<bool, string> action = mFetchOriginPhotoCallbackDictionary[key];
                    action?.Invoke(result, key);
                }
            });
        }
        public void StartRecording()
        {
            BRIRERELUnityEvent e = new BRIRERELUnityEvent(BRIRERELUnityEventType.LocalAblum, (uint) BRIRERELLocalAblumKeys.StartRecording);
            BRIRERELUnityBridge.Instance().SendEvent(e);
        }

        public void StopRecording()
        {
            BRIRERELUnityEvent e = new BRIRERELUnityEvent(BRIRERELUnityEventType.LocalAblum, (uint) BRIRERELLocalAblumKeys.StopRecording);
            BRIRERELUnityBridge.Instance().SendEvent(e);
        }

        public void StartTakePhoto()
        {
            BRIRERELUnityEvent e = new BRIRERELUnityEvent(BRIRERELUnityEventType.LocalAblum, (uint) BRIRERELLocalAblumKeys.StartTakePhoto);
            BRIRERELUnityBridge.Instance().SendEvent(e);
        }
        
        //批量删除文件
        public void DeleteFiles(List<AlbumFileEntity> entiies)
        {
            // A null list does nothing; each entity's original and thumbnail are deleted
            // separately, only when present.
            if(entiies != null)
            {
                for (int i = 0; i < entiies.Count; i++)
                {
                    AlbumFileEntity entiy = entiies[i];
                    if (!string.IsNullOrEmpty(entiy.filePath) && File.Exists(entiy.filePath))
                    {
                        File.Delete(entiy.filePath);
                    }

                    if (!string.IsNullOrEmpty(entiy.thumbnailPath) && File.Exists(entiy.thumbnailPath))
                    {
                        File.Delete(entiy.thumbnailPath);
                    }
                }
            }
        }
        
        // 获取原始图片
        public void LoadOrignalFile(AlbumFileEntity entiy, Action<bool, string> callback)
        {
            // Sends a request only when the original is missing locally; if it exists, nothing is
            // sent and the callback never runs. A second request for the same name replaces the
            // earlier callback.
            if (!string.IsNullOrEmpty(entiy.fileName) && !File.Exists(entiy.filePath))
            {
				BRIRERELUnityEvent e = new BRIRERELUnityEvent(BRIRERELUnityEventType.LocalAblum, (uint) BRIRERELLocalAblumKeys.LoadOriginal);
                BRIRERELUnityBridge.Instance().SendEvent(e, entiy.fileName);
                
                if(callback != null)
                {
                    mFetchOriginPhotoCallbackDictionary[entiy.fileName] = callback;
                }
            }
        }
        
        //获取文件列表
        public List<AlbumFileEntity> LoadAlbumFiles()
        {
            // A missing thumbnail folder gives an empty list.
            string[] fileArray = Directory.Exists(mThumbnailFile) ? Directory.GetFiles(mThumbnailFile) : new string[0];
            List<AlbumFileEntity> list = new List<AlbumFileEntity>();
            
			foreach (string filePath in fileArray)
			{
                if(File.Exists(filePath))
				{
                    if (filePath.EndsWith(".jpg"))
                    {
                        string[] arr = filePath.Split(Path.DirectorySeparatorChar);
                        // The name ends at the first '.', so "A_1_2_1_0.jpg" gives "A_1_2_1_0".
                        string name = arr[arr.Length - 1].Split('.')[0];
                        BRIRERELLocalAlbumFile fileInfo = new BRIRERELLocalAlbumFile(name);
                       
                        AlbumFileEntity entity = new AlbumFileEntity();
                        // Type 1 marks a picture; every other type is handled as a video.
                        entity.isPicture = (fileInfo.Type == 1);
                        entity.videoLength = fileInfo.Duration;
                        entity.fileName = name;
                        entity.thumbnailPath = filePath;
                        if (entity.isPicture)
                        {
                            // Pictures are listed whether or not the original .jpg exists locally;
                            // LoadOrignalFile fetches missing ones.
                            entity.filePath = mBaseFile + name + ".jpg";
                            list.Add(entity);
                        }
                        else
                        {
                            entity.filePath = mBaseFile + name + ".mp4";
                            // Videos are only listed when the .mp4 exists. A name that gives a
                            // zero duration (a recording that failed) deletes both the video and
                            // its thumbnail; a name without a duration is listed.
                            if(File.Exists(entity.filePath)) 
                            {
                                if (fileInfo.HasDuration && entity.videoLength <= 0)
                                {
                                    File.Delete(entity.filePath);
                                    File.Delete(entity.thumbnailPath);
                                }
                                else
                                {
                                    list.Add(entity);
                                }
                            } 
                        }
                    }
				}
			}
         	return list;
        }
    }
    
    /// <summary>
    /// Filled by LoadAlbumFiles; fileName is the base name used as the key for original fetches.
    /// </summary>
    public class AlbumFileEntity
    {
        // 是否为图片
        public bool isPicture;

        // 时间戳
        public string fileName;

        // 文件路径
        public string filePath;

        // 缩略图路径
        public string thumbnailPath;

        // 长度
        public int videoLength;
    }
}

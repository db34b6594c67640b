/*
 * Keeps the album page in step with shared state in MediaDataBase.Instance: the multi-delete flag,
 * the selected list and the current item. Start sends ShowMulDeleteUI(false), whose handler clears
 * the mode, hides the bar and the detail, and sends LoadMedia. LoadMedia rebuilds the list and
 * then sends the count update. A deletion ends by sending ShowMulDeleteUI(false) again, so every
 * delete also leaves multi-delete mode and reloads the list.
 */
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.UI;

using BRIREREL;
using COMMON;
using UI;

namespace Module.MediaLibrary.View
{
    using InfoShow = COMMON.InfoShow;
    /// <summary>
    /// The local album by day, newest first: an item opens its detail (a photo's original is
    /// loaded from the robot), which deletes or shares it; the multi-delete bar deletes the items
    /// selected. Each step goes through a MediaLibraryEvent.
    /// </summary>
    public class ViewMediaLibrary : UIView
    {
        private void Awake()
        {
            // Handlers are registered in Awake so the chain started in Start finds them.
            EventMachine.Register(MediaLibraryEvent.Event_LoadMedia, OnLoadMedia);
            EventMachine.Register(MediaLibraryEvent.Event_ShowDetail, OnShowDetail);
            EventMachine.Register(MediaLibraryEvent.Event_DeleteMediaUI, OnDeleteMediaUI);
            EventMachine.Register(MediaLibraryEvent.Event_DeleteMedia, OnDeleteMedia);
            EventMachine.Register(MediaLibraryEvent.Event_ShowMulDeleteUI, OnShowMulDeleteUI);
            EventMachine.Register(MediaLibraryEvent.Event_UpdateMulDelSelectNum, OnUpdateMulDelSelectNum);
            EventMachine.Register(MediaLibraryEvent.Event_ShareMedia, OnShareMedia);
        }

        private void Start()
        {
            // Starts the chain: multi-delete off, list loaded, count shown.
            EventMachine.SendEvent(MediaLibraryEvent.Event_ShowMulDeleteUI, false);
        }

        private void OnDestroy()
        {
            EventMachine.Unregister(MediaLibraryEvent.Event_LoadMedia, OnLoadMedia);
            EventMachine.Unregister(MediaLibraryEvent.Event_ShowDetail, OnShowDetail);
            EventMachine.Unregister(MediaLibraryEvent.Event_DeleteMediaUI, OnDeleteMediaUI);
            EventMachine.Unregister(MediaLibraryEvent.Event_DeleteMedia, OnDeleteMedia);
            EventMachine.Unregister(MediaLibraryEvent.Event_ShowMulDeleteUI, OnShowMulDeleteUI);
            EventMachine.Unregister(MediaLibraryEvent.Event_UpdateMulDelSelectNum, OnUpdateMulDelSelectNum);
            EventMachine.Unregister(MediaLibraryEvent.Event_ShareMedia, OnShareMedia);
        }

        public void OnClickBack()
        {
            EventMachine.SendEvent(CommonEventID.Event_Logic_EnterMenu);
        }

        public void OnClickMulDelete(bool on)
        {
            // Each toggle also hides the detail and rebuilds the list through OnShowMulDeleteUI.
            EventMachine.SendEvent(MediaLibraryEvent.Event_ShowMulDeleteUI, on);
        }

        public void OnClickDelete()
        {
            EventMachine.SendEvent(MediaLibraryEvent.Event_DeleteMediaUI);
        }

        public void OnClickShare()
        {
            EventMachine.SendEvent(MediaLibraryEvent.Event_ShareMedia);
        }

        public void OnClickCloseDetail()
        {
            // Only hides the detail; currentMedia keeps the item.
            transform.Find("Detail").gameObject.SetActive(false);
        }

        /// <summary>
        /// One label a day (named by its date), holding that day's items (named by file).
        /// </summary>
        private void OnLoadMedia(params object[] args)
        {
            // Reloads the database from the album files on every call.
            MediaDataBase.Instance.Load(BRIRERELControllerManager.Instance().GetLocalAlbumController().LoadAlbumFiles());
            Transform list = transform.Find("List");
            // Children 0 and 1 are the day and item templates.
            for (int i = list.childCount - 1; i >= 2; i--)
            {
                // Destroy takes effect at the end of the frame. The copies are renamed, though, so
                // Find("Day") and Find("Item") still return the templates.
                Destroy(list.GetChild(i).gameObject);
            }
            foreach (MediaDayList day in MediaDataBase.Instance.MediaDayLists)
            {
                GameObject dayLabel = Instantiate(list.Find("Day").gameObject, list);
                // The date formatted as yyyy-MM-dd is used as both the name and the text.
                dayLabel.name = day.dayTime.ToString("yyyy-MM-dd");
                dayLabel.GetComponent<Text>().text = dayLabel.name;
                dayLabel.SetActive(true);
                foreach (MediaEntity media in day.mediaList)
                {
                    // Items are parented under their day label, not under the list.
                    GameObject item = Instantiate(list.Find("Item").gameObject, dayLabel.transform);
                    item.name = media.fileName;
                    item.GetComponent<Text>().text = Describe(media);
                    // Each iteration's media and item are captured, so every button refers to its
                    // own entry.
                    item.GetComponent<Button>().onClick.AddListener(() => OnClickItem(media, item));
                    item.SetActive(true);
                }
            }
            // The count is refreshed after each rebuild.
            EventMachine.SendEvent(MediaLibraryEvent.Event_UpdateMulDelSelectNum);
        }

        /// <summary>
        /// Opens the detail, or while multi-deleting selects or unselects the item.
        /// </summary>
        private void OnClickItem(MediaEntity media, GameObject item)
        {
            List<MediaEntity> selected = MediaDataBase.Instance.MulDelMedias;
            if (!MediaDataBase.Instance.isMulDeling)
            {
                EventMachine.SendEvent(MediaLibraryEvent.Event_ShowDetail, media);
                return;
            }
            // A failed Remove means the item was not selected, so it is added instead; this
            // toggles the selection.
            if (!selected.Remove(media))
            {
                selected.Add(media);
            }
            // Sets the check mark from the list's actual membership after the toggle.
            item.transform.Find("Selected").gameObject.SetActive(selected.Contains(media));
            EventMachine.SendEvent(MediaLibraryEvent.Event_UpdateMulDelSelectNum);
        }

        private void OnShowDetail(params object[] args)
        {
            MediaEntity media = (MediaEntity)args[0];
            // Must be set before ShowOriginal, which reads it.
            MediaDataBase.Instance.currentMedia = media;
            transform.Find("Detail/Time").GetComponent<Text>().text = media.fileCreateTime.ToString("yyyy-MM-dd HH:mm:ss");
            transform.Find("Detail/Info").GetComponent<Text>().text = Describe(media);
            // Shows the file name straight away if the original is already local; otherwise the
            // field stays empty until the load finishes.
            ShowOriginal();
            transform.Find("Detail").gameObject.SetActive(true);
            // A photo's original stays on the robot until it is asked for; nothing comes back when
            // it is here already.
            BRIRERELControllerManager.Instance().GetLocalAlbumController().LoadOrignalFile(ToAlbumFile(media), (succeed, name) =>
            {
                if (succeed)
                {
                    // Reads currentMedia again, so it shows whichever item is current when the
                    // load finishes.
                    ShowOriginal();
                }
                else
                {
                    Toast.MakeMessage(Languages.GetTextByKey("media_toast_load_original_failed"), ToastSheme.Error);
                }
            });
        }

        /// <summary>
        /// The current item's original file, once it is in the album.
        /// </summary>
        private void ShowOriginal()
        {
            string path = MediaDataBase.Instance.currentMedia.filePathAndName;
            // Shows only the file name, not the full path.
            transform.Find("Detail/File").GetComponent<Text>().text = File.Exists(path) ? Path.GetFileName(path) : "";
        }

        private void OnDeleteMediaUI(params object[] args)
        {
            // Only confirming sends DeleteMedia; cancelling does nothing.
            InfoShow.ShowSelectPrompt(Languages.GetTextByKey("media_popup_delete_desc"), () => EventMachine.SendEvent(MediaLibraryEvent.Event_DeleteMedia));
        }

        /// <summary>
        /// Deletes the items selected while multi-deleting, else the one in the detail.
        /// </summary>
        private void OnDeleteMedia(params object[] args)
        {
            MediaDataBase data = MediaDataBase.Instance;
            // In single mode, the current item is wrapped in a one-element list.
            List<MediaEntity> medias = data.isMulDeling ? data.MulDelMedias : new List<MediaEntity> { data.currentMedia };
            BRIRERELControllerManager.Instance().GetLocalAlbumController().DeleteFiles(medias.ConvertAll(ToAlbumFile));
            // Leaves multi-delete mode, which also reloads the list.
            EventMachine.SendEvent(MediaLibraryEvent.Event_ShowMulDeleteUI, false);
        }

        private void OnShowMulDeleteUI(params object[] args)
        {
            // args[0] must be a bool.
            MediaDataBase.Instance.isMulDeling = (bool)args[0];
            transform.Find("MulDeleteBar").gameObject.SetActive((bool)args[0]);
            transform.Find("Detail").gameObject.SetActive(false);
            // Every change of mode rebuilds the list.
            EventMachine.SendEvent(MediaLibraryEvent.Event_LoadMedia);
        }

        private void OnUpdateMulDelSelectNum(params object[] args)
        {
            transform.Find("MulDeleteBar/Count").GetComponent<Text>().text = MediaDataBase.Instance.MulDelMedias.Count.ToString();
        }

        private void OnShareMedia(params object[] args)
        {
            // Shares the item last opened in the detail.
            BRIRERELControllerManager.Instance().GetNativeController().ShowShareFile(MediaDataBase.Instance.currentMedia.filePathAndName);
        }

        /// <summary>
        /// "Photo", or "Video" with its length (minutes:seconds).
        /// </summary>
        private static string Describe(MediaEntity media)
        {
            if (media.isPic)
            {
                return Languages.GetTextByKey("media_photo");
            }
            // For an integer length of 125, this passes 2 and 5 to the language string's
            // placeholders.
            return string.Format(Languages.GetTextByKey("media_video"), media.videoLength / 60, media.videoLength % 60);
        }

        private static AlbumFileEntity ToAlbumFile(MediaEntity media)
        {
            // Copies the four fields the album controller uses.
            AlbumFileEntity file = new AlbumFileEntity();
            file.isPicture = media.isPic;
            file.fileName = media.fileName;
            file.filePath = media.filePathAndName;
            file.thumbnailPath = media.thumbnailPathAndName;
            return file;
        }
    }
}

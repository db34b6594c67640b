/*
 * Holds the media library's in-memory model and a small pointer-event relay. Load turns album file
 * records into entities and sorts them newest first by the timestamp at the start of each file
 * name. It then groups them into per-day lists that share the same entity objects. Load calls
 * Release first, so repeated loads start from empty lists. DragProxy forwards pointer down, up and
 * drag to assignable callbacks, but only while a forwarded press is active.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using Base.TOOL;
using BRIREREL;

namespace Module.MediaLibrary
{
    public class MediaDataBase : Singleton<MediaDataBase>
    {
        /// <summary>
        /// All Media File sort by createTime
        /// </summary>
        public List<MediaEntity> MediaEntities = new List<MediaEntity>();
        /// <summary>
        /// Media File classify by day
        /// </summary>
        public List<MediaDayList> MediaDayLists = new List<MediaDayList>();
        /// <summary>
        /// Delete Mode Select MediaFile collect
        /// </summary>
        public List<MediaEntity> MulDelMedias = new List<MediaEntity>();
        /// <summary>
        /// preview file
        /// </summary>
        public MediaEntity currentMedia;
        /// <summary>
        /// mul delete or not
        /// </summary>
        public bool isMulDeling= false;

        void Start()
        {

        }

        void Update()
        {

        }

        public void Release()
        {
            // New list instances are created instead of clearing the old ones, so a caller still
            // holding an old list keeps its contents. currentMedia and isMulDeling are not
            // touched.
            MediaEntities = new List<MediaEntity>();
            MediaDayLists = new List<MediaDayList>();
            MulDelMedias = new List<MediaEntity>();
        }

        /// <summary>
        /// Takes the album's files (BRIRERELLocalAlbumController.LoadAlbumFiles): MediaEntities newest
        /// first, by the time its name gives (yyyyMMddHHmmss_…), and one MediaDayList a day, newest
        /// day first.
        /// </summary>
        public void Load(List<AlbumFileEntity> files)
        {
            Release();
            foreach (AlbumFileEntity file in files)
            {
                MediaEntity entity = new MediaEntity();
                entity.isPic = file.isPicture;
                entity.filePathAndName = file.filePath;
                entity.thumbnailPathAndName = file.thumbnailPath;
                entity.fileName = file.fileName;
                // The parse result is ignored. If the text before the first underscore (the whole
                // name when there is none) is not exactly in the yyyyMMddHHmmss pattern,
                // fileCreateTime is DateTime.MinValue. Such a file sorts last and lands in its own
                // earliest day list.
                DateTime.TryParseExact(file.fileName.Split('_')[0], "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out entity.fileCreateTime);
                entity.videoLength = file.videoLength;
                MediaEntities.Add(entity);
            }
            // The comparison is reversed (b against a), which gives newest first. The grouping
            // below relies on this order because it only compares against the last day list.
            MediaEntities.Sort((a, b) => b.fileCreateTime.CompareTo(a.fileCreateTime));
            foreach (MediaEntity entity in MediaEntities)
            {
                // With sorted input, equal dates are contiguous, so a new day list opens only when
                // the date changes. For example, times of 18:00 and 09:00 on one day, then 23:00
                // on the day before, give two lists holding two entities and one.
                if (MediaDayLists.Count == 0 || MediaDayLists[MediaDayLists.Count - 1].dayTime != entity.fileCreateTime.Date)
                {
                    MediaDayList day = new MediaDayList();
                    day.dayTime = entity.fileCreateTime.Date;
                    MediaDayLists.Add(day);
                }
                // The same entity object sits in both MediaEntities and its day list.
                MediaDayLists[MediaDayLists.Count - 1].mediaList.Add(entity);
            }
        }
    }
    public class MediaEntity
    {
        public bool isPic;
        public string filePathAndName;
        public string thumbnailPathAndName;
        public string fileName;
        public DateTime fileCreateTime;
        public int videoLength;
    }
    public class MediaDayList
    {
        public DateTime dayTime;
        public List<MediaEntity> mediaList = new List<MediaEntity>();
    }

    /// <summary>
    /// 挂在需要拖拽的目标上
    /// </summary>
    public class DragProxy : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public Action<PointerEventData> OnPointerDownAction;
        public Action<PointerEventData> OnPointerUpAction;
        public Action<PointerEventData> OnDragAction;

        /// <summary>
        /// Marks an active press. Up and drag are forwarded only after a forwarded down, and a
        /// second down without an up is ignored.
        /// </summary>
        private bool isDown = false;
        public void OnPointerDown(PointerEventData eventData)
        {
            // With no down handler set, isDown never becomes true, so up and drag are never
            // forwarded either.
            if (OnPointerDownAction != null && !isDown)
            {
                isDown = true;
                OnPointerDownAction(eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (OnPointerUpAction != null && isDown)
            {
                isDown = false;
                OnPointerUpAction(eventData);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (OnDragAction != null && isDown)
            {
                OnDragAction(eventData);
            }
        }

        /// <summary>
        /// Clearing the flag on disable, and below on focus loss, keeps a press whose up event
        /// never arrived from blocking the next down.
        /// </summary>
        void OnDisable()
        {
            if (isDown)
            {
                isDown = false;
            }
        }
        void OnApplicationFocus(bool focus)
        {
            if ((!focus) && (isDown))
            {
                isDown = false;
            }
        }
    }
}

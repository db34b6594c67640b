/*
 * Media library event ids 0 to 7.
 */
namespace Module.MediaLibrary
{
    public enum MediaLibraryEvent
    {
        Event_ShowDetail = 0,                   //详情
        Event_DetailFullScreen = 1,             //详情全屏
        Event_DeleteMediaUI = 2,                //删除单个媒体
        /// <summary>
        /// Event_DeleteMediaUI (2) and Event_DeleteMedia (3) share a trailing comment but are
        /// distinct ids.
        /// </summary>
        Event_DeleteMedia = 3,                  //删除单个媒体
        Event_ShowMulDeleteUI = 4,              //显示批量删除按钮
        Event_UpdateMulDelSelectNum = 5,        //更新批量删除数量
        Event_ShareMedia = 6,                   //分享媒体
        Event_LoadMedia = 7                     //加载媒体
    }
}

/*
 * Draws movement trails for tracked transforms through a singleton. StartDrawPath adds a "trail"
 * child with a TrailRenderer and records it in that transform's PathInfo. StopDrawPath moves the
 * child under the drawer so it stays visible and frees the name for a new segment. ClearPath
 * destroys the live trail and all recorded segments and forgets the transform. SetColorRGB stores
 * a colour for later trails and recolours the live one.
 */
using System.Collections.Generic;
using UnityEngine;
using Base.TOOL;

public class PathDrawer : U3DSingleton<PathDrawer>
{
    #region Module

    /// <summary>
    /// One entry per tracked transform, created by StartDrawPath or SetColorRGB and removed by
    /// ClearPath.
    /// </summary>
    private Dictionary<Transform, PathInfo> pathDict = new Dictionary<Transform, PathInfo>();

    public class PathInfo
    {
        public Transform tran;
        /// <summary>
        /// Every trail object created for this transform, including ones already detached by
        /// StopDrawPath.
        /// </summary>
        public List<GameObject> pathList = new List<GameObject>();
        public Color color = Color.red;
    }
    #endregion

    public Material defaultMat;

    #region Interface
    //开始渲染飞行器轨迹
    public void StartDrawPath(Transform tran)
    {
        // Only one live trail is allowed per transform, so a repeated start does nothing.
        if (tran.Find("trail") != null)
            return;

        PathInfo path;
        if (pathDict.ContainsKey(tran))
        {
            path = pathDict[tran];
        }
        else
        {
            path = new PathInfo();
            path.tran = tran;
            pathDict.Add(tran, path);
        }

        GameObject routeObj = new GameObject("trail");
        routeObj.transform.parent = tran;
        routeObj.transform.localPosition = Vector3.zero;
        
        TrailRenderer route = routeObj.AddComponent<TrailRenderer>();
        route.startWidth = 0.01f;
        route.endWidth = 0.01f;
        // A lifetime of 10,000,000 s (about 115 days) keeps every drawn point on screen.
        route.time = 10000000f;
        route.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        route.receiveShadows = false;
        //路径颜色
        route.startColor = path.color;
        route.endColor = path.color;
        route.material = defaultMat;

        path.pathList.Add(routeObj);
    }

    //停止渲染飞行器轨迹
    public void StopDrawPath(Transform tran)
    {
        // After the trail is reparented, the transform has no "trail" child, so the next
        // StartDrawPath begins a new segment.
        Transform tTran = tran.Find("trail");

        if (tTran == null)
            return;

        //脱离基类，在本类作用域内维持显示
        tTran.parent = transform;
    }


    //移除并销毁飞行器轨迹
    public void ClearPath(Transform tran)
    {
        // Untracked transforms are ignored, so this does nothing before any start or colour call.
        if (!pathDict.ContainsKey(tran))
            return;

        //当前路径
        Transform tTran = tran.Find("trail");

        if (tTran != null)
            Object.Destroy(tTran.gameObject);

        //历史路径
        PathInfo path = pathDict[tran];
        // Destroying stopped segments here also removes trails now parented to the drawer.
        if (path.pathList.Count > 0)
        {
            for (int i = 0; i < path.pathList.Count; i++)
            {
                Object.Destroy(path.pathList[i]);
            }
            path.pathList = new List<GameObject>();
        }
            
        pathDict.Remove(tran);
    }

    //飞行器路径颜色
    public void SetColorRGB(Transform tran, float r, float g, float b)
    {
        // A colour may be set before drawing starts; StartDrawPath then uses it for the new trail.
        if (!pathDict.ContainsKey(tran))
        {
            pathDict.Add(tran, new PathInfo());
        }

        var path = pathDict[tran];
        path.color = new Color(r, g, b, 1f);
        path.tran = tran;

        Transform tTran = tran.Find("trail");
        if (tTran == null)
            return;

        tTran.GetComponent<TrailRenderer>().startColor = path.color;
        tTran.GetComponent<TrailRenderer>().endColor = path.color;
    }

    #endregion
}

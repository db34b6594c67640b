/*
 * Resolves a GPS position to an area code, either synchronously or through a coroutine that
 * reports to a single callback. Both paths first test the point against the border polygons of the
 * last matched area. They then query a two-dimensional k-d tree of cities, loaded once from a
 * protobuf city list, for up to 100 neighbours, and test the point against each distinct
 * neighbour's own protobuf border file. A polygon hit gives that code as a polygon result; if none
 * of the first 30 distinct codes matches, the last neighbour in the result array gives a near-city
 * result. A successful polygon test caches that border model for later queries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using KdTree;
using BRIREREL.CountryCode;
using UnityEngine;
namespace BRIREREL.CountryCode
{
    public class BRIRERELAreaCodeGetter: MonoBehaviour  {
    /**
    * @brief 使用近邻城市的个数
    */
    private static int INT_NUM_OF_NEAR_CITY = 100;
    /// <summary>
    /// Upper bound on distinct area codes whose border files are read per query; reaching it ends
    /// the polygon search and falls back to the near-city result.
    /// </summary>
    private static int INT_NUM_OF_AREA = 30;
    /// <summary>
    /// Result type values passed to AreaCodeGetterResult: 0 when the point lay inside a border
    /// polygon, 1 when only the nearest city's code could be given.
    /// </summary>
    private static int RESULT_TYPE_POLYGON = 0;
    private static int RESULT_TYPE_NEAR_CITY = 1;
    private string mStreamingAssetsPath = "";
    private string mPersistentDataPath = "";

    /// <summary>
    /// City tree keyed by (longitude, negated latitude) in the integer form, with the area code as
    /// value; built lazily by readCityFileKD and kept for the lifetime of this component.
    /// </summary>
    private KdTree.KdTree<int, string> mKDTreeRef;
    /// <summary>
    /// Border model of the last area the point was found inside; only getIsInByGPSAndBorderLine
    /// sets it, on a hit, and both lookups test it first so repeated queries in the same area skip
    /// the tree and the file reads.
    /// </summary>
    private com.brirerel.pubmodule.areacode.wire.DJIACBorderLineModel mBorderLineRef;

    /// <summary>
    /// Single receiver for asynchronous results; adding replaces any earlier callback, and results
    /// produced while it is null are dropped.
    /// </summary>
    private Action<AreaCodeGetterResult> mGPSCountryCodeCallback;

    void Awake()
    {
        // Packed streaming assets can't be read as files on mobile, so there the copy that the first
        // start makes in persistent data is read.
        mStreamingAssetsPath = Application.isMobilePlatform ? Application.persistentDataPath : Application.streamingAssetsPath;
        mPersistentDataPath = Application.persistentDataPath;

        Debug.Log("CountryCode: mStreamingAssetsPath:" + Application.streamingAssetsPath);
        Debug.Log("CountryCode: mPersistentDataPath:" + Application.persistentDataPath);
    }

    /// <summary>
    /// Registers the receiver for GetAreaCodeByGPSAysn results, overwriting the previous one.
    /// </summary>
    public void AddFirmwareUpgradeCfgCallback(Action<AreaCodeGetterResult> action)
    {
        this.mGPSCountryCodeCallback = action;
    }
    public void RemoveFirmwareUpgradeCfgCallback()
    {
        this.mGPSCountryCodeCallback = null;
    }

    /// <summary>
    /// Converts both degree values with DJIACUtil.transGPS into the integer form that the tree and
    /// border files use, then starts the search as a coroutine; the result arrives only through the
    /// callback.
    /// </summary>
    public void GetAreaCodeByGPSAysn(float latitude, float longitude)
    {
        int num = DJIACUtil.transGPS(latitude);
        int num1 = DJIACUtil.transGPS(longitude);
        base.StartCoroutine(this.getAreaCodeByGPSAysn(num, num1));
    }

    private IEnumerator getAreaCodeByGPSAysn(int lat, int lng)
    {

        // Defers all work to the end of the current frame so the caller's frame finishes first.
        yield return new WaitForEndOfFrame();

        if (this.mBorderLineRef != null)
        {
            com.brirerel.pubmodule.areacode.wire.DJIACBorderLineModel mBorderLineRef = this.mBorderLineRef;
            if (mBorderLineRef != null && this.getIsInByGPSAndBorderLine(lat, lng, this.mBorderLineRef))
            {
                if (this.mGPSCountryCodeCallback != null)
                {
                    this.mGPSCountryCodeCallback(new AreaCodeGetterResult(RESULT_TYPE_POLYGON, mBorderLineRef.ac.ToUpper()));
                }
                yield break;
            }
        }
        KdTreeNode<int, string>[] resLevy;
        if (this.mKDTreeRef == null)
        {
            // Loading the city list also stores the tree in mKDTreeRef, so later calls skip this
            // read.
            string city = "city_list_w.txt";
            this.mKDTreeRef = this.readCityFileKD(city);
            if (this.mKDTreeRef == null)
            {
                yield break;
            }
        }

        // 5.根据GPS查询临近城市
        resLevy = this.mKDTreeRef.GetNearestNeighbours(new int[] { lng, -lat }, INT_NUM_OF_NEAR_CITY);
        if (resLevy == null)
        {
            yield break;
        }

        // 6.筛选并判断所点击地理位置是否在行政区内
        HashSet<string> set = new HashSet<string>();
        int acCount = 0;
        int num2 = resLevy.Length;
        if (num2 == 0)
        {
            yield break;
        }
        // The last array entry is kept as the fallback code for when no polygon contains the
        // point.
        string nearCityAC = resLevy[resLevy.Length - 1].Value;

        // Walks the neighbours from the end of the array toward the start; the set makes each area
        // code cost one border file read even when many cities share it.
        for (int i = num2 - 1; i >= 0; i--)
        {
            string cityAc = resLevy[i].Value;
            if (!set.Contains(cityAc))
            {
                set.Add(cityAc);
                string path = this.getBorderPathByAc(cityAc.ToLower());
                if (this.getIsInByGPSAndAc(lat, lng, path))
                {

                    if (this.mGPSCountryCodeCallback != null)
                    {
                        this.mGPSCountryCodeCallback(new AreaCodeGetterResult(RESULT_TYPE_POLYGON, cityAc.ToUpper()));
                    }

                    yield break;
                }
                int num = acCount;
                acCount = num + 1;
                if (acCount >= INT_NUM_OF_AREA)
                {
                    break;
                }
            }
            // Yields a frame after each neighbour, so at most one border file is read per frame.
            yield return new WaitForEndOfFrame();
        }
        // Reached after all neighbours, or after 30 distinct codes, without a hit; the callback
        // then gets the fallback code as a near-city result.
        if (nearCityAC != null)
        {
            if (this.mGPSCountryCodeCallback != null)
            {
                this.mGPSCountryCodeCallback(new AreaCodeGetterResult(RESULT_TYPE_NEAR_CITY, nearCityAC.ToUpper()));
            }
            yield break;
        }
    }

    /// <summary>
    /// Synchronous counterpart of GetAreaCodeByGPSAysn: same conversion and search, but it runs
    /// within this call and returns null when no tree, neighbour or code is available.
    /// </summary>
    public AreaCodeGetterResult getAreaCodeByGPS(float latitude, float longitude)
    {
        UnityEngine.Debug.Log("CountryCode:异步获取GPS国家码");
        int lat = DJIACUtil.transGPS(latitude);
        int lng = DJIACUtil.transGPS(longitude);
        return this.getAreaCodeByGPS(lat, lng);
    }

    private AreaCodeGetterResult getAreaCodeByGPS(int lat, int lng)
    {

        // 1. 据GPS判断是否在上次查询的国际区域之内
        if (this.mBorderLineRef != null)
        {
            com.brirerel.pubmodule.areacode.wire.DJIACBorderLineModel mBorderLineRef = this.mBorderLineRef;
            if (mBorderLineRef != null && this.getIsInByGPSAndBorderLine(lat, lng, this.mBorderLineRef))
            {
                return new AreaCodeGetterResult(RESULT_TYPE_POLYGON, mBorderLineRef.ac.ToUpper());
            }
        }

        // 2. 根据GPS查询临近城市
        KdTree.KdTree<int, string> kdTree;
        if (this.mKDTreeRef == null)
        {
            string city = "city_list_w.txt";
            // readCityFileKD also assigns mKDTreeRef, so the tree is cached on this path too.
            kdTree = this.readCityFileKD(city);
            if (kdTree == null)
            {
                return null;
            }
        }
        else
        {
            kdTree = this.mKDTreeRef;
        }

        // 4.筛选并判断所点击地理位置是否在行政区内
        HashSet<string> set = new HashSet<string>();
        int acCount = 0;
        // The try covers the whole neighbour search; any exception in it is swallowed and the
        // method falls through to return null.
        try
        {
            KdTreeNode<int, string>[] resLevy = kdTree.GetNearestNeighbours(new int[] { lng, -lat }, INT_NUM_OF_NEAR_CITY);
            if (resLevy == null)
            {
                return null;
            }

            int num2 = resLevy.Length;
            if (num2 == 0)
            {
                return null;
            }
            string nearCityAC = resLevy[resLevy.Length - 1].Value;

            for (int i = num2 - 1; i >= 0; i--)
            {
                string cityAc = resLevy[i].Value;
                if (!set.Contains(cityAc))
                {
                    set.Add(cityAc);
                    string path = this.getBorderPathByAc(cityAc.ToLower());
                    if (this.getIsInByGPSAndAc(lat, lng, path))
                    {
                        return new AreaCodeGetterResult(RESULT_TYPE_POLYGON, cityAc.ToUpper());
                    }
                    acCount++;
                    if (acCount >= INT_NUM_OF_AREA)
                    {
                        break;
                    }
                }
            }

            if (nearCityAC != null)
            {

                return new AreaCodeGetterResult(RESULT_TYPE_NEAR_CITY, nearCityAC.ToUpper());

            }
        }
        catch (System.Exception)
        {

        }


        return null;
    }

    /// <summary>
    /// Reads the protobuf city list from mStreamingAssetsPath + '/CountryCode/' + filePath and adds
    /// each city under key (lng, -lat) with its area code as value. A failed read is logged and
    /// still yields an empty tree; a city whose Add throws is logged and skipped. The tree is
    /// stored in mKDTreeRef before returning.
    /// </summary>
    private KdTree.KdTree<int, string> readCityFileKD(string filePath)
    {
        com.brirerel.pubmodule.areacode.wire.DJIACCityListModel context = null;
        KdTree.KdTree<int, string> kd;
        int num = 0;
        try
        {
            using (MemoryStream fileStream = new MemoryStream(File.ReadAllBytes(string.Format("{0}{1}{2}", this.mStreamingAssetsPath, "/CountryCode/", filePath))))
            {
                context = ProtoBuf.Serializer.Deserialize<com.brirerel.pubmodule.areacode.wire.DJIACCityListModel>(fileStream);
                UnityEngine.Debug.Log("CountryCode:" + context.CityList.Count);
            }
        }
        catch (Exception systemException1)
        {
            UnityEngine.Debug.Log("CountryCode:" + systemException1);
        }
        // Two dimensions with integer arithmetic, matching the int coordinates from transGPS.
        kd = new KdTree.KdTree<int, string>(2, new KdTree.Math.IntMath());
        if (context != null)
        {
            using (List<com.brirerel.pubmodule.areacode.wire.DJIACCityModel>.Enumerator enumerator = context.CityList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    com.brirerel.pubmodule.areacode.wire.DJIACCityModel cl = enumerator.Current;
                    num++;
                    try
                    {
                        kd.Add(new int[] { cl.lng, -cl.lat }, cl.ac);
                    }
                    catch (Exception systemException)
                    {
                        UnityEngine.Debug.Log(systemException);
                    }
                }
            }
        }
        this.mKDTreeRef = kd;
        return kd;
    }

    /// <summary>
    /// Checks run in order and the first match wins: mobile returns persistent data; Windows
    /// player, any editor and macOS player return the streaming-assets field; a later OSXEditor
    /// check returns the folder above Application.dataPath; anything else gets 'c:/'. Each result
    /// ends in a slash.
    /// </summary>
    public string DataPath
    {
        get
        {
            if (Application.isMobilePlatform)
            {
                return mPersistentDataPath + "/";
            }
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {

                return mStreamingAssetsPath + "/";
            }
            if (Application.isEditor)
            {

                return mStreamingAssetsPath + "/";
            }
            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                return mStreamingAssetsPath + "/";
            }
            if (Application.platform == RuntimePlatform.OSXEditor)
            {
                int splitIndex = Application.dataPath.LastIndexOf('/');
                return Application.dataPath.Substring(0, splitIndex + 1);
            }
            return "c:/";
        }
    }

    /// <summary>
    /// Builds the border file path for a lower-cased code; for example, ac 'ab' gives
    /// mStreamingAssetsPath + '/CountryCode/ac/ab_w.txt'.
    /// </summary>
    private string getBorderPathByAc(string ac)
    {
        return string.Format(this.mStreamingAssetsPath + "/CountryCode/ac/{0}_w.txt", ac);
    }

    /// <summary>
    /// Loads one area's protobuf border model and tests the point against it; a missing or
    /// unreadable file is logged and leaves the model null, which the test treats as outside.
    /// </summary>
    private bool getIsInByGPSAndAc(int latitude, int longitude, string path)
    {
        com.brirerel.pubmodule.areacode.wire.DJIACBorderLineModel model = null;
        try
        {
            using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(path)))
            {
                model = ProtoBuf.Serializer.Deserialize<com.brirerel.pubmodule.areacode.wire.DJIACBorderLineModel>(stream);
                UnityEngine.Debug.Log("CountryCode:" + model.polygonList.Count);
            }
        }
        catch (Exception systemException1)
        {
            UnityEngine.Debug.Log("CountryCode:" + systemException1);
        }
        return this.getIsInByGPSAndBorderLine(latitude, longitude, model);
    }
    /// <summary>
    /// True when the point lies in any polygon of the model; on the first hit the model becomes
    /// mBorderLineRef, so this call changes what later lookups test first.
    /// </summary>
    private bool getIsInByGPSAndBorderLine(int latitude, int longitude, com.brirerel.pubmodule.areacode.wire.DJIACBorderLineModel borderLineModel)
    {
        if (borderLineModel == null)
        {
            return false;
        }
        List<com.brirerel.pubmodule.areacode.wire.DJIACPolygonList> polygonList = borderLineModel.polygonList;
        if (borderLineModel.polygonList != null)
        {
            using (List<com.brirerel.pubmodule.areacode.wire.DJIACPolygonList>.Enumerator enumerator = polygonList.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    List<com.brirerel.pubmodule.areacode.wire.DJIACLatLngPair> pointList = enumerator.Current.pointList;
                    if (this.pointInPolygon(pointList, latitude, longitude))
                    {
                        this.mBorderLineRef = borderLineModel;
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Even-odd ray test in the integer lat/lng plane: for each edge from point i2 to point i whose
    /// longitudes straddle lng, the latitude where the edge crosses that longitude is interpolated,
    /// and each crossing below lat flips the flag. For a square with corners at lat 0/10 and lng
    /// 0/10 and the point (5,5), the edges along lat 0 and lat 10 straddle lng 5 and cross at 0 and
    /// 10; only 0 is below 5, so one flip gives inside.
    /// </summary>
    private bool pointInPolygon(List<com.brirerel.pubmodule.areacode.wire.DJIACLatLngPair> list, int lat, int lng)
    {
        int length = list.Count;
        int i;
        int i2 = length - 1;
        bool flag = false;
        for (i = 0; i < length; i++)
        {
            com.brirerel.pubmodule.areacode.wire.DJIACLatLngPair pair = list[i];
            com.brirerel.pubmodule.areacode.wire.DJIACLatLngPair pair2 = list[i2];
            int lat1 = pair.lat;
            int lng1 = pair.lng;
            int lat2 = pair2.lat;
            int lng2 = pair2.lng;
            // Half-open test, with one endpoint strictly below lng and the other at or above it: a
            // vertex lying exactly on the ray's longitude counts once, and lng1 differs from lng2,
            // which keeps the division defined.
            if ((lng1 < lng && lng2 >= lng) || (lng2 < lng && lng1 >= lng))
            {
                // If both endpoints lie above lat, the crossing cannot be below it, so the
                // interpolation is skipped.
                if (((lat1 <= lat || lat2 <= lat) && ((lat1 + (double)(lng - lng1) / (lng2 - lng1) * (lat2 - lat1)) < lat)))
                {
                    flag = !flag;
                }
            }
            i2 = i;
        }
        return flag;
    }
    }
}

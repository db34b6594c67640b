/*
 * Draws a four-sided outline from corner points sent by the perception marker listener. Each child
 * RectTransform is one edge, placed at a corner, stretched to the next corner and rotated toward
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BRIREREL;
using Base.TOOL;

namespace Module.InnerTools.View
{
    public class ViewDrawMark : U3DSingleton<ViewDrawMark>
    {
        List<Vector2> points = new List<Vector2>();
        List<RectTransform> mEdges = new List<RectTransform>();
        private void Start()
        {
            // There is one point slot per child. The callback writes points[0] to points[3], so at
            // least four children are needed, and the last edge closes back to points[0].
            for (int i = 0; i < transform.childCount; i++)
            {
                mEdges.Add(transform.GetChild(i).GetComponent<RectTransform>());
                points.Add(Vector2.zero);
            }

            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELPerceptionMarkerResult, this, result =>
            {
                if (result.Succeeded)
                {
                    BRIRERELPerceptionMarkerResultParamValue value = result.Value as BRIRERELPerceptionMarkerResultParamValue;
                    // Both axes scale by 1.5 (1920/1280 and 1080/720), so a point at (640, 360)
                    // becomes (960, 540).
                    points[0] = new Vector2(value.point1.x * 1920 / 1280f, value.point1.y * 1080 / 720f);
                    points[1] = new Vector2(value.point2.x * 1920 / 1280f, value.point2.y * 1080 / 720f);
                    points[2] = new Vector2(value.point3.x * 1920 / 1280f, value.point3.y * 1080 / 720f);
                    points[3] = new Vector2(value.point4.x * 1920 / 1280f, value.point4.y * 1080 / 720f);

                    for (int i = 0; i < mEdges.Count; i++)
                    {
                        Vector2 curStart = points[i];
                        Vector2 curEnd = i == points.Count - 1 ? points[0] : points[i + 1];

                        // Anchored y grows upward, so negating y places larger source y values
                        // lower on screen.
                        curStart.y *= -1;
                        curEnd.y *= -1;

                        mEdges[i].anchoredPosition = curStart;
                        // Width is the edge length and height a fixed thickness of 5; the rotation
                        // below turns the edge from curStart toward curEnd.
                        mEdges[i].sizeDelta = new Vector2(Vector2.Distance(curStart, curEnd), 5);

                        // The angle is measured from the +x axis, which equals -Vector2.left, to
                        // the edge direction.
                        float deltaRot = MathHelpers.AngleSigned(-Vector2.left, curEnd - curStart);
                        mEdges[i].eulerAngles = new Vector3(0, 0, deltaRot);
                    }
                }
            }, true);
        }
        private void OnDestroy()
        {
            BRIRERELCommandController.Instance().StopListening(this);
        }
    }
}

/*
 * Tints a UI graphic's mesh with a two-colour gradient. ModifyMesh reads the triangle vertex
 * stream and walks it in groups of six. It multiplies each vertex colour by StartColor, EndColor
 * or their midpoint, chosen by the vertex's place in the group and by Type, then rebuilds the mesh
 * from the changed list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    /// <summary>
    /// 渐变效果
    /// </summary>
    [AddComponentMenu("UI/Effects/Gradient")]
    public class Gradient : BaseMeshEffect
    {
        public GradientType Type = GradientType.Vertical;//方向  
        public Color32 StartColor = Color.white; //顶部颜色  
        public Color32 EndColor = Color.black; //底部颜色  

        /// <summary>  
        /// 修改网格  
        /// </summary>  
        /// <param name="helper"></param>  
        public override void ModifyMesh(VertexHelper helper)
        {
            // Skips all work when the effect is inactive or the mesh has no vertices, leaving the
            // mesh as it is.
            if (!IsActive() || helper.currentVertCount == 0)
                return;
            List<UIVertex> vetexs = new List<UIVertex>();
            helper.GetUIVertexStream(vetexs); //获取网格信息
            // Halfway colour used by the diagonal types. With the white and black defaults it is
            // grey (0.5, 0.5, 0.5, 1).
            Color middle= Color.Lerp(StartColor, EndColor, 0.5f);
            switch (Type)
            {
                case GradientType.Vertical://垂直方向

                    // Every Type gives positions i and i+5 one shared colour, and i+2 and i+3
                    // another. A trailing group shorter than six is left untouched: with 14
                    // vertices, groups start at 0 and 6, and at 12 only two remain, so the loop
                    // stops.
                    for (int i = 0; i < vetexs.Count; i += 6)
                    {
                        if (vetexs.Count - i < 6)
                            break;
                        ChangeColor(ref vetexs, i, StartColor);
                        ChangeColor(ref vetexs, i + 1, StartColor);

                        ChangeColor(ref vetexs, i + 2, EndColor);
                        ChangeColor(ref vetexs, i + 3, EndColor);
                        ChangeColor(ref vetexs, i + 4, EndColor);
                        ChangeColor(ref vetexs, i + 5, StartColor);

                    }
                    break;
                case GradientType.Horizontal://水平方向

                    for (int i = 0; i < vetexs.Count; i += 6)
                    {
                        if (vetexs.Count - i < 6)
                            break;
                        ChangeColor(ref vetexs, i, EndColor);
                        ChangeColor(ref vetexs, i + 1, StartColor);

                        ChangeColor(ref vetexs, i + 2, StartColor);
                        ChangeColor(ref vetexs, i + 3, StartColor);
                        ChangeColor(ref vetexs, i + 4, EndColor);
                        ChangeColor(ref vetexs, i + 5, EndColor);

                    }
                    break;
                case GradientType.LeftBank://左上
                    for (int i = 0; i < vetexs.Count; i += 6)
                    {
                        if (vetexs.Count - i < 6)
                            break;
                        ChangeColor(ref vetexs, i, StartColor);
                        ChangeColor(ref vetexs, i + 1, middle);

                        ChangeColor(ref vetexs, i + 2, EndColor);
                        ChangeColor(ref vetexs, i + 3, EndColor);
                        ChangeColor(ref vetexs, i + 4, middle);
                        ChangeColor(ref vetexs, i + 5, StartColor);

                    }
                    break;
                case GradientType.RightBank://右上
                    for (int i = 0; i < vetexs.Count; i += 6)
                    {
                        if (vetexs.Count - i < 6)
                            break;
                        ChangeColor(ref vetexs, i, middle);
                        ChangeColor(ref vetexs, i + 1, StartColor);

                        ChangeColor(ref vetexs, i + 2, middle);
                        ChangeColor(ref vetexs, i + 3, middle);
                        ChangeColor(ref vetexs, i + 4, EndColor);
                        ChangeColor(ref vetexs, i + 5, middle);

                    }
                    break;
                // An unknown Type changes no colours, but the mesh is still cleared and rebuilt
                // from the same stream.
                default:
                    break;
            }
            // Clear drops the old vertices and indices, so the stream added next replaces the mesh
            // instead of adding to it.
            helper.Clear();
            helper.AddUIVertexTriangleStream(vetexs);
        }


        /// <summary>  
        /// 设定顶点颜色  
        /// </summary>  
        /// <param name="verList"></param>  
        /// <param name="index"></param>  
        /// <param name="color"></param>  
        private static void ChangeColor(ref List<UIVertex> verList, int index, Color color)
        {
            // UIVertex is a struct, so the copy is changed and then written back into the list.
            // The colour is multiplied, not replaced: a white vertex takes the gradient colour
            // exactly, while red (1, 0, 0, 1) times the grey midpoint becomes (0.5, 0, 0, 1).
            UIVertex vertex = verList[index];
            vertex.color = (Color32)((Color)vertex.color * color);
            verList[index] = vertex;
        }
    }

}

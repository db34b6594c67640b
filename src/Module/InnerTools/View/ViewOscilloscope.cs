/*
 * Draws live traces, one line per channel name, fed by ITEventID_Oscillosco events that are
 * registered in Awake and unregistered in OnDestroy. The event handler unpacks the arguments, and
 * ShowOscilloscope creates a channel by cloning the Container/DrawLine template on first use. Each
 * Oscilloscope then shifts its points left and appends the new value at the right edge.
 */
using System.Collections.Generic;
using Base.TOOL;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace Module.InnerTools.View
{
    public class ViewOscilloscope : U3DSingleton<ViewOscilloscope>
    {
        private Dictionary<string, Oscilloscope> m_Oscilloscopes = new Dictionary<string, Oscilloscope>();
        
        private void Awake()
        {
            #region register event
            COMMON.EventMachine.Register(InnerToolsEventID.ITEventID_Oscillosco, OnShowOscilloscope);
            #endregion
        }

        private void OnDestroy()
        {
            #region unregister event
            COMMON.EventMachine.Unregister(InnerToolsEventID.ITEventID_Oscillosco, OnShowOscilloscope);
            #endregion
        }

        private void OnShowOscilloscope(params object[] args)
        {
            // Accepted argument layouts are (name, value), (name, value, maxnum) and (name, value,
            // maxnum, color), so the count stays at index 2 when a color is given. Other lengths
            // are ignored. The casts unbox, so value must be a boxed float and maxnum a boxed int;
            // a boxed double or int passed as value throws InvalidCastException.
            switch (args.Length)
            {
                case 2:ShowOscilloscope((string) args[0],(float)args[1],Color.blue,512); break;
                case 3:ShowOscilloscope((string) args[0],(float)args[1],Color.blue,(int)args[2]); break;
                case 4:ShowOscilloscope((string) args[0],(float)args[1],(Color)args[3],(int)args[2]); break;
            }
        }

        private void ShowOscilloscope(string name, float value,Color col,int maxnum)
        {
            // Color and maxnum take effect only when a channel is first created; later calls with
            // the same name keep the original ones.
            if(!m_Oscilloscopes.ContainsKey(name)) m_Oscilloscopes[name] =  new Oscilloscope(CreateOscilloscope(name),col,maxnum);
            m_Oscilloscopes[name].PushValue(value);
        }
        
        private UILineRenderer CreateOscilloscope(string name)
        {
            Transform line = transform.Find("Container/DrawLine");
            GameObject lc = GameObject.Instantiate(line.gameObject,line.parent);
            lc.name = name;
            lc.SetActive(true);
            return lc.GetComponent<UILineRenderer>();
        }
        
        private class Oscilloscope
        {
            public List<Vector2> _Points = new List<Vector2>();
            public int _MaxNum;
            public UILineRenderer _Line;
            /// <summary>
            /// The rect size is captured once in the constructor, so later resizing of the line
            /// does not change the point spacing or the midline.
            /// </summary>
            private Vector2 _Size;
            public Oscilloscope(UILineRenderer line,Color col,int maxnum)
            {
                _Line = line;
                _Line.color = col;
                _Size.x = _Line.rectTransform.rect.width;
                _Size.y = _Line.rectTransform.rect.height;
                _MaxNum = maxnum;
            }

            /// <summary>
            /// Shifts every point left by width/maxnum, appends the new point at the right edge
            /// with the value offset by half the height so that 0 sits on the midline, then drops
            /// the oldest point beyond maxnum. Example: width 512 and maxnum 512 give a step of 1,
            /// so after three pushes the x values are 510, 511 and 512.
            /// </summary>
            public void PushValue(float value)
            {
                for (int i = 0; i < _Points.Count; i++)
                {
                    float x = _Points[i].x - _Size.x/_MaxNum;
                    float y = _Points[i].y;
                    _Points[i] = new Vector2(x, y);
                }
                
                _Points.Add(new Vector2(_Size.x, value + _Size.y * 0.5f));

                // The count can exceed maxnum by at most one here, so a single RemoveAt keeps the
                // list at maxnum points.
                if (_Points.Count > _MaxNum)
                {
                    _Points.RemoveAt(0);
                }
                // The whole list is copied into a new array on each push and assigned to Points.
                _Line.Points = _Points.ToArray();
            }
        }
    }
}

/*
 * Reads the gimbal attitude from the simulator or the real controller and turns it into a vertical
 * scale on this object. The listener stores the latest angle, and Update eases toward it before
 * mapping it through fixed angle bands.
 */
using UnityEngine;

using Base.CONTROL;
using BRIREREL;
using COMMON;

public class skill_Angle : MonoBehaviour {

    private IControl mController;
    private IControl Controller
    {
        get
        {
            if (mController == null)
            {
                // The connection mode is chosen by GlobeValue.IsSimulator on first access and then
                // cached.
                mController = ControllerFactory.GetControl(GlobeValue.IsSimulator ? ConnectMode.UnReal : ConnectMode.Real);
            }
            return mController;
        }
    }
    float angle = -20;
    /// <summary>
    /// −100 marks that no frame has run yet, so the first Update snaps straight to the current
    /// angle.
    /// </summary>
    float currangle = -100;

    void Awake()
    {
        if (Controller != null)
        {
            // The same handler gets the current value and then every later change.
            Controller.PullValue(BRIRERELKeys.BRIRERELGimbalAttitude, OnGimbleAttitudeChange);
            Controller.AddListener(BRIRERELKeys.BRIRERELGimbalAttitude, OnGimbleAttitudeChange, this);
        }
    }

    void OnDestroy()
    {
        if (Controller != null)
        {
            Controller.RemoveListener(BRIRERELKeys.BRIRERELGimbalAttitude, OnGimbleAttitudeChange, this);
        }
    }

    void Update()
    {
        if (currangle == -100f)
        {
            currangle = angle;
        }
        else
        {
            // The easing factor is deltaTime·20; at 60 fps that closes about a third of the gap
            // each frame.
            currangle = Mathf.Lerp(currangle, angle, Time.deltaTime * 20);
        }

        // Bands: above 30 the object is hidden; from 30 to 0 the height grows from 0 to 0.3 (15 →
        // 0.15); from 0 to −20 it is 0.3 + 0.3·(−angle/30) (−15 → 0.45); below that it is fixed at
        // 0.5.
        if (currangle>30)
        {
            transform.localScale = Vector3.zero;
        }
        else if (currangle<=30 && currangle>0)
        {
            float per = currangle / 30;
            transform.localScale = new Vector3(1, Mathf.Lerp(0.3f, 0, per), 0);
        }
        else if (currangle <=0 && currangle > - 20)
        {
            float per = -currangle / 30;
            transform.localScale = new Vector3(1, Mathf.Lerp(0.3f, 0.6f, per), 0);
        }
        else
        {
            transform.localScale = new Vector3(1, 0.5f, 0);
        }
    }

    void OnGimbleAttitudeChange(params object[] args)
    {
        // The first argument must be a boxed float, otherwise this cast throws.
        angle = (float)args[0];
    }
}

/*
 * Holds one set of feature controllers for the scene. Awake records the instance and creates the
 * activation, local album, native, firmware upgrade and DSP receive controllers with new, and the
 * getters hand them out. The connection controller is looked up from its own component singleton
 * on each call.
 */
using UnityEngine;

namespace BRIREREL
{
    
public class BRIRERELControllerManager : MonoBehaviour
{
    private static BRIRERELControllerManager mInstance;
    
    // 各类功能Controller
    private BRIRERELLocalAlbumController mLocalAlbumController;
    private BRIRERELActivationController mActivationController;
    private BRIRERELNativeController mNativeController;
    private BRIRERELFirmwareUpgradeController mFirmwareUpgradeController;
    private BRIRERELDspReceiveController mDspReceiveController;

    public static BRIRERELControllerManager Instance()
    {
        return mInstance;
    }

    void Awake()
    {
        // Instance() and every getter return null until this runs.
        mInstance = this;
        mActivationController = new BRIRERELActivationController();
        mLocalAlbumController = new BRIRERELLocalAlbumController();
        mNativeController = new BRIRERELNativeController();
        mFirmwareUpgradeController = new BRIRERELFirmwareUpgradeController();
        mDspReceiveController = new BRIRERELDspReceiveController();
    }

    void OnDestroy()
    {
        // Only the activation controller gets an explicit Destroy call.
        mActivationController.Destroy();
    }

    /// <summary>
    /// May return null if no connection controller has run Awake yet.
    /// </summary>
    public BRIRERELConnectionController GetConnectionController()
    {
        return BRIRERELConnectionController.Instance();
    }

    public BRIRERELLocalAlbumController GetLocalAlbumController()
    {
        return mLocalAlbumController;
    }

    public BRIRERELActivationController GetActivationController()
    {
        return mActivationController;
    }

    public BRIRERELNativeController GetNativeController()
    {
        return mNativeController;
    }

    public BRIRERELFirmwareUpgradeController GetFirmwareController()
    {
        return mFirmwareUpgradeController;
    }

    public BRIRERELDspReceiveController GetDspReceiveController()
    {
        return mDspReceiveController;
    }
}
    
}

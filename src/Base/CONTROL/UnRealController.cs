namespace Base.CONTROL
{
    /// <summary>
    /// The simulator's controller: it drives a VirtualRobot in the simulator scene instead of the
    /// robot over the bridge. The program never runs the simulator (GlobeValue.IsSimulator is never
    /// set and ControllerFactory hands out no controller for ConnectMode.UnReal), so only what its
    /// callers use is written and no instance is made.
    /// </summary>
    public abstract class UnRealController : IControl
    {
        protected VirtualRobot mVirtualRobot;

        public VirtualRobot GetVirtualRobot()
        {
            return mVirtualRobot;
        }
    }
}

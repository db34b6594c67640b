/*
 * Cross-activation event ids: a send at 0 and its result at 1.
 */
namespace Module.RobotFactory.System
{
    public enum FactoryEventID
    {
        Event_SendCrossActivate = 0,
        Event_CrossActivateResult = 1
    }
}

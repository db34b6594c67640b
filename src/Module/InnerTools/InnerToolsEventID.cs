/*
 * A single inner-tools event id, 0.
 */
namespace Module.InnerTools
{
    public enum InnerToolsEventID
    {
        ITEventID_Oscillosco = 0
    }
}

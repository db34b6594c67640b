namespace UnityEngine.UI
{
    /// <summary>
    /// The direction of the Gradient effect's blend: top to bottom, left to right, or corner to
    /// corner from the upper left or upper right.
    /// </summary>
    public enum GradientType
    {
        Vertical,
        Horizontal,
        LeftBank,
        RightBank
    }
}

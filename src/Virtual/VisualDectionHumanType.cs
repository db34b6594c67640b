namespace Virtual
{
    /// <summary>
    /// What the page asks the robot to detect ("type" of event/dection); any other number means
    /// poses.
    /// </summary>
    public enum VisualDectionHumanType
    {
        Face = 0,
        Human = 1,
        Pose = 2
    }
}

namespace KdTree
{
    /// <summary>
    /// Describes how to handle adding a point that already exists in the KdTree.
    /// </summary>
    public enum AddDuplicateBehavior
    {
        /// <summary>
        /// Ignore the added point. Leaves old point unchanged.
        /// </summary>
        Skip,

        /// <summary>
        /// Throw an exception stating that a duplicate node has been added into the search tree.
        /// </summary>
        Error,

        /// <summary>
        /// Replace the old point's value with the new value.
        /// </summary>
        Update
    }
}

namespace COMMON
{
    /// <summary>
    /// The root of the runtime data tree that modules share while they run (e.g. "BattleData",
    /// "SinglePlayerModul"). Paths are given as key parts: FindChild("BattleData", "HostInfo").
    /// </summary>
    public static class DataPool
    {
        private static readonly Data mRoot = new Data("DataPool", null);

        public static Data CreateChildData(string key, object value)
        {
            return mRoot.CreatChildData(key, value);
        }

        public static Data FindChild(params string[] keys)
        {
            return mRoot.FindChild(keys);
        }

        public static void DeleteChild(string key)
        {
            mRoot.DeleteChildData(key);
        }

        /// <summary>
        /// Removes the node from wherever it sits in the tree.
        /// </summary>
        public static void DeleteChild(Data data)
        {
            if (data != null && data.Parent != null)
            {
                data.Parent.DeleteChildData(data.Key);
            }
        }
    }
}

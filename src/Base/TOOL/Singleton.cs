namespace Base.TOOL
{
    /// <summary>
    /// One shared instance of T, made on first use. Instance and It are the same object.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T mInstance;
        private static readonly object mLock = new object();

        public static T Instance
        {
            get
            {
                if (mInstance == null)
                {
                    lock (mLock)
                    {
                        if (mInstance == null)
                        {
                            mInstance = new T();
                        }
                    }
                }
                return mInstance;
            }
        }

        public static T It
        {
            get { return Instance; }
        }
    }
}

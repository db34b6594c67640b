using Base.TOOL;

namespace COMMON
{
    /// <summary>
    /// A node of the runtime data tree (see DataPool): a key, a value, child nodes and listeners
    /// that get the new value whenever Value is set.
    /// </summary>
    public class Data : BaseData<Data>
    {
        public Data()
        {
        }

        public Data(string key, object value)
        {
            Key = key;
            Value = value;
        }
    }
}

/*
 * Describes a keyed node read as a typed value, whose value callbacks are started, stopped singly,
 * or stopped together.
 */
using Firebase.Crashlytics;

namespace Base.TOOL {
    public delegate void DataCallback(object value);
    public interface IDataNode {
        T GetValue<T>();
        string GetKey();
        void StartListener(DataCallback callback);
        void StopListener(DataCallback callback);
        void StopAllListener();
    }
}

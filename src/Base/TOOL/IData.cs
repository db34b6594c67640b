/*
 * Describes a keyed tree node holding a value, a read-only path, and children it can find, create
 * or clear.
 */
using System.Collections.Generic;

namespace Base.TOOL{
    public interface IData<T>{
        string Key { get; set; }
        string Path { get; }
        object Value { get; set; }
        List<T> Children { get; }
        T FindChild(int index, params string[] keys);
        T CreatChildData(string key, object value);
        void ClearChildren();
    }
}

// Stand-in for the robot: the keys the robot knows (id, name, access, value type), read at run time from the app's key enum.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RobotStandIn
{
    /// <summary>
    /// One key: its protocol id (the event subtype), its name, what may be done with it and the
    /// param value type its Value is parsed into.
    /// </summary>
    public sealed class RobotKey
    {
        public const int AccessRead = 1;
        public const int AccessWrite = 2;
        public const int AccessAction = 4;

        public string Name { get; }
        public uint Id { get; }
        public int Access { get; }
        /// <summary>The param value type the app parses Value into (null when unknown).</summary>
        public Type DataType { get; }

        public RobotKey(string name, uint id, int access, Type dataType)
        {
            Name = name;
            Id = id;
            Access = access;
            DataType = dataType;
        }

        public bool CanRead { get { return (Access & AccessRead) != 0; } }
        public bool CanWrite { get { return (Access & AccessWrite) != 0; } }
        public bool IsAction { get { return (Access & AccessAction) != 0; } }

        /// <summary>A link state the bridge answers even while the robot is not connected.</summary>
        public bool IsLinkState { get { return Name.EndsWith("Connection", StringComparison.Ordinal); } }

        /// <summary>A void action: no Value type.</summary>
        public bool IsVoid { get { return DataType == typeof(void); } }

        /// <summary>
        /// A single-value param type (bool, long, float, string): its JSON is {"value": x}.
        /// </summary>
        public bool IsSingleValue
        {
            get
            {
                if (DataType == null)
                {
                    return false;
                }
                switch (DataType.Name)
                {
                    case "BRIRERELBoolParamValue":
                    case "BRIRERELLongParamValue":
                    case "BRIRERELFloatParamValue":
                    case "BRIRERELStringParamValue":
                        return true;
                }
                return DataType.GetMember("value", BindingFlags.Public | BindingFlags.Instance).Length > 0;
            }
        }

        public override string ToString()
        {
            return Name + " (0x" + Id.ToString("X8") + ")";
        }
    }

    /// <summary>
    /// The robot's key table. The keys are the app's: the enum named BRIRERELKeys whose members carry
    /// a KeyProperty attribute (Value = id, DataType, AccessType). It is found among the loaded
    /// assemblies the first time it is needed (the bridge's calls come from the assembly that holds
    /// it), or set with Robot.UseKeys.
    /// </summary>
    internal sealed class KeyCatalog
    {
        private const string KeysEnumName = "BRIRERELKeys";
        private const string KeysEnumFullName = "BRIREREL.BRIRERELKeys";

        private static readonly object sSync = new object();
        private static KeyCatalog sCurrent;
        private static Type sExplicitEnum;

        private readonly Dictionary<uint, RobotKey> mById = new Dictionary<uint, RobotKey>();
        private readonly Dictionary<string, RobotKey> mByName = new Dictionary<string, RobotKey>(StringComparer.Ordinal);

        public Type Source { get; }

        private KeyCatalog(Type keysEnum)
        {
            Source = keysEnum;
            foreach (FieldInfo field in keysEnum.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                object attribute = FindKeyProperty(field);
                if (attribute == null)
                {
                    continue;
                }
                Type attributeType = attribute.GetType();
                uint id = Convert.ToUInt32(attributeType.GetProperty("Value").GetValue(attribute));
                Type dataType = attributeType.GetProperty("DataType").GetValue(attribute) as Type;
                int access = Convert.ToInt32(attributeType.GetProperty("AccessType").GetValue(attribute));
                var key = new RobotKey(field.Name, id, access, dataType);
                if (!mById.ContainsKey(id))
                {
                    mById.Add(id, key);
                }
                mByName[field.Name] = key;
            }
        }

        /// <summary>The catalog, or null while no key enum is loaded.</summary>
        public static KeyCatalog Current
        {
            get
            {
                lock (sSync)
                {
                    if (sCurrent == null)
                    {
                        Type keysEnum = sExplicitEnum ?? FindKeysEnum();
                        if (keysEnum != null)
                        {
                            sCurrent = new KeyCatalog(keysEnum);
                        }
                    }
                    return sCurrent;
                }
            }
        }

        public static void Use(Type keysEnum)
        {
            if (keysEnum == null || !keysEnum.IsEnum)
            {
                throw new ArgumentException("Robot.UseKeys needs the key enum type", "keysEnum");
            }
            lock (sSync)
            {
                sExplicitEnum = keysEnum;
                sCurrent = new KeyCatalog(keysEnum);
            }
        }

        public RobotKey ById(uint id)
        {
            RobotKey key;
            return mById.TryGetValue(id, out key) ? key : null;
        }

        public RobotKey ByName(string name)
        {
            RobotKey key;
            return name != null && mByName.TryGetValue(name, out key) ? key : null;
        }

        public int Count
        {
            get { return mByName.Count; }
        }

        private static object FindKeyProperty(FieldInfo field)
        {
            foreach (object attribute in field.GetCustomAttributes(false))
            {
                if (attribute.GetType().Name == "KeyPropertyAttribute")
                {
                    return attribute;
                }
            }
            return null;
        }

        private static Type FindKeysEnum()
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in assemblies)
            {
                Type type = SafeGetType(assembly, KeysEnumFullName);
                if (IsKeysEnum(type))
                {
                    return type;
                }
            }
            foreach (Assembly assembly in assemblies)
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (Type type in types)
                {
                    if (type != null && type.Name == KeysEnumName && IsKeysEnum(type))
                    {
                        return type;
                    }
                }
            }
            return null;
        }

        private static Type SafeGetType(Assembly assembly, string fullName)
        {
            try
            {
                return assembly.GetType(fullName, false);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static bool IsKeysEnum(Type type)
        {
            if (type == null || !type.IsEnum)
            {
                return false;
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (FindKeyProperty(field) != null)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

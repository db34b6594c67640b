// Stand-in for the Unity engine: GameObject, Component and Behaviour.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>The object a component is being constructed for (read by Component's constructor).</summary>
        [ThreadStatic] internal static GameObject sOwnerUnderConstruction;

        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mIsAsset;        // a prefab asset or a copy being built: not in the scene, no life cycle
        internal bool mPlaceholder;    // made from a placeholder: Find and GetComponent fill in what is missing

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            mIsAsset = asset;
            sOwnerUnderConstruction = this;
            // Every object gets a RectTransform here; in Unity a new GameObject gets a plain
            // Transform, and RectTransform is only for UI objects.
            transform = new RectTransform();
            mComponents.Add(transform);
            if (!asset)
            {
                EngineLoop.AddSceneObject(this);
            }
        }

        public Transform transform { get; }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string is taken as a tag here; in Unity setting a tag that is not defined in the
        /// project throws.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return mActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return mActiveSelf && !mDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf != value)
            {
                mActiveSelf = value;
                LifeCycle.RefreshTree(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && !needed.IsAbstract && FindComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            return AddComponentOnly(type);
        }

        /// <summary>Adds the component without its [RequireComponent] companions.</summary>
        internal Component AddComponentOnly(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return transform;
            }
            sOwnerUnderConstruction = this;
            var c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;   // again, in case a field initializer made another object meanwhile
            Cloner.FillSerializedDefaults(c);
            mComponents.Add(c);
            if (c is MonoBehaviour mb)
            {
                LifeCycle.Register(mb);
            }
            return c;
        }

        internal Component FindComponent(Type type)
        {
            return mComponents.FirstOrDefault(type.IsInstanceOfType);
        }

        /// <summary>On placeholder content a missing concrete component is added on request.</summary>
        internal Component FindOrFill(Type type)
        {
            Component c = FindComponent(type);
            // Unity's GetComponent gives null for a missing component; here an object marked as
            // placeholder gets the component added instead, with its [RequireComponent]
            // companions.
            if (c == null && mPlaceholder && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type))
            {
                c = AddComponent(type);
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            return FindOrFill(type);
        }

        public T GetComponent<T>()
        {
            return (T)(object)FindOrFill(typeof(T));
        }

        public T[] GetComponents<T>()
        {
            return mComponents.OfType<T>().ToArray();
        }

        /// <summary>On placeholder content a missing component is made on the child named after its type, as Find makes a missing child.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T found = Descendants(includeInactive).SelectMany(g => g.mComponents.OfType<T>()).FirstOrDefault();
            // Unity gives null when no descendant has the component; on placeholder content this
            // finds or makes a child named after the type and adds the component there.
            return found != null || !mPlaceholder ? found : transform.FindChild(typeof(T).Name, true).GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Descendants(includeInactive).SelectMany(g => g.mComponents.OfType<T>()).ToArray();
        }

        /// <summary>Calls the method of that name on each of the object's behaviours that has it, as SendMessage does.</summary>
        internal void SendToBehaviours(string method, params object[] args)
        {
            foreach (MonoBehaviour mb in mComponents.OfType<MonoBehaviour>().ToArray())
            {
                LifeCycle.Send(mb, method, args);
            }
        }

        /// <summary>This object and its descendants, depth first (inactive ones only when asked).</summary>
        internal IEnumerable<GameObject> Descendants(bool includeInactive = true)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                yield break;
            }
            yield return this;
            foreach (Transform child in transform.mChildren.ToArray())
            {
                foreach (GameObject go in child.gameObject.Descendants(includeInactive))
                {
                    yield return go;
                }
            }
        }

        /// <summary>By path from a root ("a/b/c") or by name among active scene objects.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split('/', 2);
                foreach (GameObject root in EngineLoop.RootObjects.Where(r => r.name == parts[0]))
                {
                    Transform t = parts.Length == 1 ? root.transform : root.transform.FindChild(parts[1], false);
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
                return null;
            }
            return EngineLoop.SceneObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null here, unlike Unity, which throws.
            return EngineLoop.SceneObjects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;

        protected Component()
        {
            mGameObject = GameObject.sOwnerUnderConstruction;
            GameObject.sOwnerUnderConstruction = null;
        }

        public GameObject gameObject
        {
            get { return mGameObject; }
        }

        public Transform transform
        {
            get { return mGameObject?.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public Component GetComponent(Type type)
        {
            return gameObject.GetComponent(type);
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        private bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled != value)
                {
                    mEnabled = value;
                    if (this is MonoBehaviour mb)
                    {
                        LifeCycle.Refresh(mb);
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return mEnabled && gameObject.activeInHierarchy; }
        }
    }
}

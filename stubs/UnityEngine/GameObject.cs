// Stand-in for Unity's UnityEngine.GameObject (Unity is not available on this machine).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true, asset, dontDestroy;

        /// <summary>
        /// Any string is taken here, where Unity throws when the tag is not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Transform t = new Transform();
            t.go = this;
            t.awoken = true;
            this.components.Add(t);
            Host.objects.Add(this);
            foreach (Type c in components)
            {
                AddComponent(c);
            }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); }
        }

        internal override bool IsAsset
        {
            get { return transform.root.gameObject.asset; }
        }

        // In a scene, not destroyed, and active in the hierarchy: what gets messages and can be found.
        internal bool Live
        {
            get { return !destroyed && activeInHierarchy && !IsAsset; }
        }

        public void SetActive(bool value)
        {
            active = value;
            if (value)
            {
                Host.Wake(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return type == typeof(RectTransform) ? transform.ToRect() : transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in r.types)
                {
                    if (GetComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Fill(c, 0);
            if (activeInHierarchy && !IsAsset && !Host.building)
            {
                Host.WakeOne(c);
            }
            return c;
        }

        // As after loading a scene: serialized fields of these kinds are never null.
        private static void Fill(object o, int depth)
        {
            for (Type t = o.GetType(); t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsInitOnly || f.IsNotSerialized || f.GetValue(o) != null)
                    {
                        continue;
                    }
                    object v = null;
                    if (ft == typeof(string))
                    {
                        v = "";
                    }
                    else if (ft.IsArray)
                    {
                        v = Array.CreateInstance(ft.GetElementType(), 0);
                    }
                    else if (ft.IsGenericType ? ft.GetGenericTypeDefinition() == typeof(List<>)
                        : ft.IsClass && !ft.IsAbstract && depth < 7 && !typeof(Delegate).IsAssignableFrom(ft) && !typeof(Object).IsAssignableFrom(ft)
                        && (typeof(Events.UnityEventBase).IsAssignableFrom(ft) || ft.IsDefined(typeof(SerializableAttribute), false) && !(ft.Namespace ?? "").StartsWith("System"))
                        && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        v = Activator.CreateInstance(ft, true);
                        if (!ft.IsGenericType)
                        {
                            Fill(v, depth + 1);
                        }
                    }
                    if (v != null)
                    {
                        f.SetValue(o, v);
                    }
                }
            }
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.Find(type.IsInstanceOfType);
        }

        public Component[] GetComponents(Type type)
        {
            return components.FindAll(type.IsInstanceOfType).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject g, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !g.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in g.components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                }
            }
            foreach (Transform child in g.transform.children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        // A name finds an object anywhere; "A/B" starts at a root. Active objects only.
        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject g in Host.objects)
            {
                if (!g.Live)
                {
                    continue;
                }
                if (path.Length == 1)
                {
                    if (g.name == name)
                    {
                        return g;
                    }
                }
                else if (g.transform.parentT == null && g.name == path[0])
                {
                    Transform t = g.transform.Find(path[1]);
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// An undefined tag just finds nothing here, where Unity throws for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Host.objects.FindAll(g => g.Live && g.tag == tag).ToArray();
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject g = new GameObject(type.ToString());
            // Every primitive type gets the same unit cube mesh and a BoxCollider here, where
            // Unity builds each type's own shape with a collider to match.
            Vector3[] corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                corners[i] = new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2 & 1) - 0.5f);
            }
            Mesh mesh = new Mesh();
            mesh.name = type.ToString();
            mesh.vertices = corners;
            mesh.triangles = new[] { 0, 2, 3, 0, 3, 1, 4, 5, 7, 4, 7, 6, 0, 4, 6, 0, 6, 2, 1, 3, 7, 1, 7, 5, 0, 1, 5, 0, 5, 4, 2, 6, 7, 2, 7, 3 };
            mesh.RecalculateNormals();
            g.AddComponent<MeshFilter>().mesh = mesh;
            g.AddComponent<MeshRenderer>();
            g.AddComponent<BoxCollider>();
            return g;
        }
    }
}

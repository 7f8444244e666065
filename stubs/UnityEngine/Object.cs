// Stand-in for Unity's UnityEngine.Object (Unity is not available on this machine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        private static int lastId;
        private int id = ++lastId;
        internal bool destroyed;

        public virtual string name { get; set; } = "";

        public int GetInstanceID()
        {
            return id;
        }

        // What Instantiate copies for an object outside any GameObject (e.g. a Material).
        protected internal virtual Object CloneObject()
        {
            return (Object)MemberwiseClone();
        }

        internal virtual bool IsAsset
        {
            get { return false; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // Unity's "fake null": a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        public override bool Equals(object other)
        {
            return (other == null || other is Object) && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return id;
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj)
            {
                Host.DestroyLater(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            Host.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Below the root, this stub marks the root GameObject, so the whole hierarchy survives
            // a load. Unity honours DontDestroyOnLoad only for root GameObjects or components on
            // them; otherwise it logs a warning and does nothing.
            GameObject g = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (g != null)
            {
                g.transform.root.gameObject.dontDestroy = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static Object Instantiate(Object original)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Component component = original as Component;
            GameObject source = original as GameObject ?? (component != null ? component.gameObject : null);
            if (source == null)
            {
                Object o = original.CloneObject();
                o.id = ++lastId;
                o.name = original.name + "(Clone)";
                return o;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            Transform t = copy.transform;
            t.parentT = null;
            t.localPosition = source.transform.position;
            t.localRotation = source.transform.rotation;
            copy.name = source.name + "(Clone)";
            // The clone is set active whatever the source's state. Unity's Instantiate keeps the
            // original's active state, so an inactive original gives an inactive clone.
            copy.active = true;
            foreach (Object o in map.Values)
            {
                if (o is Component)
                {
                    Remap(o, map);
                }
            }
            Host.Wake(copy);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject g = (GameObject)source.MemberwiseClone();
            g.id = ++lastId;
            g.components = new List<Component>();
            g.asset = g.dontDestroy = false;
            map[source] = g;
            Host.objects.Add(g);
            foreach (Component c in source.components)
            {
                Component n = (Component)c.CloneObject();
                n.id = ++lastId;
                n.go = g;
                n.awoken = false;
                if (n is MonoBehaviour)
                {
                    ((MonoBehaviour)n).started = false;
                }
                map[c] = n;
                g.components.Add(n);
            }
            Transform t = g.transform;
            t.children = new List<Transform>();
            foreach (Transform child in source.transform.children)
            {
                Transform ct = CloneTree(child.gameObject, map).transform;
                ct.parentT = t;
                t.children.Add(ct);
            }
            return g;
        }

        // Re-points the copy's references into the source hierarchy to their clones (the engine's own fields excepted).
        private static void Remap(Object copy, Dictionary<Object, Object> map)
        {
            // Where CloneObject is the MemberwiseClone in Object, every field of the clone,
            // serialized or not, keeps the source's value. Only Object references, UnityEvents and
            // arrays or generic lists of Objects are replaced. Unity copies only serialized fields
            // and gives the clone its own arrays, lists and nested serializable objects.
            for (Type t = copy.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                && !typeof(Transform).IsAssignableFrom(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(copy), r = RemapValue(v, map);
                    if (r != v)
                    {
                        f.SetValue(copy, r);
                    }
                }
            }
        }

        private static object RemapValue(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object, r;
            if ((object)o != null)
            {
                return map.TryGetValue(o, out r) ? r : v;
            }
            if (v is UnityEventBase)
            {
                return ((UnityEventBase)v).CloneForInstantiate();
            }
            Type type = v == null ? null : v.GetType();
            if (v is Array && typeof(Object).IsAssignableFrom(type.GetElementType()))
            {
                Array a = (Array)((Array)v).Clone();
                for (int i = 0; i < a.Length; i++)
                {
                    a.SetValue(RemapValue(a.GetValue(i), map), i);
                }
                return a;
            }
            if (v is IList && type.IsGenericType && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
            {
                IList l = (IList)Activator.CreateInstance(type);
                foreach (object x in (IList)v)
                {
                    l.Add(RemapValue(x, map));
                }
                return l;
            }
            return v;
        }

        // Objects in the scenes that are active in the hierarchy (components: enabled or not), in creation order.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject g in Host.objects)
            {
                if (g.Live)
                {
                    if (type.IsInstanceOfType(g))
                    {
                        found.Add(g);
                    }
                    found.AddRange(g.components.FindAll(type.IsInstanceOfType));
                }
            }
            Array result = Array.CreateInstance(type, found.Count);
            ((ICollection)found).CopyTo(result, 0);
            return (Object[])result;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])FindObjectsOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }
    }
}

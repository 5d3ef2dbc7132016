// Stand-in for the Unity engine (UnityEngine): the frame loop, the objects of the scenes, messages
// found by reflection, coroutines, destruction and the editor serializer's cloning and defaults.
// The host calls Engine.Step once a frame. Not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        // Every component in the scenes, in creation order; prefabs are not in it.
        internal static readonly List<Component> Components = new List<Component>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();
        static int frame;

        // Layer names by number, as the host's project settings name them.
        public static readonly string[] LayerNames = new string[32];

        #region Frame
        public static void Step(float deltaTime)
        {
            frame++;
            // The host's time is only scaled and never capped here, unlike Unity, which limits
            // deltaTime to Time.maximumDeltaTime.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.clock += Time.deltaTime;

            foreach (Component c in Components.ToArray())
            {
                Awaken(c);
            }
            MonoBehaviour[] behaviours = Components.OfType<MonoBehaviour>().ToArray();
            foreach (MonoBehaviour b in behaviours)
            {
                if (Runs(b) && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (Runs(b) && b.started)
                {
                    Send(b, "Update");
                }
            }
            // No FixedUpdate or LateUpdate is sent and physics runs once with the frame's time,
            // unlike Unity, which steps physics and FixedUpdate at a fixed interval and sends
            // LateUpdate after every Update.
            RunCoroutines();
            Physics.Simulate(Time.deltaTime);

            while (PendingDestroy.Count > 0)
            {
                Object[] destroys = PendingDestroy.ToArray();
                PendingDestroy.Clear();
                foreach (Object o in destroys)
                {
                    DestroyNow(o);
                }
            }
        }

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;

        internal static void Awaken(Component c)
        {
            if (c.destroyed || c.awoken || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            c.awoken = true;
            if (c is MonoBehaviour b)
            {
                Send(b, "Awake");
                if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
                {
                    Send(b, "OnEnable");
                }
            }
        }

        // SetActive(true): OnEnable at once for what was awoken before; the rest is awoken next frame.
        internal static void EnableAwoken(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && b.awoken && !b.destroyed && b.enabled)
                {
                    Send(b, "OnEnable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    EnableAwoken(child.gameObject);
                }
            }
        }
        #endregion

        #region Messages
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo method = FindMessage(b.GetType(), message, args.Length);
            try
            {
                method?.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                // As the engine's console does: the error is logged and the frame goes on.
                Console.Error.WriteLine($"{b.GetType().Name}.{message}: {e.InnerException}");
            }
        }

        /// <summary>
        /// A message that no method handles is dropped silently here, whereas Unity's SendMessage
        /// by default logs an error when it finds no receiver.
        /// </summary>
        internal static void SendMessage(GameObject go, string message, params object[] args)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && !b.destroyed)
                {
                    Send(b, message, args);
                }
            }
        }

        static MethodInfo FindMessage(Type type, string name, int parameters)
        {
            if (!messages.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
                }
                messages[(type, name)] = method;
            }
            return method;
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            // A coroutine on an inactive object still starts here, while Unity refuses to start it
            // and logs an error.
            if (Advance(co))
            {
                Coroutines.Add(co);
            }
            return co;
        }

        // WaitForSeconds counts scaled time; anything else waits one frame.
        static bool Advance(Coroutine co)
        {
            if (!co.routine.MoveNext())
            {
                return false;
            }
            co.frame = frame;
            // Yielding another Coroutine waits only one frame here, whereas Unity resumes the
            // caller once that coroutine has finished.
            co.resumeAt = Time.clock + (co.routine.Current is WaitForSeconds wait ? wait.seconds : 0f);
            return true;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in Coroutines.ToArray())
            {
                if (!Coroutines.Contains(co) || co.frame == frame || Time.clock < co.resumeAt)
                {
                    continue;
                }
                bool running;
                try
                {
                    running = !co.owner.destroyed && co.owner.gameObject.activeInHierarchy && Advance(co);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"{co.owner.GetType().Name} coroutine: {e}");
                    running = false;
                }
                if (!running)
                {
                    Coroutines.Remove(co);
                }
            }
        }

        // A coroutine ends with its behaviour's destruction or deactivation.
        internal static void StopInactiveCoroutines() =>
            Coroutines.RemoveAll(co => co.owner.destroyed || !co.owner.gameObject.activeInHierarchy);
        #endregion

        #region Objects
        internal static void Attach(GameObject go, Component c)
        {
            c.owner = go;
            go.components.Add(c);
            if (!go.asset)
            {
                Components.Add(c);
            }
        }

        // The host makes a prefab of a built hierarchy: it leaves the scenes and is only cloned.
        public static GameObject MakePrefab(GameObject prefab)
        {
            prefab.asset = true;
            Components.RemoveAll(c => ReferenceEquals(c.owner, prefab));
            foreach (Transform child in prefab.transform.children)
            {
                MakePrefab(child.gameObject);
            }
            return prefab;
        }

        /// <summary>
        /// No OnDisable or OnDestroy message is sent here, unlike Unity, which sends them to the
        /// behaviours it destroys.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed || obj is Transform)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                go.transform.parent?.children.RemoveAll(t => ReferenceEquals(t, go.transform));
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            else if (obj is Component component)
            {
                component.owner.components.RemoveAll(c => ReferenceEquals(c, component));
            }
            obj.destroyed = true;
            Components.RemoveAll(c => c.destroyed);
            StopInactiveCoroutines();
        }

        // Every object of every scene goes, with the host's settings: a new start.
        public static void Reset()
        {
            foreach (Component c in Components.ToArray())
            {
                DestroyNow(c.gameObject);
            }
            PendingDestroy.Clear();
            Coroutines.Clear();
            Array.Clear(LayerNames);
            Resources.Clear();
            SceneManagement.SceneManager.Reset();
            Physics.Reset();
            frame = 0;
            Time.clock = 0;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
        }
        #endregion

        #region Serializer
        // As Instantiate does: the whole hierarchy, each component new with its serialized fields
        // copied, and references inside the hierarchy pointed at the clones.
        internal static GameObject Clone(GameObject source, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneObjects(source, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    foreach (FieldInfo field in SerializedFields(from.GetType()))
                    {
                        field.SetValue(pair.Value, CopyValue(field.GetValue(from), map));
                    }
                }
            }
            return clone;
        }

        static GameObject CloneObjects(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            Transform from = source.transform;
            var copy = new GameObject(parent == null ? source.name + "(Clone)" : source.name,
                from is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.layer = source.layer;
            copy.SetActive(source.activeSelf);
            Transform to = copy.transform;
            if (parent != null)
            {
                to.SetParent(parent);
                to.localPosition = from.localPosition;
                to.localRotation = from.localRotation;
            }
            to.localScale = from.localScale;
            if (from is RectTransform rectFrom && to is RectTransform rectTo)
            {
                rectTo.offsetMin = rectFrom.offsetMin;
                rectTo.offsetMax = rectFrom.offsetMax;
            }
            map[source] = copy;
            map[from] = to;
            foreach (Component c in source.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    var component = (Component)Activator.CreateInstance(c.GetType(), true);
                    Attach(copy, component);
                    map[c] = component;
                }
            }
            foreach (Transform child in from.children)
            {
                CloneObjects(child.gameObject, to, map);
            }
            return copy;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object clone) ? clone : o;
                case string _:
                case ValueType _:
                    return value;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return arrayCopy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list)
                    {
                        listCopy.Add(CopyValue(item, map));
                    }
                    return listCopy;
                default:
                    object copy = NewSerializable(value.GetType());
                    foreach (FieldInfo field in SerializedFields(value.GetType()))
                    {
                        field.SetValue(copy, CopyValue(field.GetValue(value), map));
                    }
                    return copy;
            }
        }

        // As the editor's serializer does: null lists, arrays, strings and [Serializable] classes
        // in a new component's serialized fields get empty ones.
        internal static void FillSerializedDefaults(object target, int depth = 0)
        {
            if (depth > 10)
            {
                return;
            }
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                Type type = field.FieldType;
                if (field.GetValue(target) != null || typeof(Object).IsAssignableFrom(type))
                {
                    continue;
                }
                if (type == typeof(string))
                {
                    field.SetValue(target, "");
                }
                else if (type.IsArray)
                {
                    field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (IsList(type))
                {
                    field.SetValue(target, Activator.CreateInstance(type));
                }
                else if (IsSerializableClass(type))
                {
                    object value = NewSerializable(type);
                    FillSerializedDefaults(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }

        // Also for classes without a parameterless constructor.
        static object NewSerializable(Type type) =>
            type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);

        static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        static bool IsSerializableClass(Type type) =>
            type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly;

        /// <summary>
        /// Any struct counts as serialized here, while Unity serializes a custom struct only when
        /// it is marked [Serializable], so Unity's Instantiate would not copy such fields.
        /// </summary>
        static bool IsSerialized(Type type) =>
            type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || IsSerializableClass(type)
            || (type.IsArray && IsSerialized(type.GetElementType()))
            || (IsList(type) && IsSerialized(type.GetGenericArguments()[0]));

        // Public or [SerializeField] fields of a serializable type, the base classes' included.
        static FieldInfo[] SerializedFields(Type type)
        {
            if (!serializedFields.TryGetValue(type, out FieldInfo[] fields))
            {
                var found = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    found.AddRange(t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && IsSerialized(f.FieldType)));
                }
                serializedFields[type] = fields = found.ToArray();
            }
            return fields;
        }
        #endregion
    }
}

// Stand-in for the Unity player loop: the host's part of the Unity stand-in, not Unity API.
// Frame runs one frame (time, Starts, fixed-update waits, Updates, coroutine resumes, end of
// frame); Run runs frames; Reset forgets every object; Set writes a serialized field as the editor
// does; Levels holds the builders that Application.LoadLevel runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Player
    {
        private const int StartPhase = 1, FixedPhase = 2, UpdatePhase = 3, YieldPhase = 4, EndPhase = 5, IdlePhase = 6;
        private const BindingFlags DeclaredMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static int _frame;
        private static int _phase = IdlePhase;

        /// <summary>Builders of the levels that Application.LoadLevel(index) loads.</summary>
        public static readonly List<Action> Levels = new List<Action>();

        /// <summary>
        /// Each frame sends only the Start and Update messages; FixedUpdate and LateUpdate, which
        /// Unity also calls, are never called here.
        /// </summary>
        public static void Frame(float seconds)
        {
            _frame++;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.exactTime += Time.deltaTime;
            _phase = StartPhase;
            foreach (Behaviour behaviour in LiveBehaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            // Here WaitForFixedUpdate resumes once per frame. Unity runs zero or several fixed
            // steps in a frame, depending on the time that has passed.
            Resume(FixedPhase, w => w is WaitForFixedUpdate);
            _phase = UpdatePhase;
            foreach (Behaviour behaviour in LiveBehaviours().Where(b => b.started)) Send(behaviour, "Update");
            Resume(YieldPhase, w => !(w is WaitForFixedUpdate) && !(w is WaitForEndOfFrame));
            Resume(EndPhase, w => w is WaitForEndOfFrame);
            _phase = IdlePhase;
        }

        public static void Run(float seconds, float frame = 0.02f)
        {
            int frames = (int)Math.Ceiling(seconds / frame - 1e-4);
            for (int i = 0; i < frames; i++) Frame(frame);
        }

        public static void Reset()
        {
            Objects.Clear();
            Coroutines.Clear();
            Levels.Clear();
            _frame = 0;
            _phase = IdlePhase;
            Time.exactTime = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1;
            Application.loadedLevel = 0;
            Application.Quitting = null;
            AudioListener.volume = 1;
            RenderTexture.active = null;
        }

        public static void Set(object target, string fieldName, object value)
        {
            FieldInfo field = null;
            for (Type type = target.GetType(); field == null && type != null; type = type.BaseType)
                field = type.GetField(fieldName, DeclaredMembers);
            if (field == null) throw new MissingFieldException(target.GetType().Name, fieldName);
            field.SetValue(target, Convert(value, field.FieldType));
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return Enum.ToObject(type, value);
            if (value is IConvertible && type.IsPrimitive) return System.Convert.ChangeType(value, type);
            if (value is IEnumerable items)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (object item in items) list.Add(Convert(item, element));
                if (!type.IsArray) return list;
                Array array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            throw new ArgumentException(value.GetType().Name + " does not fit " + type.Name);
        }

        internal static void LoadLevel(int index)
        {
            // The old objects are dropped without OnDisable or OnDestroy, unlike Unity, which
            // sends these to the objects it unloads.
            Objects.Clear();
            Coroutines.Clear();
            Application.loadedLevel = index;
            if (index < Levels.Count) Levels[index]();
        }

        private static IEnumerable<Behaviour> LiveBehaviours()
        {
            return Objects.Where(o => o.liveActive).SelectMany(o => o.components).OfType<Behaviour>()
                .Where(b => b.awoken && b.enabled).ToArray();
        }

        // ---- life cycle ----

        internal static void Refresh(GameObject gameObject)
        {
            bool now = gameObject.activeInHierarchy;
            if (now != gameObject.liveActive)
            {
                gameObject.liveActive = now;
                foreach (Component component in gameObject.components.ToArray())
                {
                    if (now) Activate(component);
                    else Deactivate(component);
                }
            }
            Transform transform = gameObject.transform;
            for (int i = 0; i < transform.childCount; i++) Refresh(transform.GetChild(i).gameObject);
        }

        internal static void Activate(Component component)
        {
            if (!(component is Behaviour behaviour)) return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && behaviour.gameObject.liveActive) Send(behaviour, "OnEnable");
        }

        private static void Deactivate(Component component)
        {
            if (!(component is Behaviour behaviour) || !behaviour.awoken) return;
            if (behaviour.enabled) Send(behaviour, "OnDisable");
            if (behaviour is MonoBehaviour mono) StopCoroutines(c => c.owner == mono);
        }

        internal static void Send(Behaviour behaviour, string message)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), message, null);
            if (method == null) return;
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, Type argument)
        {
            for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(DeclaredMembers))
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    if (method.Name != name) continue;
                    if (argument == null && parameters.Length == 0) return method;
                    if (argument != null && parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(argument)) return method;
                }
            }
            return null;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(owner, routine);
            Coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> match)
        {
            foreach (Coroutine coroutine in Coroutines.Where(match).ToArray())
            {
                coroutine.done = true;
                Coroutines.Remove(coroutine);
            }
        }

        private static void Step(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (coroutine.done) return;
            if (!more)
            {
                coroutine.done = true;
                Coroutines.Remove(coroutine);
                foreach (Coroutine waiting in Coroutines.Where(c => c.wait == coroutine).ToArray()) Step(waiting);
                return;
            }
            object wait = coroutine.routine.Current;
            if (wait is IEnumerator nested) wait = StartCoroutine(coroutine.owner, nested);
            coroutine.wait = wait;
            coroutine.yieldFrame = _frame;
            coroutine.yieldPhase = _phase;
            if (wait is WaitForSeconds seconds) coroutine.resumeAt = Time.exactTime + seconds.seconds;
        }

        private static void Resume(int phase, Func<object, bool> kind)
        {
            _phase = phase;
            foreach (Coroutine coroutine in Coroutines.ToArray())
            {
                if (coroutine.done || !kind(coroutine.wait)) continue;
                bool due = coroutine.yieldFrame < _frame || (phase == EndPhase && coroutine.yieldPhase < EndPhase);
                if (due && Ready(coroutine.wait, coroutine)) Step(coroutine);
            }
        }

        private static bool Ready(object wait, Coroutine coroutine)
        {
            switch (wait)
            {
                case WaitForSeconds _: return Time.exactTime >= coroutine.resumeAt - 1e-5;
                case WWW www: return www.isDone;
                case Coroutine nested: return nested.done;
                default: return true;
            }
        }

        // ---- serialization, as Unity's serializer leaves fields ----

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(DeclaredMembers))
                {
                    if (field.IsInitOnly || field.IsNotSerialized) continue;
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) yield return field;
                }
            }
        }

        private static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && (type.Attributes & TypeAttributes.Serializable) != 0
                && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && type != typeof(string) && type.GetConstructor(Type.EmptyTypes) != null;
        }

        internal static void FillSerialized(object target, int depth)
        {
            if (depth > 7) return;
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                Type type = field.FieldType;
                object value = field.GetValue(target);
                if (value == null)
                {
                    if (type == typeof(string)) value = "";
                    else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(type);
                    else if (IsSerializableClass(type)) value = Activator.CreateInstance(type);
                    field.SetValue(target, value);
                }
                if (value != null && !(value is UnityEventBase) && IsSerializableClass(value.GetType())) FillSerialized(value, depth + 1);
            }
        }

        // ---- Instantiate ----

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            GameObject clone = CloneTree(original, map);
            clone.name = original.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.ToArray())
            {
                if (pair.Key is Component source && !(source is Transform)) CopyFields(source, pair.Value, map);
            }
            clone.transform.SetParentRaw(parent);
            Refresh(clone);
            return clone;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<object, object> map)
        {
            var clone = new GameObject(original.name, false) { active = original.active };
            map[original] = clone;
            map[original.transform] = clone.transform;
            var from = (RectTransform)original.transform;
            var to = (RectTransform)clone.transform;
            to.position = from.position;
            to.localScale = from.localScale;
            to.localRotation = from.localRotation;
            to.anchorMin = from.anchorMin;
            to.anchorMax = from.anchorMax;
            to.pivot = from.pivot;
            foreach (Component component in original.components) map[component] = clone.AddRaw(component.GetType());
            for (int i = 0; i < original.transform.childCount; i++)
                CloneTree(original.transform.GetChild(i).gameObject, map).transform.SetParentRaw(clone.transform);
            return clone;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            // Every public or [SerializeField] field is copied, whatever its type. A field of a
            // type Unity doesn't serialize, such as a Dictionary, therefore shares the original's
            // object here. In Unity the clone keeps its own initial value for such a field.
            foreach (FieldInfo field in SerializedFields(source.GetType()))
                field.SetValue(target, Remap(field.GetValue(source), map));
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object obj: return map.TryGetValue(obj, out object mapped) ? mapped : obj;
                case UnityEventBase unityEvent: return unityEvent.Copy();
                case Array array:
                    Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(Remap(item, map));
                    return newList;
            }
            if (!IsSerializableClass(value.GetType())) return value;
            object instance = Activator.CreateInstance(value.GetType());
            CopyFields(value, instance, map);
            return instance;
        }
    }
}

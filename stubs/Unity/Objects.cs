// Stand-in for the engine's object model: game objects with components and a transform
// hierarchy, messages sent by name, activation and destruction as the engine does them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float delay)
        {
            Engine.Destroy(obj, delay);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> clones = new Dictionary<object, object>();
            GameObject copy = GameObject.Clone(go, null, clones);
            copy.name = go.name + "(Clone)";
            foreach (object clone in clones.Values)
                GameObject.Remap(clone, clones);
            copy.SetActive(go.activeSelf);
            return (Object)clones[original];
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        /// <summary>
        /// The rotation argument is ignored, so the copy keeps the original's rotation, unlike
        /// Unity, which gives the copy this rotation.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            ((copy as GameObject) ?? ((Component)copy).gameObject).transform.position = position;
            return copy;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.keepOnLoad = true;
        }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return obj != null;
        }

        /// <summary>
        /// Equals compares references only, so a destroyed object's Equals(null) is false here,
        /// unlike Unity, where Equals follows the same null rule as ==.
        /// </summary>
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Gives the bare name, unlike Unity, whose ToString adds the type in parentheses after the
        /// name.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        // A prefab: an object of the scene's assets, which only Instantiate copies bring to life.
        internal bool asset;

        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        internal bool active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            Attach(new Transform());
        }

        // An object made with a RectTransform (a UI object) has it in place of the plain Transform.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.objects.Add(this);
            Attach(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
            foreach (Type type in components)
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && !asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (components.All(c => !require.type.IsInstanceOfType(c)))
                    AddComponent(require.type);
            Component component = (Component)Activator.CreateInstance(type);
            Attach(component);
            if (activeInHierarchy)
                Engine.Activate(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Engine.components.Add(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found && !c.destroyed)
                    return found;
            return default(T);
        }

        // A copy of go under parent, made inactive so that its scripts wake only once all of it is
        // there; each original object and component is mapped to its copy.
        internal static GameObject Clone(GameObject go, Transform parent, Dictionary<object, object> clones)
        {
            GameObject copy = go.transform is RectTransform ? new GameObject(go.name, typeof(RectTransform)) : new GameObject(go.name);
            copy.active = false;
            copy.tag = go.tag;
            clones[go] = copy;
            clones[go.transform] = copy.transform;
            copy.transform.SetParent(parent);
            CopyValues(go.transform, copy.transform);
            foreach (Component c in go.components.Skip(1).Where(c => !c.destroyed))
            {
                Component nc = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(nc);
                CopyValues(c, nc);
                clones[c] = nc;
            }
            foreach (Transform child in go.transform.children.ToList())
                Clone(child.gameObject, copy.transform, clones).active = child.gameObject.activeSelf;
            return copy;
        }

        // Public fields (a copy keeps its own events and other plain objects, as the engine makes
        // them anew), and the settable public properties of the engine's own components.
        static void CopyValues(object from, object to)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (var field in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(from);
                    if (value == null || value is ValueType || value is string || value is Object || value is Array)
                        field.SetValue(to, value);
                }
                if (t.Assembly != typeof(GameObject).Assembly)
                    continue;
                foreach (var property in t.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
                    if (property.CanRead && property.CanWrite && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0 && property.Name != "parent" && property.Name != "enabled")
                        property.SetValue(to, property.GetValue(from));
            }
            if (from is Behaviour b)
                ((Behaviour)to).enabled = b.enabled;
        }

        // Fields of a copy that point into the original now point at the copy's own objects.
        internal static void Remap(object clone, Dictionary<object, object> clones)
        {
            if (!(clone is Component))
                return;
            for (Type t = clone.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (var field in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(clone);
                    object mapped;
                    if (value != null && clones.TryGetValue(value, out mapped))
                        field.SetValue(clone, mapped);
                }
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        public void SetActive(bool value)
        {
            if (value == active)
                return;
            bool wasActive = activeInHierarchy;
            active = value;
            if (!wasActive && activeInHierarchy)
                Engine.ActivateTree(this);
            else if (wasActive && !activeInHierarchy)
                Engine.DeactivateTree(this);
        }

        // Finds an active object by name, or by a "parent/child" path.
        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.objects.ToList())
            {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1])
                    continue;
                Transform t = go.transform;
                int i = path.Length - 2;
                while (i >= 0 && t.parent != null && t.parent.name == path[i])
                {
                    t = t.parent;
                    i--;
                }
                if (i < 0)
                    return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Inactive objects are searched as well, unlike Unity, whose GetComponentInParent by
        /// default skips components on inactive objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }
    }

    // A component's need of another on its object, which adding it adds first.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (value == isEnabled)
                    return;
                isEnabled = value;
                if (gameObject.activeInHierarchy)
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get; set; }
        /// <summary>
        /// localRotation is a separate stored value that neither localEulerAngles nor Rotate
        /// updates, unlike Unity, where both describe the same rotation.
        /// </summary>
        public Quaternion localRotation { get; set; }

        /// <summary>
        /// Adds the parent's angles component by component, unlike Unity, which derives the angles
        /// from the composed world rotation.
        /// </summary>
        public Vector3 eulerAngles
        {
            get { return parentTransform == null ? localEulerAngles : parentTransform.eulerAngles + localEulerAngles; }
            set { localEulerAngles = parentTransform == null ? value : value - parentTransform.eulerAngles; }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localEulerAngles += new Vector3(xAngle, yAngle, zAngle);
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
        }

        /// <summary>
        /// The world position takes only the parents' positions and scales into account, not their
        /// rotations, unlike Unity, which also applies the parents' rotations.
        /// </summary>
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPosition); }
            set
            {
                if (parentTransform == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 scale = parentTransform.lossyScale;
                Vector3 offset = value - parentTransform.position;
                localPosition = new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
            }
        }

        static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        /// <summary>
        /// The local position is kept, so the world position changes with the new parent, unlike
        /// Unity's SetParent(parent), which keeps the world position.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);
        }

        // Finds a child by name, or a descendant by a "child/grandchild" path.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null)
                return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(Math.Min(index, parentTransform.children.Count), this);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector3 anchoredPosition3D { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }

        /// <summary>
        /// Stored apart from position, so moving one does not move the other, unlike Unity, where
        /// anchoredPosition is measured from the anchors and moves the transform.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return anchoredPosition3D; }
            set { anchoredPosition3D = new Vector3(value.x, value.y, anchoredPosition3D.z); }
        }

        // The corners of the rectangle of sizeDelta centred on the position: bottom left first,
        // then clockwise.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            // The corners come from position and sizeDelta alone, with no pivot, anchors, scale or
            // rotation, unlike Unity, which applies all of these.
            Vector3 p = position;
            float w = sizeDelta.x / 2f, h = sizeDelta.y / 2f;
            fourCornersArray[0] = new Vector3(p.x - w, p.y - h, p.z);
            fourCornersArray[1] = new Vector3(p.x - w, p.y + h, p.z);
            fourCornersArray[2] = new Vector3(p.x + w, p.y + h, p.z);
            fourCornersArray[3] = new Vector3(p.x + w, p.y - h, p.z);
        }
    }
}

// Stand-in for the Unity engine: GameObject (components, activation with Awake/OnEnable/OnDisable, Find, SendMessage, destruction).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static GameObject pendingOwner;
        internal readonly List<Component> components = new List<Component>();
        bool activeFlag = true;

        /// <summary>
        /// Any int is stored as the layer in this stub, while Unity accepts only layers 0 to 31 and
        /// reports an error for any other value.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            CreateComponent(typeof(Transform));
            EngineHost.Register(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        // Unity 4 legacy shortcut
        public Renderer renderer => GetComponent<Renderer>();

        public bool activeSelf => activeFlag;
        public bool activeInHierarchy => activeFlag && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // A destroyed GameObject is silently ignored here, whereas Unity throws a
            // MissingReferenceException when SetActive is called on a destroyed GameObject.
            if (activeFlag == value || destroyed) return;
            bool was = activeInHierarchy;
            activeFlag = value;
            if (was != activeInHierarchy) RunActivation(!was);
        }
        internal void SetActiveSilently(bool value) => activeFlag = value;

        // Sends Awake (once) and OnEnable, or OnDisable, to the behaviours of this subtree whose state changed.
        internal void RunActivation(bool on)
        {
            if (destroyed || on != activeInHierarchy) return;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.gameObject == this)
                {
                    if (on) EngineHost.Activate(mb);
                    else EngineHost.Deactivate(mb);
                }
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.activeFlag) child.gameObject.RunActivation(on);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            var c = CreateComponent(componentType);
            if (c is MonoBehaviour mb && activeInHierarchy) EngineHost.Activate(mb);
            return c;
        }

        internal Component CreateComponent(Type type)
        {
            var previous = pendingOwner;
            pendingOwner = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { pendingOwner = previous; }
            c.Bind(this);
            components.Add(c);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken && mb.enabled && activeInHierarchy) EngineHost.Send(mb, "OnDisable");
                if (mb.awoken) EngineHost.Send(mb, "OnDestroy");
                EngineHost.StopCoroutines(mb, null);
            }
            components.Remove(c);
            c.destroyed = true;
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            var subtree = new List<GameObject>();
            Collect(subtree);
            foreach (var go in subtree)
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && mb.enabled && !mb.destroyed) EngineHost.Send(mb, "OnDisable");
            foreach (var go in subtree)
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed)
                    {
                        if (mb.awoken) EngineHost.Send(mb, "OnDestroy");
                        EngineHost.StopCoroutines(mb, null);
                    }
            transform.AttachTo(null);
            foreach (var go in subtree)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
                EngineHost.Unregister(go);
            }
        }

        void Collect(List<GameObject> list)
        {
            list.Add(this);
            foreach (var child in transform.children.ToArray()) child.gameObject.Collect(list);
        }

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public Component GetComponent(string type) =>
            components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);

        public T GetComponentInChildren<T>() where T : Component
        {
            if (!activeInHierarchy) return null;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children.ToArray())
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            var list = new List<GameObject>();
            Collect(list);
            return list.Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.components).OfType<T>().Where(c => !c.destroyed).ToArray();
        }

        // by name; only active objects are found
        public static GameObject Find(string name) => EngineHost.AllGameObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);

        // a mesh as big as the unit cube (edge 1) or sphere (diameter 1), its 8 corners being all that is measured (nothing is
        // drawn), a MeshRenderer and the fitting collider
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            var corners = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)).ToArray();
            go.AddComponent<MeshFilter>().mesh = new Mesh { name = type.ToString(), vertices = corners };
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
            else go.AddComponent<SphereCollider>();
            return go;
        }

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) received |= EngineHost.Send(mb, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Console.Error.WriteLine($"SendMessage {methodName} has no receiver!");
        }
    }
}

// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (component lookups, enabled, coroutines).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject owner;
        // set while GameObject.AddComponent runs the constructor, so constructors may already use gameObject
        public Component() { owner = GameObject.pendingOwner; }
        internal void Bind(GameObject go) => owner = go;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        // Unity 4's obsolete Component.active: its GameObject's own active state
        public bool active { get => owner.activeSelf; set => owner.SetActive(value); }

        /// <summary>
        /// These generic lookups require T to be a Component, while Unity's also accept interface
        /// types.
        /// </summary>
        public T GetComponent<T>() where T : Component => owner.GetComponent<T>();
        public Component GetComponent(string type) => owner.GetComponent(type);
        public T GetComponentInChildren<T>() where T : Component => owner.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() where T : Component => owner.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component => owner.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal void SetEnabledSilently(bool value) => isEnabled = value;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject is not null && gameObject.activeInHierarchy)
                    EngineHost.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => isEnabled && gameObject is not null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutines(this, routine);
        public void StopAllCoroutines() => EngineHost.StopCoroutines(this, null);
    }
}

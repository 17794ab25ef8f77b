// Stand-in for Unity's Component, Behaviour, MonoBehaviour and coroutines. The engine calls a
// script's private messages (Awake, Start, Update...) by reflection; see Engine.cs.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool include_inactive = false) => gameObject.GetComponentInChildren<T>(include_inactive);
        public Component[] GetComponentsInChildren(Type type, bool include_inactive = false) => gameObject.GetComponentsInChildren(type, include_inactive);
        public T[] GetComponentsInChildren<T>(bool include_inactive = false) => gameObject.GetComponentsInChildren<T>(include_inactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        // Engine components that own objects of their own (the Animator's behaviours) wake them here.
        internal virtual void engineAwake() { }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Engine.startCoroutine(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
                coroutine.done = true;
        }

        public void StopAllCoroutines() => Engine.stopCoroutines(this);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal object waiting_for;
        internal int wait_frame;
        internal float resume_time;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }
}

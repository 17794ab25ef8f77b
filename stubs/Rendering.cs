// Stand-in for Unity's renderers, animator and audio. Nothing is drawn or heard: renderers keep
// their colours and points for the player's `show`, the Animator keeps its state and parameters
// and calls its behaviours' OnStateEnter, and an AudioSource prints what it plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public Color startColor = Color.white;
        public Color endColor = Color.white;

        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, value);
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
    }

    public struct AnimatorStateInfo
    {
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        internal StateMachineBehaviour copy() => (StateMachineBehaviour)MemberwiseClone();
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public string state { get; private set; } = "";
        public IReadOnlyDictionary<string, float> floatParameters => floats;

        internal override void engineAwake() => behaviours.ForEach(b => Engine.send(b, "Awake"));

        public void Play(string state_name)
        {
            state = state_name;
            // OnStateEnter runs at once, with an empty state info and layer 0; Unity calls it when
            // its update enters the state.
            behaviours.ForEach(b => b.OnStateEnter(this, new AnimatorStateInfo(), 0));
        }

        public void SetFloat(string parameter, float value) => floats[parameter] = value;
        /// <summary>
        /// A missing parameter gives 0 silently; Unity also logs a warning.
        /// </summary>
        public float GetFloat(string parameter) => floats.TryGetValue(parameter, out var value) ? value : 0;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Debug.Log("Sound: " + clip.name);
    }
}

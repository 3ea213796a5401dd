// Stand-in for the Unity engine (see README.md): the built-in components, UI, events and
// attributes that the game's scripts use. There is no renderer or audio device: components keep
// the state a player would see or hear.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class Sprite : Object
    {
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private string state = "";

        public void SetBool(string name, bool value)
        {
            this.bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return this.bools.TryGetValue(name, out bool value) && value;
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            this.state = stateName;
        }

        // The state played last and the bools that are set.
        public override string ToString()
        {
            return string.Join(" ", new[] { this.state }.Concat(this.bools.Where(b => b.Value).Select(b => b.Key))).Trim();
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public bool flipX;
    }

    public class ParticleSystem : Component
    {
        public float emissionRate;
    }

    // Plays for its length in seconds, or until destroyed when it loops.
    public class AudioSource : Behaviour
    {
        public float length;
        public bool loop;
        public bool playOnAwake;
        private float end = float.NegativeInfinity;

        public bool isPlaying { get { return this.loop ? this.end > float.NegativeInfinity : Time.realtime < this.end; } }

        public void Play()
        {
            this.end = Time.realtime + this.length;
        }

        internal override void Awake()
        {
            if (this.playOnAwake)
            {
                this.Play();
            }
        }
    }

    public class Canvas : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            this.listeners.Add(call);
        }

        // As Unity's event system does, an exception in a listener is printed and the rest go on.
        public void Invoke()
        {
            foreach (var call in this.listeners.ToList())
            {
                try
                {
                    call();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
        }
    }
}

namespace UnityEngine.Assertions
{
    // ManaTrail names this namespace and calls nothing in it.
    public static class Assert
    {
    }
}

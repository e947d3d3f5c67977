// Stand-in for the Unity engine's animation, sound, particles and sprites: plain records that a test can
// read, since nothing is drawn or heard here. Art and sounds are blank placeholders.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Component
    {
        private Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get { return positions.Length; }
            set { System.Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }
    }

    public class Animator : Behaviour
    {
        public string CurrentState { get; private set; }
        public readonly List<string> Triggers = new List<string>();

        public void Play(string stateName)
        {
            CurrentState = stateName;
        }

        public void SetTrigger(string name)
        {
            Triggers.Add(name);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        /// <summary>Every clip played through PlayClipAtPoint, in order.</summary>
        public static readonly List<AudioClip> PlayedAtPoint = new List<AudioClip>();

        public readonly List<AudioClip> PlayedOneShot = new List<AudioClip>();

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // Only sets a flag that stays true until Stop, unlike Unity, which plays the clip and
            // clears isPlaying once a clip that does not loop ends.
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            PlayedOneShot.Add(oneShot);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            // Position and volume are ignored and only the clip is recorded, unlike Unity, which
            // plays it from a temporary object at that point.
            PlayedAtPoint.Add(clip);
        }
    }

    public class ParticleSystem : Component
    {
        public float StartSize = 1f;

        public bool isPlaying { get; private set; }

        public MainModule main { get { return new MainModule(this); } }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float startSize
            {
                get { return system.StartSize; }
                set { system.StartSize = value; }
            }
        }
    }
}

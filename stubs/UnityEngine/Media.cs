// A stand-in for Unity's renderers, materials, animator, audio source and particle system, written from the game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;

        public Material()
        {
        }
    }

    public class Renderer : Component
    {
        Material mat;

        // Handed out lazily, so a renderer from a layout always has a material to fade.
        public Material material
        {
            get { return mat ?? (mat = new Material()); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    // No controller runs: the last state played is recorded, parameters are only stored.
    public class Animator : Behaviour
    {
        internal string state;
        internal Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void Play(string stateName)
        {
            state = stateName;
        }

        public void SetTrigger(string name)
        {
            parameters[name] = true;
        }
    }

    // Playing prints a line instead of sound.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            Log(clip);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            Log(clip);
        }

        public void Stop()
        {
            isPlaying = false;
        }

        void Log(AudioClip c)
        {
            if (!mute && c != null)
                System.Console.WriteLine("[sound] " + name + " plays " + c.name);
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play(bool withChildren = true)
        {
            isPlaying = true;
        }
    }
}

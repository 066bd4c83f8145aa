// A plain stand-in for the Unity engine's built-in components and assets, with only what the game's
// scripts call. No navmesh, no rendering: agents move straight, sound is printed, the camera looks down.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public float radius = 0.5f;
    }

    public class CapsuleCollider : Collider
    {
    }

    // The controller asset is replaced by fields that the prefab fills.
    public class Animator : Behaviour
    {
        public string state = "spawn";
        public float clipLength = 0.5f;
        // State name to the message its clip sends upwards when the state starts.
        public Dictionary<string, string> clipEvents = new Dictionary<string, string>();
        // Picks the state that follows when a clip ends.
        public Func<Animator, string> nextState;
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        float clipTime;
        bool playing;

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public void SetInteger(string name, int value)
        {
            parameters[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            parameters[name] = value;
        }

        public void SetTrigger(string name)
        {
            // A trigger is stored as a bool that stays true until set again, whereas Unity resets
            // a trigger once a transition consumes it.
            parameters[name] = true;
        }

        public bool GetBool(string name)
        {
            return parameters.TryGetValue(name, out var value) && (bool)value;
        }

        public void Update(float deltaTime)
        {
            clipTime += deltaTime;
            if (playing && clipTime >= clipLength && nextState != null)
            {
                state = nextState(this);
                playing = false;
            }
            if (!playing)
            {
                playing = true;
                clipTime = 0;
                if (clipEvents.TryGetValue(state, out var message))
                    SendMessageUpwards(message);
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            return new AnimatorStateInfo { name = state };
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;

        public bool IsName(string name)
        {
            return this.name == name;
        }
    }

    // Looks straight down: screen x, y are world x, z.
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>(); }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x, position.z, transform.position.y - position.y);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(new Vector3(position.x, transform.position.y, position.y), Vector3.down);
        }
    }

    public class AudioClip : Object
    {
    }

    // Prints what it plays.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play()
        {
            Console.WriteLine("music: " + clip?.name);
        }

        public void Stop()
        {
            Console.WriteLine("music stopped");
        }

        /// <summary>
        /// The volume is ignored here, unlike Unity, which scales the one-shot by it.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volume)
        {
            Console.WriteLine("sound: " + clip?.name);
        }
    }

    public class Texture2D : Object
    {
    }

    public class TextAsset : Object
    {
        public string text;

        public TextAsset(string text)
        {
            this.text = text;
        }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.AI
{
    // Moves straight towards its destination, no navmesh.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public Vector3 velocity;
        public bool isStopped;
        Vector3? destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            // Always reports success, while Unity's SetDestination returns false when the
            // destination cannot be requested.
            return true;
        }

        internal void Move(float deltaTime)
        {
            if (isStopped || destination == null)
                return;
            Vector3 delta = destination.Value - transform.position;
            float step = Math.Min(speed * deltaTime, delta.magnitude - stoppingDistance);
            velocity = step > 0 ? delta.normalized * (step / deltaTime) : Vector3.zero;
            transform.position += velocity * deltaTime;
        }
    }
}

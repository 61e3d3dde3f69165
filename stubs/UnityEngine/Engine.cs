// Stand-in for the Unity engine, not Unity itself: the scene objects, components and settings that
// this project calls, and the frame loop that runs its behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject
    {
        private readonly List<Component> Components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject()
        {
            transform = AddComponent<Transform>();
        }

        /// <summary>
        /// Unity calls Awake inside AddComponent on an active object; in this stub Awake waits for
        /// the next Engine.Frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T Added = new T { gameObject = this };
            Components.Add(Added);
            if (Added is MonoBehaviour Behaviour)
                Engine.Behaviours.Add(Behaviour);
            return Added;
        }

        public T GetComponent<T>() where T : Component => Components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// In this stub this only sets the flag, so behaviours on an inactive object still get
        /// Update, unlike Unity, which stops calling it.
        /// </summary>
        public void SetActive(bool Value) => activeSelf = Value;
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    /// <summary>
    /// A child keeps its local position and rotation, so it moves and turns with its parent.
    /// </summary>
    public class Transform : Component
    {
        private Transform Parent;
        private Vector3 LocalPosition;
        private Quaternion LocalRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 position
        {
            // In this stub a parent's localScale does not scale a child's offset, unlike Unity.
            get => Parent == null ? LocalPosition : Parent.position + Parent.rotation * LocalPosition;
            set => LocalPosition = Parent == null ? value : Quaternion.Inverse(Parent.rotation) * (value - Parent.position);
        }

        public Quaternion rotation
        {
            get => Parent == null ? LocalRotation : Parent.rotation * LocalRotation;
            set => LocalRotation = Parent == null ? value : Quaternion.Inverse(Parent.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;

        public void SetParent(Transform NewParent)
        {
            Vector3 WorldPosition = position;
            Quaternion WorldRotation = rotation;
            Parent = NewParent;
            position = WorldPosition;
            rotation = WorldRotation;
        }
    }

    public class Camera : Component
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000;
        public int cullingMask = -1;
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// In this stub this is a read-only view of the transform; Unity's Rigidbody.position can
        /// also be set.
        /// </summary>
        public Vector3 position => transform.position;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask Mask) => Mask.value;
        public static implicit operator LayerMask(int Value) => new LayerMask { value = Value };
    }

    public class MonoBehaviour : Component
    {
        internal bool Awoken, Started;
        /// <summary>
        /// Returns nothing in this stub; Unity's StartCoroutine returns a Coroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator Routine) => Engine.Step(Routine);
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float Seconds)
        {
            this.Seconds = Seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
    }

    /// <summary>
    /// The engine's frame loop: the host calls Frame once a frame, and Unload before a new scene.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static List<(IEnumerator Routine, float Wait)> Routines = new List<(IEnumerator, float)>();

        public static void Frame(float DeltaTime)
        {
            Time.deltaTime = Time.unscaledDeltaTime = Time.smoothDeltaTime = DeltaTime;
            MonoBehaviour[] Current = Behaviours.ToArray();
            // Every behaviour wakes before any starts, as when a scene loads.
            foreach (MonoBehaviour Behaviour in Current.Where(B => !B.Awoken))
            {
                Behaviour.Awoken = true;
                Call(Behaviour, "Awake");
            }
            foreach (MonoBehaviour Behaviour in Current.Where(B => !B.Started))
            {
                Behaviour.Started = true;
                Call(Behaviour, "Start");
            }
            // In this stub FixedUpdate runs once per Frame, with deltaTime as the frame time;
            // Unity runs it on its own fixed step, zero or more times a frame, and deltaTime there
            // gives fixedDeltaTime.
            foreach (MonoBehaviour Behaviour in Current)
                Call(Behaviour, "FixedUpdate");
            foreach (MonoBehaviour Behaviour in Current)
                Call(Behaviour, "Update");

            var Waiting = Routines;
            Routines = new List<(IEnumerator, float)>();
            foreach (var (Routine, Wait) in Waiting)
            {
                if (Wait - DeltaTime > 0.0001f)
                    Routines.Add((Routine, Wait - DeltaTime));
                else
                    Step(Routine);
            }
        }

        public static void Unload()
        {
            Behaviours.Clear();
            Routines.Clear();
        }

        // Runs a coroutine to its next yield: null waits one frame, WaitForSeconds its seconds.
        internal static void Step(IEnumerator Routine)
        {
            if (Routine.MoveNext())
                Routines.Add((Routine, (Routine.Current as WaitForSeconds)?.Seconds ?? 0));
        }

        private static void Call(MonoBehaviour Behaviour, string Name)
        {
            Behaviour.GetType().GetMethod(Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(Behaviour, null);
        }
    }

    /// <summary>
    /// Saved settings, kept as key=value lines in the file at FilePath.
    /// </summary>
    public static class PlayerPrefs
    {
        public static string FilePath = "PlayerPrefs.txt";

        private static Dictionary<string, int> Load() => File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(Line => Line.Split('=')).ToDictionary(Pair => Pair[0], Pair => int.Parse(Pair[1]))
            : new Dictionary<string, int>();

        public static bool HasKey(string Key) => Load().ContainsKey(Key);
        public static int GetInt(string Key) => Load().GetValueOrDefault(Key);

        public static void SetInt(string Key, int Value)
        {
            Dictionary<string, int> Saved = Load();
            Saved[Key] = Value;
            File.WriteAllLines(FilePath, Saved.Select(Pair => Pair.Key + "=" + Pair.Value));
        }
    }

    public class AudioSource : Component
    {
        public float volume = 1, pitch = 1;
        public bool loop;
        public bool isPlaying { get; private set; }
        // Not in Unity's surface: lets the host tell a paused source from a stopped one.
        public bool isPaused { get; private set; }

        public void Play()
        {
            isPlaying = true;
            isPaused = false;
        }

        public void Pause()
        {
            isPaused = isPlaying || isPaused;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying = isPlaying || isPaused;
            isPaused = false;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = new Color { r = 1, g = 1, b = 1, a = 1 };
    }
}

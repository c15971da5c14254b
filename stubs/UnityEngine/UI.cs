// Stand-in for UnityEngine.UI, EventSystems, Events, SceneManagement and Video (Unity is not served
// by any registry). Graphics keep the values the scripts give them; buttons are clicked by the host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveListener(UnityAction call) => _listeners.Remove(call);
        public void Invoke() { foreach (var l in _listeners.ToArray()) l(); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2>
    {
        readonly List<UnityAction<T0, T1, T2>> _listeners = new List<UnityAction<T0, T1, T2>>();
        public void AddListener(UnityAction<T0, T1, T2> call) => _listeners.Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => _listeners.Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (var l in _listeners.ToArray()) l(arg0, arg1, arg2); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    /// <summary>The first enabled event system is the current one.</summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> _systems = new List<EventSystem>();
        public static EventSystem current => _systems.FirstOrDefault(s => s);
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        void OnEnable() => _systems.Add(this);
        void OnDisable() => _systems.Remove(this);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>
        /// An empty body in this stub, so nothing is marked or rebuilt. In Unity, this call flags
        /// the graphic so its mesh is regenerated before the next render.
        /// </summary>
        public virtual void SetVerticesDirty() { }
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Filled }
        public Type type;
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : EventSystems.UIBehaviour { }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}

namespace UnityEngine.SceneManagement
{
    public class AsyncOperation : YieldInstruction
    {
        internal int Scene;
        public bool allowSceneActivation = true;
        public float progress { get; internal set; }
    }

    /// <summary>Loads finish at the end of the frame; LoadSceneAsync holds at 0.9 until activation is allowed.</summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);
        public static void LoadScene(string scenePath) => Engine.RequestScene(Engine.SceneIndex(scenePath));

        public static AsyncOperation LoadSceneAsync(string scenePath)
        {
            var op = new AsyncOperation { Scene = Engine.SceneIndex(scenePath) };
            Engine.Loads.Add(op);
            return op;
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length;
    }

    /// <summary>Plays its clip in game time and reports the end.</summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public VideoClip clip;
        public double time { get; private set; }
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        void Update()
        {
            if (!isPlaying) return;
            time += Time.deltaTime;
            if (time < clip.length) return;
            isPlaying = false;
            loopPointReached?.Invoke(this);
        }
    }
}

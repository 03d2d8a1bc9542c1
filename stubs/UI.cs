// Plain stand-in for the rest of Unity that the scripts name: UI text and sliders
// (UnityEngine.UI, TMPro), scene loading (UnityEngine.SceneManagement) and input actions
// (UnityEngine.InputSystem). The host sends key, button and pointer events to the enabled actions.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : Component { public string text; }
    public class Slider : Component { public float value = 1; }
}

namespace TMPro
{
    public class TextMeshProUGUI : Component { public string text; }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        // Loaded at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.sceneIndex };
    }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext
        {
            internal Vector2 value;
            public bool performed { get; internal set; }
            public TValue ReadValue<TValue>() where TValue : struct => (TValue)(object)value;
        }

        internal static readonly List<InputAction> enabled = new List<InputAction>();
        readonly string path;
        readonly bool onPress, onRelease;
        public event Action<CallbackContext> performed;

        /// <param name="path">The bound control, e.g. "&lt;Keyboard&gt;/w".</param>
        public InputAction(string name, string path, bool onPress = true, bool onRelease = false)
        {
            this.path = path;
            this.onPress = onPress;
            this.onRelease = onRelease;
        }

        public void Enable() { if (!enabled.Contains(this)) enabled.Add(this); }
        public void Disable() => enabled.Remove(this);

        /// <summary>The host's event on a control: a key or button going down or up, or the pointer moving.</summary>
        public static void Send(string path, bool down, Vector2 value = default)
        {
            if (down) Input.held.Add(path); else Input.held.Remove(path);
            foreach (InputAction a in enabled.ToArray())
                if (a.path == path && (down ? a.onPress : a.onRelease))
                    a.performed?.Invoke(new CallbackContext { value = value, performed = true });
        }
    }
}

// Namespaces the scripts name in a using, of which they call nothing.
namespace UnityEngine.Audio { public class AudioMixer { } }
namespace UnityEngine.Jobs { public struct TransformAccess { } }
namespace UnityEngine.Assertions { public static class Assert { } }

/*
 * Starts the game and drives it from typed text commands. Start resets the engine, initialises
 * Rewired, builds the shared assets, registers the scene builders and loads the first scene in
 * that order, since the builders read Assets and must be registered before any scene loads. Run
 * parses one command line and acts on a joystick, a key, a UI button or the frame clock; Wait
 * advances frames and Screen reports what is on show. Set, Add and Make are the helpers that
 * Assets and Scenes build every object with.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Mole.Gameplay;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    using Mole.Controller;

    /// <summary>Unity's part: starts the game and turns typed commands into input, frames and screen output.</summary>
    public static class Game
    {
        public static void Start()
        {
            Engine.Reset();
            ReInput.Initialize(typeof(RewiredConsts.Player), typeof(RewiredConsts.Action), typeof(RewiredConsts.Category), 4);
            Assets.Create();
            Scenes.Register();
            Engine.LoadFirstScene();
        }

        /// <summary>Runs one typed command; only `screen` and a mistyped command return text.</summary>
        public static string Run(string line)
        {
            // Everything after the first # is dropped and runs of spaces collapse: "stick 0 0.5 -1
            // # left" gives the words stick, 0, 0.5, -1.
            var words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            // These helpers throw Mistyped, which the catch below turns into the returned message.
            // Number may use words[i] in its message because Word(i) has already checked it
            // exists.
            string Word(int i) => i < words.Length ? words[i] : throw new Mistyped($"{words[0]}: a word is missing");
            float Number(int i) => float.TryParse(Word(i), out var n) ? n : throw new Mistyped($"not a number: {words[i]}");
            // A joystick index must be an integer from 0 to Count − 1.
            Joystick Pad() => int.TryParse(Word(1), out var j) && j >= 0 && j < ReInput.controllers.Joysticks.Count
                ? ReInput.controllers.Joysticks[j] : throw new Mistyped($"no joystick {words[1]}");
            try
            {
                switch (words[0])
                {
                    case "press": Pad().SetButton(Word(2), true); break;
                    case "release": Pad().SetButton(Word(2), false); break;
                    case "stick":
                        // Both numbers are parsed before the joystick is looked up. For example,
                        // "stick 0 0.5 -1" sets MoveRight to 0.5 and MoveForward to −1 on joystick
                        // 0.
                        float x = Number(2), y = Number(3);
                        Pad().SetAxis("MoveRight", x);
                        Pad().SetAxis("MoveForward", y);
                        break;
                    case "key":
                        // IsDefined rejects numeric words such as "999", which TryParse accepts
                        // for any enum.
                        Engine.PressKey(Enum.TryParse<KeyCode>(Word(1), out var key) && Enum.IsDefined(key) ? key : throw new Mistyped($"no key {words[1]}"));
                        break;
                    case "click":
                        // Only an active and enabled button with exactly this GameObject name
                        // counts; with several, the first that FindObjectsOfType returns is
                        // clicked.
                        var name = Word(1);
                        (UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.isActiveAndEnabled && b.gameObject.name == name)
                            ?? throw new Mistyped($"no active button {name}")).onClick.Invoke();
                        break;
                    case "focus": Engine.Focus(); break;
                    case "wait": Wait(Number(1)); break;
                    case "screen": return Screen();
                    default: return $"unknown command: {words[0]}\n";
                }
            }
            catch (Mistyped e)
            {
                return e.Message + "\n";
            }
            return "";
        }

        /// <summary>A typed command whose own words can't be used; the game's own exceptions pass on.</summary>
        class Mistyped : Exception
        {
            public Mistyped(string message) : base(message) { }
        }

        public static void Wait(float seconds)
        {
            // The frame count is seconds / FrameTime passed through Math.Round, which rounds
            // halves to even; with 0.02 s frames, wait 0.5 runs 25 frames. The loop stops early
            // once a quit is requested.
            for (int i = 0; i < Math.Round(seconds / Engine.FrameTime) && !Engine.QuitRequested; i++) Engine.Frame();
        }

        public static string Screen()
        {
            var s = new StringBuilder($"scene {Engine.ActiveScene}\n");
            foreach (var t in UnityEngine.Object.FindObjectsOfType<TMP_Text>()) s.Append($"text {t.gameObject.name}: {t.text}\n");
            // Only Filled images are reported, with their fill printed to two decimals.
            foreach (var i in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.type == Image.Type.Filled))
                s.Append($"image {i.gameObject.name}: {i.fillAmount:F2}\n");
            foreach (var c in UnityEngine.Object.FindObjectsOfType<KinematicCharacterController>())
                s.Append($"character Player{c.ID}: {c.CurrentState} {c.transform.position} {(c.IsDead ? "dead" : "alive")}{(c.HasHammer ? " hammer" : "")}\n");
            // Only hammers without a parent transform are listed.
            foreach (var h in UnityEngine.Object.FindObjectsOfType<Throwable>().Where(h => h.transform.parent == null))
                s.Append($"hammer {h.transform.position}\n");
            return s.ToString();
        }

        /// <summary>Sets serialized fields by name, as Unity's loader does; a string names an enum value.</summary>
        public static T Set<T>(this T target, params object[] fieldsAndValues)
        {
            // Arguments come as name, value pairs; an odd count fails when reading index i + 1.
            for (int i = 0; i < fieldsAndValues.Length; i += 2)
            {
                var t = target.GetType();
                FieldInfo f;
                while ((f = t.GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) == null) t = t.BaseType;
                var value = fieldsAndValues[i + 1];
                // A string goes through Enum.Parse only for an enum field, so "Filled" becomes
                // Image.Type.Filled while a string field keeps the string.
                f.SetValue(target, value is string name && f.FieldType.IsEnum ? Enum.Parse(f.FieldType, name) : value);
            }
            return target;
        }

        /// <summary>
        /// Returns the new component, so callers can pass it straight on as another field's value.
        /// </summary>
        public static T Add<T>(this GameObject go, params object[] fieldsAndValues) where T : Component, new() => go.AddComponent<T>().Set(fieldsAndValues);

        public static GameObject Make(string name, Vector3 position = default, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            // Parenting with worldPositionStays false and then setting localPosition places the
            // object relative to its parent; a null parent makes it a root object. Activity is set
            // last.
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            go.SetActive(active);
            return go;
        }
    }
}

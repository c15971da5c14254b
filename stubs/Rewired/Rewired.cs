// Stand-in for Rewired (a store asset, not served by any registry). Players and actions come from the
// RewiredConsts classes the host hands to Initialize; each action reads the button or axis of the same
// name on the player's joysticks, and reads nothing while the player's maps of its category are off.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        internal static readonly Dictionary<int, (string name, int category)> Actions = new Dictionary<int, (string, int)>();

        public static PlayerHelper players { get; private set; }
        public static ControllerHelper controllers { get; private set; }

        public static void Initialize(Type playerIds, Type actionIds, Type categoryIds, int joystickCount)
        {
            Actions.Clear();
            foreach (var f in actionIds.GetFields())
            {
                var info = f.GetCustomAttribute<Dev.ActionIdFieldInfoAttribute>();
                Actions[(int)f.GetValue(null)] = (info.friendlyName, (int)categoryIds.GetField(info.categoryName).GetValue(null));
            }
            players = new PlayerHelper
            {
                All = playerIds.GetFields()
                    .Select(f => new Player((int)f.GetValue(null), f.GetCustomAttribute<Dev.PlayerIdFieldInfoAttribute>().friendlyName))
                    .OrderBy(p => p.id).ToList()
            };
            controllers = new ControllerHelper { Joysticks = Enumerable.Range(0, joystickCount).Select(i => new Joystick()).ToList() };
            Engine.InputStep += () => controllers.Joysticks.ForEach(j => j.NextFrame());
        }

        public class PlayerHelper
        {
            internal List<Player> All;
            public IList<Player> Players => All.Where(p => p.id != RewiredConsts.Player.System).ToList();
            public Player GetPlayer(int playerId) => All.First(p => p.id == playerId);
            public Player GetSystemPlayer() => GetPlayer(RewiredConsts.Player.System);
        }

        public class ControllerHelper
        {
            public List<Joystick> Joysticks { get; internal set; }
        }
    }

    public class Controller
    {
        internal HashSet<string> Held = new HashSet<string>(), Now = new HashSet<string>(), Before = new HashSet<string>();
        internal Dictionary<string, float> Axes = new Dictionary<string, float>(), AxesNow = new Dictionary<string, float>();

        /// <summary>The host holds or lets go of the button named after an action.</summary>
        public void SetButton(string action, bool held)
        {
            if (held) Held.Add(action);
            else Held.Remove(action);
        }

        /// <summary>The host sets the axis named after an action.</summary>
        public void SetAxis(string action, float value) => Axes[action] = value;

        internal void NextFrame()
        {
            Before = Now;
            Now = new HashSet<string>(Held);
            AxesNow = new Dictionary<string, float>(Axes);
        }
    }

    public class Joystick : Controller { }

    public struct InputActionSourceData
    {
        public Controller controller;
    }

    public class Player
    {
        readonly HashSet<int> _disabledCategories = new HashSet<int>();

        public int id { get; }
        public string name { get; }
        public bool isPlaying { get; set; }
        public ControllerHelper controllers { get; }

        internal Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            controllers = new ControllerHelper(this);
        }

        IEnumerable<Joystick> Reading(int actionId) =>
            _disabledCategories.Contains(ReInput.Actions[actionId].category) ? Enumerable.Empty<Joystick>() : controllers.Joysticks;

        public float GetAxis(int actionId)
        {
            var name = ReInput.Actions[actionId].name;
            return Mathf.Clamp(Reading(actionId).Sum(j => j.AxesNow.TryGetValue(name, out var v) ? v : j.Now.Contains(name) ? 1 : 0), -1, 1);
        }

        /// <summary>
        /// Gives the same value as GetAxis here; in Rewired the raw value skips the Input
        /// Behavior's processing, such as digital axis simulation.
        /// </summary>
        public float GetAxisRaw(int actionId) => GetAxis(actionId);
        public Vector2 GetAxis2D(int xAction, int yAction) => new Vector2(GetAxis(xAction), GetAxis(yAction));
        public Vector2 GetAxis2DRaw(int xAction, int yAction) => GetAxis2D(xAction, yAction);

        public bool GetButtonDown(int actionId) => GetCurrentInputSources(actionId).Any(s => !s.controller.Before.Contains(ReInput.Actions[actionId].name));

        public bool GetButtonUp(int actionId)
        {
            var name = ReInput.Actions[actionId].name;
            return Reading(actionId).Any(j => !j.Now.Contains(name) && j.Before.Contains(name));
        }

        public bool GetAnyButtonDown() => ReInput.Actions.Keys.Any(GetButtonDown);

        /// <summary>The controllers that hold the action's button now.</summary>
        public IList<InputActionSourceData> GetCurrentInputSources(int actionId) =>
            Reading(actionId).Where(j => j.Now.Contains(ReInput.Actions[actionId].name)).Select(j => new InputActionSourceData { controller = j }).ToList();

        public class ControllerHelper
        {
            readonly Player _player;
            internal ControllerHelper(Player player) { _player = player; maps = new MapHelper(player); }

            public List<Joystick> Joysticks { get; } = new List<Joystick>();
            public MapHelper maps { get; }

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (removeFromOtherPlayers)
                {
                    foreach (var p in ReInput.players.All) p.controllers.Joysticks.Remove((Joystick)controller);
                }
                if (!Joysticks.Contains(controller)) Joysticks.Add((Joystick)controller);
            }

            public class MapHelper
            {
                readonly Player _player;
                internal MapHelper(Player player) => _player = player;

                public void SetMapsEnabled(bool state, int categoryId)
                {
                    if (state) _player._disabledCategories.Remove(categoryId);
                    else _player._disabledCategories.Add(categoryId);
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ActionIdPropertyAttribute : Attribute
    {
        public ActionIdPropertyAttribute(Type type) { }
    }
}

namespace Rewired.Dev
{
    [AttributeUsage(AttributeTargets.Field)]
    public class ActionIdFieldInfoAttribute : Attribute
    {
        public string categoryName, friendlyName;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class PlayerIdFieldInfoAttribute : Attribute
    {
        public string friendlyName;
    }
}

/*
 * Builds each scene's objects in code and registers the builders with Engine under the scene
 * paths. The intro scene holds the managers that load scenes and keep score. The menu and lobby
 * scenes set up button selection, player joining and the match-start countdown. The level builds
 * hazards, hammers, minecarts, cameras, the end-of-round views and the round countdown. Arena and
 * Button hold what several builders share, and all objects are wired by serialized field name
 * through Game's Make, Add and Set, with events and prefabs taken from Assets.
 */
using System;
using System.Reflection;
using Cinemachine;
using Mole.Gameplay;
using Mole.LevelElements;
using Mole.Management;
using Mole.UI;
using Mole.Util;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using UnityEngine.Video;
using static Example.Game;

namespace Example
{
    /// <summary>The scenes, built in code in build-index order.</summary>
    public static class Scenes
    {
        /// <summary>
        /// These paths serve both as the keys in Register and inside the SceneReferences that
        /// Assets.Scene makes, so one string links the two.
        /// </summary>
        public const string Intro = "Assets/Scenes/Intro.unity", MainMenu = "Assets/Scenes/MainMenu.unity",
            Lobby = "Assets/Scenes/Lobby.unity", Level = "Assets/Scenes/Level1.unity";

        public static void Register()
        {
            Engine.AddScene(Intro, BuildIntro);
            Engine.AddScene(MainMenu, BuildMainMenu);
            Engine.AddScene(Lobby, BuildLobby);
            Engine.AddScene(Level, BuildLevel);
        }

        static void BuildIntro()
        {
            var video = Make("Video");
            video.Add<VideoPlayer>("clip", new VideoClip { name = "Intro", length = 2 });
            video.Add<LoadSceneAfterVideo>();

            var managers = Make("Managers");
            var fade = Make("Fade", default, managers.transform, false).Add<Image>("color", new Color(0, 0, 0, 0));
            var loadingScreen = Make("LoadingScreen", default, managers.transform, false);
            var background = Make("Background", default, loadingScreen.transform).Add<Image>();
            // LoadingBar is made with a RectTransform from the start because the cast below needs
            // one, and Make creates its GameObject from a name alone.
            var barObject = new GameObject("LoadingBar", typeof(RectTransform));
            barObject.transform.SetParent(loadingScreen.transform, false);
            ((RectTransform)barObject.transform).sizeDelta = new Vector2(400, 30);
            barObject.Add<RoundModifier>();
            var bar = barObject.Add<ProceduralImage>("type", "Filled");
            var buttons = Make("ButtonPrompt", default, loadingScreen.transform, false);
            buttons.Add<TMP_Text>("text", "Press any button");
            managers.Add<SceneManagement>(
                "_mainMenu", Assets.Scene(MainMenu), "_lobby", Assets.Scene(Lobby), "_levels", Assets.Levels,
                "_fade", fade, "_loadingScreen", loadingScreen, "_backGroundImage", background, "_loadingBar", bar,
                "_buttons", buttons, "_loadingAudioSource", managers.Add<AudioSource>());
            // ScoreManagement is handed the same Assets event and reference objects that the
            // level's DeathObjects, LastPlayerStanding and end-of-round views use.
            managers.Add<ScoreManagement>("_pointsToWin", Assets.PointsToWin, "_playerKilledByEvent", Assets.PlayerKilledBy,
                "_startMatch", Assets.StartMatch, "_endMatch", Assets.MatchOver);
            managers.Add<EventSystem>();
            managers.Add<BuildManager>();
        }

        static void BuildMainMenu()
        {
            var menu = Make("Menu");
            // Play is both the first-selected target and the one reselected when focus returns.
            var play = Button(menu, "Play", "LoadLobby");
            var quit = Make("Quit", default, menu.transform);
            quit.Add<Button>();
            quit.Add<QuitButton>();
            menu.Add<SetFirstSelectedOnEnable>("_selected", play);
            menu.Add<SetSelectedOnFocusGained>("_select", play);
            menu.Add<AssignAllJoysticksToSystemPlayer>();
        }

        static void BuildLobby()
        {
            // Spawn points take names PlayerSpawn0 to 3 in argument order: x = −1, 1, −3, 3 along
            // z = 0.
            Arena(new Vector3(-1, 0, 0), new Vector3(1, 0, 0), new Vector3(-3, 0, 0), new Vector3(3, 0, 0));
            var information = Make("Information", default, null, false);
            information.Add<TMP_Text>("text", "Ready: the match starts when every player stands here");
            // Lobby is created before the zone because the zone needs it, and its zone array is
            // set afterwards, closing the circular reference.
            var lobby = Make("Lobby").Add<Lobby>("_information", information, "_spawnPlayer", Assets.SpawnPlayer, "_allPlayersReady", Assets.AllPlayersReady);
            var zone = Make("ReadyZone", new Vector3(0, 1, 4));
            // The box centred at (0, 1, 4) with size 6 × 2 × 3 spans x −3..3 and z 2.5..5.5, so
            // every spawn point at z = 0 lies outside it and players must walk in.
            zone.Add<BoxCollider>("size", new Vector3(6, 2, 3));
            lobby.Set("_zones", new[] { zone.Add<LobbyZone>("_lobby", lobby) });
            var countdown = Make("Countdown");
            countdown.Add<TMP_Text>();
            countdown.Add<TimerDisplay>("_timer", Assets.LobbyTimer);
            // The countdown object is handed to StartMatchTimer as an object to display, and
            // AllPlayersReady is the same event Lobby raises.
            Make("StartMatchTimer").Add<StartMatchTimer>("_timer", Assets.LobbyTimer, "_allPlayersReady", Assets.AllPlayersReady,
                "_startMatch", Assets.StartMatch, "_gameObjectsToDisplayOnCountdown", new System.Collections.Generic.List<GameObject> { countdown });
            Make("ReturnToMenu").Add<ReturnToMenuOnButtonHold>("_action", RewiredConsts.Action.Pause);
        }

        static void BuildLevel()
        {
            // In the level the spawns lie on x = 0 at z = −3, −1, 1, 3, and the camera that Arena
            // returns gets the matrix manipulator.
            Arena(new Vector3(0, 0, -3), new Vector3(0, 0, -1), new Vector3(0, 0, 1), new Vector3(0, 0, 3))
                .Add<CameraMatrixManipulator>("_matrixContribution", 0.25f);
            var stopSign = Make("StopSign", new Vector3(-6, 0, -6));
            Make("Sign", new Vector3(0, 1.5f, 0), stopSign.transform).Add<MeshRenderer>("sharedMaterial", new Material());
            stopSign.Add<StopSignFade>();
            var deathZone = Make("DeathZone", new Vector3(8, 0.5f, 0));
            deathZone.Add<BoxCollider>("isTrigger", true, "size", new Vector3(2, 1, 2));
            deathZone.Add<DeathObject>("_playerKilledBy", Assets.PlayerKilledBy);
            var pit = Make("Pit", new Vector3(0, -10, 0));
            // The ground is 30 × 30 centred on the origin with its top at y = 0, so anything
            // leaving x or z −15..15 falls into this 200 × 200 trigger at y = −10, which also sets
            // _destroyOnCollision.
            pit.Add<BoxCollider>("isTrigger", true, "size", new Vector3(200, 1, 200));
            pit.Add<DeathObject>("_playerKilledBy", Assets.PlayerKilledBy, "_destroyOnCollision", true);
            // With its 0.3 sphere radius, the hammer placed at y = 0.3 touches the ground top at y
            // = 0.
            UnityEngine.Object.Instantiate(Assets.Hammer, new Vector3(-2, 0.3f, 0), Quaternion.identity);
            foreach (var x in new[] { -10, 10 }) Make("ItemSpawn", new Vector3(x, 1, 10)).Add<SpawnPoint>("_allowedObjects", "Items");
            Make("ItemSpawnHandler").Add<ItemSpawnHandler>("_throwablePrefab", Assets.Hammer, "throwablesInSceneBeginning", 3);

            // SpawnLocation is a non-public nested type of MinecartSpawner, so the field's array
            // is built by reflection: an array of that exact element type, with one element made
            // by Activator and filled by Set.
            var location = typeof(MinecartSpawner).GetNestedType("SpawnLocation", BindingFlags.NonPublic);
            var locations = Array.CreateInstance(location, 1);
            // Set fills the object Activator returned, boxed if SpawnLocation is a struct, and
            // SetValue stores that filled object. Strings such as "x" become enum values only if
            // their field is an enum.
            locations.SetValue(Activator.CreateInstance(location).Set("transform", Make("MinecartSpawn", new Vector3(-14, 0.6f, 5)).transform,
                "direction", "x", "minMinecartSpeed", 4f, "maxMinecartSpeed", 6f), 0);
            Make("MinecartSpawner").Add<MinecartSpawner>("_minecart", Assets.Minecart, "_spawnLocations", locations);

            Make("LastPlayerStanding").Add<LastPlayerStanding>("_playerKilledBy", Assets.PlayerKilledBy, "_roundOver", Assets.RoundOver);
            var group = Make("TargetGroup");
            group.Add<CinemachineTargetGroup>();
            group.Add<CinemachineNullRemover>();
            var playing = Make("PlayingCamera").Add<CinemachineVirtualCamera>();
            var roundOver = Make("RoundOverCamera").Add<CinemachineVirtualCamera>();
            // The switcher gets both virtual cameras and a winner spot at (0, 0, −8).
            Make("EndOfRoundSwitcher").Add<CinemachineEndOfRoundTargetSwitcher>("_roundOver", Assets.RoundOver,
                "_endOfRoundWinnerPosition", Make("WinnerSpot", new Vector3(0, 0, -8)).transform, "_playingPosition", playing, "_roundOverPosition", roundOver);

            var canvas = Make("EndOfRound");
            var scoreView = Make("ScoreView", default, canvas.transform);
            scoreView.Add<ScoreView>("_scoreViewItem", Assets.ScoreItem, "_playerMaterials", Assets.PlayerMaterials);
            Button(scoreView, "Next", "LoadRandomLevel");
            var winView = Make("WinView", default, canvas.transform);
            winView.Add<WinnerNameFetcher>("_name", Make("WinnerName", default, winView.transform).Add<TMP_Text>(), "_playerMaterials", Assets.PlayerMaterials);
            Button(winView, "MainMenu", "LoadMainMenu");
            Button(winView, "Lobby", "LoadLobby");
            canvas.Add<EORDisplayDecider>("_winView", winView, "_scoreView", scoreView, "_matchOver", Assets.MatchOver, "_roundOver", Assets.RoundOver);

            var countdown = Make("RoundCountdown");
            countdown.Add<TMP_Text>();
            countdown.Add<TimerDisplay>("_timer", Assets.RoundTimer);
            // The UnityEvent is built in code. Its listener captures the RoundCountdown object and
            // hides it when Countdown raises completion.
            var onComplete = new UnityEngine.Events.UnityEvent();
            onComplete.AddListener(() => countdown.SetActive(false));
            Make("Countdown").Add<Countdown>("_timer", Assets.RoundTimer, "_mode", "OnStart", "_onComplete", onComplete);
        }

        /// <summary>
        /// Adds a Button plus a SceneManagementButton naming the SceneManagement method to call,
        /// such as "LoadLobby".
        /// </summary>
        static GameObject Button(GameObject parent, string name, string method)
        {
            var button = Make(name, default, parent.transform);
            button.Add<Button>();
            button.Add<SceneManagementButton>("_methodToCall", method);
            return button;
        }

        /// <summary>What the lobby and the level share: camera, ground, player spawn points and their handler.</summary>
        static GameObject Arena(params Vector3[] spawnPoints)
        {
            var camera = Make("Main Camera", new Vector3(0, 15, -10));
            camera.tag = "MainCamera";
            camera.Add<Camera>();
            var ground = Make("Ground", new Vector3(0, -0.5f, 0));
            ground.tag = "Ground";
            ground.Add<BoxCollider>("size", new Vector3(30, 1, 30));
            // Spawn points are named PlayerSpawn0, PlayerSpawn1 and so on, in the order their
            // positions are passed.
            for (int i = 0; i < spawnPoints.Length; i++) Make("PlayerSpawn" + i, spawnPoints[i]).Add<SpawnPoint>("_allowedObjects", "Players");
            Make("PlayerSpawnHandler").Add<PlayerSpawnHandler>("_spawnPlayerEvent", Assets.SpawnPlayer, "_playerPrefab", Assets.Player, "_playerMaterials", Assets.PlayerMaterials);
            // The camera is returned so the level can add its CameraMatrixManipulator to it.
            return camera;
        }
    }
}

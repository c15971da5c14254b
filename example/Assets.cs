using Mole.Management;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnitySceneReference;
using static Example.Game;

namespace Example
{
    using Mole.Controller;

    /// <summary>The project's assets: the Atoms events and references, materials, level data and prefabs.</summary>
    public static class Assets
    {
        public static VoidBaseEventReference StartMatch, RoundOver;
        public static IntEventReference SpawnPlayer, MatchOver;
        public static BoolEventReference AllPlayersReady;
        public static IntPairEventReference PlayerKilledBy;
        public static IntReference PointsToWin;
        public static FloatReference LobbyTimer, RoundTimer;
        public static Material[] PlayerMaterials;
        public static LevelData[] Levels;
        public static GameObject Player;

        public static void Create()
        {
            StartMatch = new VoidBaseEventReference { Event = new VoidEvent() };
            RoundOver = new VoidBaseEventReference { Event = new VoidEvent() };
            SpawnPlayer = new IntEventReference { Event = new IntEvent() };
            MatchOver = new IntEventReference { Event = new IntEvent() };
            AllPlayersReady = new BoolEventReference { Event = new BoolEvent() };
            PlayerKilledBy = new IntPairEventReference { Event = new IntPairEvent() };
            PointsToWin = new IntReference { Value = 3 };
            LobbyTimer = new FloatReference();
            RoundTimer = new FloatReference();
            PlayerMaterials = new[]
            {
                new Material { name = "Red", color = new Color(0.9f, 0.2f, 0.2f) },
                new Material { name = "Blue", color = new Color(0.2f, 0.4f, 0.9f) },
                new Material { name = "Green", color = new Color(0.2f, 0.8f, 0.3f) },
                new Material { name = "Yellow", color = new Color(0.9f, 0.8f, 0.2f) },
            };
            // The preview is a blank placeholder: the level's art is not part of the scripts.
            Levels = new[] { new LevelData { previewImage = new Sprite { name = "Level1Preview" }, scene = Scene(Scenes.Level) } };

            Engine.CreatingAssets = true;
            Player = MakePlayer();
            Engine.CreatingAssets = false;
        }

        public static SceneReference Scene(string path) => new SceneReference { ScenePath = path };

        static GameObject MakePlayer()
        {
            var root = Make("Mole");
            root.tag = "Player";
            var model = Make("Model", Vector3.zero, root.transform);
            model.Add<SkinnedMeshRenderer>("sharedMaterial", new Material());
            var hand = Make("Hand", new Vector3(0, 1, 0.3f), root.transform);
            root.Add<global::KinematicCharacterController.KinematicCharacterMotor>();
            root.Add<Rigidbody>("isKinematic", true);
            root.Add<CapsuleCollider>();
            var reader = root.Add<CharacterInputReader>();
            root.Add<KinematicCharacterController>("_characterInputReader", reader, "_hand", hand.transform);
            var walking = root.Add<WalkingModifier>();
            root.Add<ForceReceiver>();
            root.Add<CharacterInputBinder>("_characterInputReader", reader, "_walkingModifier", walking);
            return root;
        }
    }
}

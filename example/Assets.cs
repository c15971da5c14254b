/*
 * Builds the shared objects that the scenes wire into their components: the Atoms events and value
 * references, four player materials, one level entry and four prefab GameObjects. Create fills the
 * static fields one after another, so a prefab built later can be handed a reference made earlier.
 * The scene builders read these fields when their scene is built. Prefabs are assembled with Make
 * and Add from Game, which create GameObjects and set serialized fields by name.
 */
using Mole.Gameplay;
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
        public static GameObject Player, Hammer, Minecart, ScoreItem;

        public static void Create()
        {
            StartMatch = new VoidBaseEventReference { Event = new VoidEvent() };
            RoundOver = new VoidBaseEventReference { Event = new VoidEvent() };
            SpawnPlayer = new IntEventReference { Event = new IntEvent() };
            MatchOver = new IntEventReference { Event = new IntEvent() };
            AllPlayersReady = new BoolEventReference { Event = new BoolEvent() };
            PlayerKilledBy = new IntPairEventReference { Event = new IntPairEvent() };
            // Each holder of the points-to-win value, ScoreManagement and every score item, is
            // handed this same IntReference object, starting at 3.
            PointsToWin = new IntReference { Value = 3 };
            // The timers are shared. In the lobby, StartMatchTimer and a TimerDisplay get
            // LobbyTimer. In the level, Countdown and a TimerDisplay get RoundTimer.
            LobbyTimer = new FloatReference();
            RoundTimer = new FloatReference();
            // One material per colour; PlayerSpawnHandler, ScoreView and WinnerNameFetcher are all
            // given this one array.
            PlayerMaterials = new[]
            {
                new Material { name = "Red", color = new Color(0.9f, 0.2f, 0.2f) },
                new Material { name = "Blue", color = new Color(0.2f, 0.4f, 0.9f) },
                new Material { name = "Green", color = new Color(0.2f, 0.8f, 0.3f) },
                new Material { name = "Yellow", color = new Color(0.9f, 0.8f, 0.2f) },
            };
            // The preview is a blank placeholder: the level's art is not part of the scripts.
            Levels = new[] { new LevelData { previewImage = new Sprite { name = "Level1Preview" }, scene = Scene(Scenes.Level) } };

            // Every prefab below is built while Engine.CreatingAssets is true, and the flag is
            // cleared once the last one exists.
            Engine.CreatingAssets = true;
            Player = MakePlayer();
            Hammer = MakeHammer();
            Minecart = Make("Minecart");
            Minecart.Add<BoxCollider>("size", new Vector3(1.2f, 1, 1.2f));
            Minecart.Add<Rigidbody>("useGravity", false);
            Minecart.Add<Mole.LevelElements.Minecart>();
            // ScoreItem comes after PointsToWin and StartMatch are assigned because it is handed
            // both, and Set stores whatever the field holds at that moment, which would be null
            // before that point.
            ScoreItem = MakeScoreItem();
            Engine.CreatingAssets = false;
        }

        /// <summary>
        /// Both the level entry above and the SceneManagement in the intro get their scene
        /// references this way, from the Scenes path constants.
        /// </summary>
        public static SceneReference Scene(string path) => new SceneReference { ScenePath = path };

        /// <summary>
        /// Builds the mole prefab: child objects for the model, hand, dash line and indicators,
        /// then the motor, controller, input and every state modifier on the root, cross-wired by
        /// field name.
        /// </summary>
        static GameObject MakePlayer()
        {
            var root = Make("Mole");
            root.tag = "Player";
            var model = Make("Model", Vector3.zero, root.transform);
            model.Add<SkinnedMeshRenderer>("sharedMaterial", new Material());
            var hand = Make("Hand", new Vector3(0, 1, 0.3f), root.transform);
            var dashLine = Make("DashLine", Vector3.zero, root.transform);
            dashLine.Add<LineRenderer>();
            dashLine.Add<DashLine>();
            var chargeIndicator = Make("ChargeIndicator", Vector3.zero, root.transform);
            var leapIndicator = Make("LeapIndicator", Vector3.zero, root.transform, false);
            leapIndicator.Add<MeshRenderer>("sharedMaterial", new Material());
            var stunIcon = Make("StunIcon", new Vector3(0, 2.5f, 0), root.transform, false);
            stunIcon.Add<StunIcon>();

            root.Add<global::KinematicCharacterController.KinematicCharacterMotor>();
            root.Add<Rigidbody>("isKinematic", true);
            root.Add<CapsuleCollider>();
            var reader = root.Add<CharacterInputReader>();
            root.Add<KinematicCharacterController>("_characterInputReader", reader, "_hand", hand.transform);
            var walking = root.Add<WalkingModifier>();
            var forceReceiver = root.Add<ForceReceiver>();
            // Layer masks are bit sets: 1 selects layer 0 alone and 1 << 8 = 256 selects layer 8
            // alone.
            var digging = root.Add<DiggingModifier>("_model", model.transform, "_undigLayer", (LayerMask)1, "_digLayer", (LayerMask)(1 << 8), "_dashLine", dashLine.GetComponent<DashLine>());
            var dash = root.Add<DashModifier>();
            var charge = root.Add<HammerChargeModifier>("_indicator", chargeIndicator);
            var leap = root.Add<HammerLeapModifier>("_indicator", leapIndicator.transform);
            var stunned = root.Add<StunnedModifier>("_stunIcon", stunIcon);
            var death = root.Add<DeathModifier>();
            // Only WalkingModifier stays enabled among the modifiers, matching
            // CharacterStateMachine.Awake taking walking as its current state. SwitchTo disables
            // only the current modifier, so another left on here would not be turned off by it.
            foreach (Behaviour state in new Behaviour[] { digging, dash, charge, leap, stunned, death }) state.enabled = false;
            var thrower = root.Add<Thrower>("_hand", hand.transform, "_throwDirection", new Vector2(1, 0.3f), "_throwStrength", 15f);
            root.Add<Outline>();
            // The binder and the state machine receive the same modifier instances created above,
            // so both act on one set of components.
            root.Add<CharacterInputBinder>("_characterInputReader", reader, "_walkingModifier", walking, "_diggingModifier", digging,
                "_hammerChargeModifier", charge, "_dashModifier", dash, "_hammerLeapModifier", leap);
            root.Add<CharacterStateMachine>("_characterInputReader", reader, "_forceReceiver", forceReceiver, "_thrower", thrower,
                "_walkingModifier", walking, "_diggingModifier", digging, "_dashModifier", dash, "_hammerChargeModifier", charge,
                "_hammerLeapModifier", leap, "_stunnedModifier", stunned, "_deathModifier", death);
            return root;
        }

        /// <summary>
        /// Builds the row template that ScoreView is handed. Its root starts inactive, and its
        /// Progress image is Filled at fill 0, the string "Filled" being parsed to Image.Type by
        /// Set.
        /// </summary>
        static GameObject MakeScoreItem()
        {
            var item = Make("ScoreItem", default, null, false);
            item.Add<ScoreViewItem>("_pointsToWin", PointsToWin, "_startMatch", StartMatch,
                "_label", Make("Label", default, item.transform).Add<TMPro.TMP_Text>(),
                "_background", Make("Background", default, item.transform).Add<UnityEngine.UI.Image>(),
                "_bar", Make("Bar", default, item.transform).Add<UnityEngine.UI.Image>(),
                "_scoreProgress", Make("Progress", default, item.transform).Add<UnityEngine.UI.Image>("type", "Filled", "fillAmount", 0f));
            return item;
        }

        static GameObject MakeHammer()
        {
            var hammer = Make("Hammer");
            hammer.Add<Rigidbody>();
            hammer.Add<SphereCollider>("radius", 0.3f);
            // Each Add returns the component it created, so the particle system and outline added
            // to the hammer itself become Throwable's fields.
            hammer.Add<Throwable>("_particles", hammer.Add<ParticleSystem>(), "_outline", hammer.Add<Outline>());
            return hammer;
        }
    }
}

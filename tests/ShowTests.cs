/*
 * Checks what the player sees by driving the game with scripted input and reading components
 * afterwards: material alphas and colours, the camera's blended projection, rounded-corner radii,
 * a line renderer's growing and shrinking path, an animator trigger and a turning transform. Each
 * test restarts the game, sets up a level or fight through the Play helpers, moves time forward
 * with wait commands and then compares values.
 */
using Example;
using Mole.Controller;
using Mole.Util;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.UI.ProceduralImage;
using Xunit;

namespace Mole.Tests
{
    /// <summary>The pieces that only show, read off the stand-in's renderers, camera and graphics.</summary>
    public class ShowTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test begins from a freshly started
        /// game rather than from state left by the one before.
        /// </summary>
        public ShowTests() => Game.Start();

        [Fact]
        public void TheStopSignFadesInAsTheNearestPlayerComes()
        {
            Play.Fight(0);
            var sign = Play.Find("StopSign").transform;
            var material = Play.Find("Sign").GetComponent<MeshRenderer>().material;
            Assert.Equal(0, material.color.a);
            Play.WalkTo(0, sign.position + new Vector3(0, 0, 2));
            var distance = Vector3.Distance(sign.position, Play.Character(0).transform.position);
            // About 2 units away, alpha is (4 - 2) / 3.5 ≈ 0.571; the real distance is measured
            // because walking may not stop exactly on the target.
            Assert.Equal((4 - distance) / 3.5f, material.color.a, 3);
            Play.WalkTo(0, sign.position);
            // The same formula gives 4 / 3.5 ≈ 1.14 here and -0.86 at 7 units, so alpha is
            // expected to stay within 0 to 1.
            Assert.Equal(1, material.color.a);
            Play.WalkTo(0, sign.position + new Vector3(0, 0, 7));
            Assert.Equal(0, material.color.a);
        }

        [Fact]
        public void TheCameraBlendsPerspectiveAndOrthographicProjections()
        {
            Play.Level(0);
            var camera = Camera.main;
            // The orthographic matrix is rebuilt only with Size, so it keeps the near plane it had then.
            void AssertBlend(float near, float orthoNear, float size)
            {
                var perspective = Matrix4x4.Perspective(60, camera.aspect, near, 5000);
                var ortho = Matrix4x4.Ortho(-size * camera.aspect, size * camera.aspect, -size, size, orthoNear, 5000);
                // Each of the 16 elements must lie a quarter of the way from the perspective value
                // to the orthographic one, to four decimals.
                for (int i = 0; i < 16; i++) Assert.Equal(Mathf.Lerp(perspective[i], ortho[i], 0.25f), camera.projectionMatrix[i], 4);
            }
            AssertBlend(0.1f, 0.1f, 10);
            var manipulator = camera.GetComponent<CameraMatrixManipulator>();
            manipulator.NearClippingPlane = 1;
            // Only the perspective part follows the new near plane; the orthographic part keeps
            // 0.1 until Size is set.
            AssertBlend(1, 0.1f, 10);
            manipulator.Size = 5;
            AssertBlend(1, 1, 5);
        }

        [Fact]
        public void ProceduralImagesTakeTheirRadiiFromTheirModifier()
        {
            Play.Ready(0);
            var bar = Play.Find("LoadingBar").GetComponent<ProceduralImage>();
            Assert.Equal(new Vector4(15, 15, 15, 15), bar.Info.radius);
            Assert.Equal(400, bar.Info.width);
            Assert.Equal("procedural_ui_image_default_sprite", bar.sprite.name);
            Assert.True(EmptySprite.IsEmptySprite(bar.sprite));

            var free = new GameObject("Free", typeof(RectTransform), typeof(FreeModifier), typeof(ProceduralImage));
            free.GetComponent<FreeModifier>().Radius = new Vector4(1, 2, 3, 4);
            Assert.Equal(new Vector4(1, 2, 3, 4), free.GetComponent<ProceduralImage>().Info.radius);
            var uniform = new GameObject("Uniform", typeof(RectTransform), typeof(UniformModifier), typeof(ProceduralImage));
            uniform.GetComponent<UniformModifier>().Radius = 7;
            Assert.Equal(new Vector4(7, 7, 7, 7), uniform.GetComponent<ProceduralImage>().Info.radius);
            var edge = new GameObject("Edge", typeof(RectTransform), typeof(OnlyOneEdgeModifier), typeof(ProceduralImage));
            edge.GetComponent<OnlyOneEdgeModifier>().Side = OnlyOneEdgeModifier.ProceduralImageEdge.Left;
            edge.GetComponent<OnlyOneEdgeModifier>().Radius = 5;
            // With the left side chosen, only the first and last components take the radius and
            // the other two stay 0.
            Assert.Equal(new Vector4(5, 0, 0, 5), edge.GetComponent<ProceduralImage>().Info.radius);
        }

        [Fact]
        public void TheDashLineRunsTowardTheTargetInTheMolesColour()
        {
            Play.Fight(0, 1);
            var (back, front) = Play.Lineup();
            Play.Tap(back, "Dig");
            Play.Run("wait 0.2");
            var line = Play.Character(back).GetComponentInChildren<LineRenderer>();
            var from = Play.Character(back).transform.position;
            var to = Play.Character(front).transform.position;
            Assert.Equal(Assets.PlayerMaterials[back].color.r, line.startColor.r);
            Assert.Equal(0.75f, line.startColor.a);
            // Distances are measured from the mole's position lowered by 0.791, the height the
            // line is drawn at.
            float Along(int i) => Vector3.Distance(from + new Vector3(0, -0.791f, 0), line.GetPosition(i));
            var reached = Along(1);
            Assert.Equal(from.y - 0.791f, line.GetPosition(1).y, 3);
            // Reached length plus the rest of the way to the lowered target equals the full
            // distance, which holds only when the tip lies on the straight path between them.
            Assert.Equal(Vector3.Distance(from, to), reached + Vector3.Distance(line.GetPosition(1), to + new Vector3(0, -0.791f, 0)), 3);
            Assert.True(Along(0) < reached);
            Play.Run("wait 0.1");
            // The tip moves further along after 0.1 s, then after another 0.75 s pulls back short
            // of its first measured reach.
            Assert.True(Along(1) > reached);
            Play.Run("wait 0.75");
            Assert.True(Along(1) < reached);
        }

        [Fact]
        public void WithoutFadingTheLeapIndicatorShowsAtFullAlphaInTheMolesColour()
        {
            // The private flag is changed on the player asset before the fight, so the spawned
            // character carries it.
            Assets.Player.GetComponent<HammerLeapModifier>().Set("_fadeIndicatorAlpha", false);
            Play.Fight(0);
            var indicator = Play.Child(Play.Character(0), "LeapIndicator").GetComponent<MeshRenderer>();
            Play.Tap(0, "Dig");
            Play.Tap(0, "Attack");
            Assert.True(indicator.gameObject.activeSelf);
            Assert.Equal(Assets.PlayerMaterials[0].color.r, indicator.material.color.r);
            Assert.Equal(1, indicator.material.color.a);
        }

        [Fact]
        public void TheConditionalTriggerSetsOneTriggerAtATime()
        {
            var animator = new GameObject("Animator", typeof(Animator)).GetComponent<Animator>();
            var task = new SetParameterTriggerConditional
            {
                parameter = new BBParameter<Vector3> { value = Vector3.zero },
                value = new BBParameter<Vector3> { value = Vector3.zero },
                currentTriggerName = new BBParameter<string>(),
                trueTriggerName = new BBParameter<string> { value = "Idle" },
                falseTriggerName = new BBParameter<string> { value = "Run" },
            };
            task.Execute(animator);
            Assert.True(animator.GetBool("Idle"));
            task.parameter.value = Vector3.one;
            task.Execute(animator);
            Assert.False(animator.GetBool("Idle"));
            Assert.True(animator.GetBool("Run"));
            animator.ResetTrigger("Run");
            task.Execute(animator);
            // With the outcome unchanged, Run is not set again after being reset; a trigger fires
            // only when the outcome changes.
            Assert.False(animator.GetBool("Run"));
            task.invertCondition = true;
            // Inverting turns the still-unequal vectors into a true result, so Idle fires again.
            task.Execute(animator);
            Assert.True(animator.GetBool("Idle"));
        }

        [Fact]
        public void SmoothRotationTurnsTowardTheHorizontalVelocity()
        {
            var mover = new GameObject("Mover", typeof(CharacterController), typeof(SmoothRotation));
            var controller = mover.GetComponent<CharacterController>();
            controller.velocity = new Vector3(1, 5, 0);
            Play.Run("wait 0.5");
            // The vertical 5 is ignored; the horizontal part (1, 0, 0) points along +x, a yaw of
            // 90 degrees.
            Assert.Equal(90, mover.transform.eulerAngles.y, 1);
            controller.velocity = Vector3.up;
            Play.Run("wait 0.5");
            // A straight-up velocity has no horizontal direction, so the previous heading is kept.
            Assert.Equal(90, mover.transform.eulerAngles.y, 1);
        }
    }
}

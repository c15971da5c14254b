/*
 * Checks start-up: the intro giving way to the main menu, the menu's default selection and quit
 * button, and an F1 reload that must not duplicate the managers. Time moves only through Game.Run
 * commands, and parallel runs are disabled because every test restarts the same global game.
 */
using Example;
using Mole.Management;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mole.Tests
{
    public class StartTests
    {
        public StartTests() => Game.Start();

        [Fact]
        public void IntroShowsThenLoadsTheMenuWhenTheClipEnds()
        {
            Assert.StartsWith("scene Assets/Scenes/Intro.unity", Game.Run("screen"));
            Game.Run("wait 1.9");
            Assert.Equal(Scenes.Intro, Engine.ActiveScene);
            // The intro clip ends between 1.9 and 2.1 seconds, when the menu takes over.
            Game.Run("wait 0.2");
            Assert.Equal(Scenes.MainMenu, Engine.ActiveScene);
        }

        [Fact]
        public void MenuSelectsPlayOnOpenAndOnFocusAndQuits()
        {
            Game.Run("wait 2.2");
            var play = Play.Find("Play");
            Assert.Same(play, EventSystem.current.currentSelectedGameObject);
            EventSystem.current.SetSelectedGameObject(Play.Find("Quit"));
            // Regaining focus moves the selection back to Play.
            Game.Run("focus");
            Assert.Same(play, EventSystem.current.currentSelectedGameObject);
            Game.Run("click Quit");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void F1ReloadsTheIntroAndKeepsTheManagersSingle()
        {
            Game.Run("wait 2.2");
            Game.Run("key F1");
            Game.Run("wait 0.1");
            Assert.Equal(Scenes.Intro, Engine.ActiveScene);
            Game.Run("wait 0.1");
            // After the reload exactly one of each manager must exist, so the new intro must not
            // add a second copy.
            Assert.Single(Object.FindObjectsOfType<SceneManagement>());
            Assert.Single(Object.FindObjectsOfType<ScoreManagement>());
            Game.Run("wait 2.1");
            Assert.Equal(Scenes.MainMenu, Engine.ActiveScene);
        }
    }
}

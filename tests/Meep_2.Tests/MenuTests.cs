/*
 * Drives the running game's menu through simulated keys and pad buttons and checks the resulting
 * menu state. Each test is an iterator handed to Run, so every yield gives control back to the
 * game before the next step runs. Fresh resets the shared state between cases; its argument picks
 * the trial or full game, which the wrap test relies on. Tests that leave the menu set GameState
 * back, so later tests start from the menu.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Meep_2.Tests.GameHost;

namespace Meep_2.Tests
{
    public class MenuTests
    {
        [Fact]
        public void EnterOnTheStartScreenOpensTheMenuWithTheTimesLoaded()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                // Deleting the save folder and building a new device means LoadTimes has no file
                // to read, so every slot comes back empty.
                if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
                Game1.sharedSaveDevice = new EasyStorage.SharedSaveDevice();
                Assets.saveDevice = Game1.sharedSaveDevice;
                // With HasLoadedSave false, Game1.Update calls LoadTimes on the update that leaves
                // the start screen, which is what this test observes.
                Assets.HasLoadedSave = false;
                GameProperties.GameState = GameProperties.GameStates.Menu;
                MenuObject.MenuState = MenuObject.MenuStates.PressStart;
                yield return 3;
                // Waiting on the start screen alone must not load the times.
                Assert(!Assets.HasLoadedSave, "no times are loaded before a device is chosen");
                yield return Tap(Keys.Enter);
                Assert(MenuObject.MenuState == MenuObject.MenuStates.Menu, "Enter opens the main menu");
                Assert(Assets.HasLoadedSave && Assets.MeepTimes[1] == "No time set...", "the times are loaded");
            }
        }

        [Fact]
        public void LoadTimesOpensTheFirstLevelsAndTwoPastEachSavedTime()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                // After Fresh, levels 0 to 3 are open with no saved file, so two levels past
                // nothing saved means the first four.
                Fresh(true);
                Assert(Assets.MeepTimes[0] == "No time set..." && Assets.MeepTimes[29] == "No time set...", "with no file every slot is empty");
                Assert(GameProperties.LevelUnlocked[3] && !GameProperties.LevelUnlocked[4], "with no file levels 0 to 3 are open");

                // The time is written in the same format TimeSpan.ToString produces, so LoadTimes
                // parses it like a real best time.
                Assets.MeepTimes[5] = "00:00:30.5000000";
                Assets.SaveTimes();
                // Clearing the slot and every unlock flag first proves that the values after
                // LoadTimes come from the file and not from memory.
                Assets.MeepTimes[5] = null;
                for (int i = 0; i < 30; i++) GameProperties.LevelUnlocked[i] = false;
                Assets.LoadTimes();
                Assert(Assets.MeepTimes[5] == "00:00:30.5000000" && Assets.MeepTimes[6] == "No time set...", "the saved times are read back");
                // A time in slot 5 opens up to slot 5 + 2 = 7, so level 8 stays locked.
                Assert(GameProperties.LevelUnlocked[0] && GameProperties.LevelUnlocked[7] && !GameProperties.LevelUnlocked[8], "a time in slot 5 opens 0 to 7");
                yield break;
            }
        }

        [Fact]
        public void EnterInTheLevelListStartsOnlyAnOpenLevel()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                Fresh(false);
                MenuObject.MenuState = MenuObject.MenuStates.ShowLevelList;
                MenuObject.ActiveMenuItem = 0;
                // Level 4 is locked because no time is saved, so Enter here must neither fade out
                // nor start play.
                MenuObject.ActiveLevel = 4;
                yield return Tap(Keys.Enter);
                yield return 5;
                Assert(MenuObject.TransitionState == MenuObject.TransitionStates.None && GameProperties.GameState == GameProperties.GameStates.Menu, "a locked level starts nothing");

                yield return Tap(Keys.Up);
                yield return Tap(Keys.Enter);
                // Up moves from 4 to 3, which is open, so Enter starts the fade-out with
                // ActiveLevel set to 3.
                Assert(MenuObject.TransitionState == MenuObject.TransitionStates.FadeOut && GameProperties.ActiveLevel == 3, "an open level fades out");
                yield return Until(() => GameProperties.GameState == GameProperties.GameStates.Play, "play", 120);
                GameProperties.GameState = GameProperties.GameStates.Menu;
            }
        }

        [Fact]
        public void DownInTheOptionsLetsLeftLowerTheMusicVolumeAndTheDPadPicksTheRows()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                Fresh(true);
                MenuObject.MenuState = MenuObject.MenuStates.Options;
                // Row 0 is the sound effects and row 1 the music, so one Down moves the ten Left
                // presses onto the music volume only.
                MenuObject.ActiveMenuSubItem = 0;
                GameProperties.SoundFXVol = GameProperties.SoundMusicVol = 1;
                yield return Tap(Keys.Down);
                yield return Tap(Keys.Left, 10);
                Assert(GameProperties.SoundMusicVol < 1 && GameProperties.SoundFXVol == 1, "the music volume went down");
                yield return Pad(PlayerIndex.One, Buttons.DPadUp);
                Assert(MenuObject.ActiveMenuSubItem == 0, "D-pad up picks the sound effects");
                yield return Pad(PlayerIndex.One, Buttons.DPadDown);
                Assert(MenuObject.ActiveMenuSubItem == 1, "D-pad down picks the music");
            }
        }

        [Fact]
        public void UpAndDownWrapInTheTrialMenuStopOnQuitInTheFullGameAndPadBGoesBackToTheStart()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                Fresh(true);
                MenuObject.ActiveMenuItem = 0;
                // In the trial menu there are six entries, 0 to 5, and Up and Down wrap between
                // both ends.
                yield return Tap(Keys.Up);
                Assert(MenuObject.ActiveMenuItem == 5, "Up from the first entry goes to Quit Game");
                yield return Tap(Keys.Down);
                Assert(MenuObject.ActiveMenuItem == 0, "Down from Quit Game goes to the first entry");

                Fresh(false);
                // In the full game Quit Game is entry 4, and Down stops there instead of wrapping.
                MenuObject.ActiveMenuItem = 4;
                yield return Tap(Keys.Down);
                Assert(MenuObject.ActiveMenuItem == 4, "in the full game Down stays on Quit Game");
                yield return Pad(PlayerIndex.One, Buttons.B);
                Assert(MenuObject.MenuState == MenuObject.MenuStates.PressStart, "B goes back to the start screen");
            }
        }

        [Fact]
        public void HoldingDownAndUpScrollsHowToPlayBetweenItsEnds()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                Fresh(true);
                MenuObject.MenuState = MenuObject.MenuStates.Howtoplay;
                // The scroll is clamped between 0 and 1600. Starting 20 short of either end, ten
                // presses are enough to hit the limit, which the assertions then find unchanged.
                MenuObject.HowtoplayRect.Y = 1580;
                yield return Tap(Keys.Down, 10);
                Assert(MenuObject.HowtoplayRect.Y == 1600, "Down scrolls to the end and stops there");
                MenuObject.HowtoplayRect.Y = 20;
                yield return Tap(Keys.Up, 10);
                Assert(MenuObject.HowtoplayRect.Y == 0, "Up scrolls back and stops at the top");
            }
        }

        [Fact]
        public void QuitGameOpensTheCreditsWherePadBExits()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                Fresh(true);
                MenuObject.ActiveMenuItem = 5;
                yield return Tap(Keys.Enter);
                yield return Until(() => MenuObject.MenuState == MenuObject.MenuStates.Credits, "the credits", 300);
                // B is held, not tapped, until the game reports the Exit state.
                Button(PlayerIndex.One, Buttons.B, true);
                yield return Until(() => GameProperties.GameState == GameProperties.GameStates.Exit, "B to exit", 60);
                // The game keeps running for the other tests.
                GameProperties.GameState = GameProperties.GameStates.Menu;
                MenuObject.MenuState = MenuObject.MenuStates.Menu;
                // Releasing B and waiting for the pad to report it up keeps the next test from
                // starting with B still held.
                Button(PlayerIndex.One, Buttons.B, false);
                yield return Until(() => GamePad.GetState(PlayerIndex.One).IsButtonUp(Buttons.B), "B up", 60);
            }
        }

        [Fact]
        public void UnlockFullGameInTheTrialShowsTheMarketplaceRefusal()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                Fresh(true);
                MenuObject.ActiveMenuItem = 4;
                TextWriter console = Console.Out;
                StringWriter output = new StringWriter();
                // Console output is captured only around the Enter press and restored before the
                // assertions, so a failing assertion does not leave the console redirected.
                Console.SetOut(output);
                yield return Tap(Keys.Enter);
                Console.SetOut(console);
                Assert(output.ToString().Contains("Meep Meep Marketplace Information: "), "the marketplace refuses");
                Assert(Guide.IsTrialMode, "the game stays in trial mode");
            }
        }
    }
}

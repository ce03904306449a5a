/*
 * Plays levels in the running game and checks timing, saving, medals, ghosts, pausing, restarts,
 * drawing and music. Each test starts from Fresh, and most reach play through StartLevel, which
 * sets single player and waits past the goal display and countdown. PlaceOnTop ends a level at
 * once by dropping player one or two onto the topmost ledge, after which Game1.Victory scores it.
 * Each test ends by returning GameState to the menu so the shared game is ready for the next one.
 */
using System;
using System.Collections;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Meep_2.Tests.GameHost;

namespace Meep_2.Tests
{
    public class PlayTests
    {
        /// <summary>Puts a Meep just above the topmost ledge, from which it bounces past the top.</summary>
        public static void PlaceOnTop(MeepScreenObject meep)
        {
            // Y grows downward, so the topmost object is the one with the smallest Y. Only objects
            // with TypeIndex below 19 count as ledges. The level must hold at least one; otherwise
            // top stays -1 and the collRect lookup throws.
            Levels.TotalLevelObject level = Levels.ActiveLevelObject;
            int top = -1;
            for (int i = 0; i < level.Position.Length; i++)
                if (level.TypeIndex[i] < 19 && (top < 0 || level.Position[i].Y < level.Position[top].Y)) top = i;
            // The offsets of 45 and 90 place the Meep above the middle of the ledge's collision
            // rectangle, and zeroing the velocity lets it drop from rest.
            meep.MeepPosition = new Vector2(level.collRect[top].Center.X - 45, level.collRect[top].Top - 90);
            meep.Velocity = Vector2.Zero;
        }

        /// <summary>The file's line count, or 0 while it is missing or still being written.</summary>
        static int LinesIn(string path)
        {
            // Missing files and files locked while being written both raise IOException or a
            // subclass, so a caller polling for a complete file sees 0 until it can be read.
            try { return File.ReadAllLines(path).Length; }
            catch (IOException) { return 0; }
        }

        static IEnumerable StartLevel(int level)
        {
            // Single player is set before the level is chosen, because SetActiveLevel picks the
            // level for the current mode, as the level test relies on.
            GameProperties.GameMode = GameProperties.GameModes.SinglePlayer;
            Levels.SetActiveLevel(level);
            GameProperties.GameState = GameProperties.GameStates.Play;
            // Returns only after the goal display and countdown have passed, allowing up to 600
            // steps.
            yield return Until(() => GameProperties.PlayState == GameProperties.PlayStates.Play, "play", 600);
        }

        [Fact]
        public void ReachingTheTopSavesABetterTimeWithItsMedalAndGhostAndOpensTwoLevelsAndTheRetryShowsTheGhost()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                Fresh(true);
                string ghost = Path.Combine(SaveFolder, "Meep2TimeSaves", "MeepGhost_3.sav");
                MenuObject.MenuState = MenuObject.MenuStates.ShowLevelList;
                MenuObject.ActiveMenuItem = 0;
                // Level 3 is open on a fresh save, and its ghost file is named after the level,
                // MeepGhost_3.sav.
                MenuObject.ActiveLevel = 3;
                yield return Tap(Keys.Enter);
                yield return Until(() => GameProperties.PlayState == GameProperties.PlayStates.Play && GameProperties.GameState == GameProperties.GameStates.Play, "play", 800);
                // The 30-step wait gives the run some recorded ghost frames before the Meep is
                // moved to the top.
                yield return 30;
                PlaceOnTop(Game1.Meeps[0]);
                yield return Until(() => GameProperties.PlayState == GameProperties.PlayStates.Victory, "victory", 200);
                string time = Assets.MeepTimes[3];
                Assert(time == Levels.LevelTimer.ToString() && GameProperties.ActiveTrophy == "Gold", "the time and the gold medal");
                Assert(File.ReadAllLines(Path.Combine(SaveFolder, "Meep2TimeSaves", "MeepTime.sav"))[3] == time, "the time is saved");
                // A best time on level 3 opens 3 + 2 = 5, so levels 4 and 5 open and level 6 stays
                // locked.
                Assert(GameProperties.LevelUnlocked[5] && !GameProperties.LevelUnlocked[6], "levels 4 and 5 open");
                MeepScreenObject meep = Game1.Meeps[0];
                // The ghost file is complete when it has ActiveGhostFrame + 1 lines, and LinesIn
                // returns 0 until it can be read.
                yield return Until(() => LinesIn(ghost) == meep.ActiveGhostFrame + 1, "the whole ghost file");
                Vector2[] run = meep.GhostPositionRecorder;
                int last = meep.ActiveGhostFrame - 1;

                // Space on the level-complete screen retries the level. The first and last
                // recorded frames must match the ghost player's data, so the whole run was loaded.
                yield return Tap(Keys.Space);
                Assert(meep.GhostPositionPlayer[0] == run[0] && meep.GhostPositionPlayer[last] == run[last], "the retry loads the saved run for the ghost");
                yield return Until(() => GameProperties.PlayState == GameProperties.PlayStates.Play, "play again", 600);
                bool shown = meep.ShowGhost;
                yield return Pad(PlayerIndex.One, Buttons.Y);
                Assert(meep.ShowGhost != shown, "Y hides the ghost");
                yield return Pad(PlayerIndex.One, Buttons.Y);
                Assert(meep.ShowGhost == shown, "Y shows it again");
                // Adding 45 seconds makes this finish slower than the saved best, so the stored
                // time stays the same and only Bronze is given.
                Levels.LevelTimer += TimeSpan.FromSeconds(45);
                PlaceOnTop(Game1.Meeps[0]);
                yield return Until(() => GameProperties.PlayState == GameProperties.PlayStates.Victory, "victory again", 200);
                Assert(Assets.MeepTimes[3] == time && GameProperties.ActiveTrophy == "Bronze", "a slower finish keeps the time and gets bronze");
                GameProperties.GameState = GameProperties.GameStates.Menu;
            }
        }

        /// <summary>What player one's view draws in the given play state.</summary>
        static Color[] DrawView(GameProperties.PlayStates state)
        {
            // The play state is set only for this one draw and restored before the pixels are read
            // back.
            GameProperties.PlayStates was = GameProperties.PlayState;
            GameProperties.PlayState = state;
            // The device is taken from a loaded texture because the tests hold no reference to the
            // Game1 instance.
            GraphicsDevice device = Assets.Black.GraphicsDevice;
            using (RenderTarget2D target = new RenderTarget2D(device, 1280, 720))
            using (SpriteBatch batch = new SpriteBatch(device))
            {
                device.SetRenderTarget(target);
                // Only player one's view is drawn, so HUD elements from Game1.Draw are not part of
                // the compared pixels.
                Game1.Meeps[0].Draw(batch, device);
                device.SetRenderTarget(null);
                GameProperties.PlayState = was;
                Color[] pixels = new Color[1280 * 720];
                target.GetData(pixels);
                return pixels;
            }
        }

        [Fact]
        public void TheLevelInfoIsDrawnInTheCountdownAndNotInPlay()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                Fresh(true);
                yield return StartLevel(1);
                // The Victory state serves as the baseline, a view without the level info, for the
                // two comparisons below.
                Color[] plain = DrawView(GameProperties.PlayStates.Victory);
                Assert(!plain.AsSpan().SequenceEqual(DrawView(GameProperties.PlayStates.CountDown)), "the countdown shows the level info");
                Assert(plain.AsSpan().SequenceEqual(DrawView(GameProperties.PlayStates.Play)), "play does not");
                GameProperties.GameState = GameProperties.GameStates.Menu;
            }
        }

        [Fact]
        public void SpaceJumpsInMidAir()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                Fresh(true);
                yield return StartLevel(1);
                MeepScreenObject meep = Game1.Meeps[0];
                // Placed high above the level and falling at 10 per step, so the Meep is surely in
                // mid-air when Space is read.
                meep.MeepPosition = new Vector2(1100, -100);
                meep.Velocity = new Vector2(0, 10);
                Key(Keys.Space, true);
                // Space is held until the keyboard reports it down, so the jump has been applied
                // before the velocity is checked.
                yield return Until(() => Keyboard.GetState().IsKeyDown(Keys.Space), "Space down", 60);
                Assert(meep.Velocity.Y <= -13, "Space jumps");
                Key(Keys.Space, false);
                GameProperties.GameState = GameProperties.GameStates.Menu;
            }
        }

        [Fact]
        public void PPausesAndResumesAndPadBInThePauseFadesBackToTheMenu()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                Fresh(true);
                yield return StartLevel(1);
                yield return Tap(Keys.P);
                Assert(GameProperties.PlayState == GameProperties.PlayStates.Pause, "P pauses");
                yield return Tap(Keys.P);
                Assert(GameProperties.PlayState == GameProperties.PlayStates.Play, "P resumes");
                // The third P pauses again, so that pad B is read on the pause screen, where it
                // starts the fade back to the menu.
                yield return Tap(Keys.P);
                yield return Pad(PlayerIndex.One, Buttons.B);
                Assert(Assets.FejdaUt, "B leaves");
                // The fade-out takes 51 updates from a clear screen, within the 120 allowed,
                // before Game1 switches to the menu.
                yield return Until(() => GameProperties.GameState == GameProperties.GameStates.Menu, "the menu", 120);
                Assert(MenuObject.TransitionState == MenuObject.TransitionStates.FadeIn && !Assets.FejdaUt, "the menu fades in");
            }
        }

        [Fact]
        public void TwentyMinutesRunOutOfTimeAndPadARestartsTheLevel()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                Fresh(true);
                yield return StartLevel(2);
                // Twenty minutes is the limit being tested; two updates are enough for play to
                // notice it.
                Levels.LevelTimer = TimeSpan.FromMinutes(20);
                yield return 2;
                Assert(GameProperties.PlayState == GameProperties.PlayStates.RanOutOfTime, "out of time");
                yield return Pad(PlayerIndex.One, Buttons.A);
                Assert(GameProperties.PlayState == GameProperties.PlayStates.ShowGoal && Levels.LevelTimer == TimeSpan.Zero, "the level starts again");
                GameProperties.GameState = GameProperties.GameStates.Menu;
            }
        }

        [Fact]
        public void EnterOnTheLastLevelCompleteStaysThere()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                // Fresh(false) gives the full game, so level 20 shows the last-level panel instead
                // of the trial one.
                Fresh(false);
                yield return StartLevel(20);
                PlaceOnTop(Game1.Meeps[0]);
                yield return Until(() => GameProperties.PlayState == GameProperties.PlayStates.Victory, "victory", 200);
                yield return Tap(Keys.Enter);
                yield return 3;
                Assert(GameProperties.ActiveLevel == 20 && GameProperties.PlayState == GameProperties.PlayStates.Victory, "still on level 20");
                GameProperties.GameState = GameProperties.GameStates.Menu;
            }
        }

        [Fact]
        public void PadBackRestartsTheLevel()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                Fresh(true);
                yield return StartLevel(1);
                yield return 30;
                Game1.Meeps[0].MeepPosition = new Vector2(600, -300);
                yield return Pad(PlayerIndex.One, Buttons.Back);
                Assert(GameProperties.PlayState == GameProperties.PlayStates.ShowGoal && Levels.LevelTimer == TimeSpan.Zero
                    && Game1.Meeps[0].MeepPosition == new Vector2(300, 500), "the level starts again");
                GameProperties.GameState = GameProperties.GameStates.Menu;
            }
        }

        [Fact]
        public void APlayerWhosePadIsNotConnectedPausesPlay()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                Fresh(true);
                yield return StartLevel(1);
                PlayerIndex pad = Game1.Meeps[0].MyPlayerIndex;
                // Player three is given a pad index that is not connected during the test. The
                // real index is restored before the assertion, so a failure still leaves player
                // one usable.
                Game1.Meeps[0].MyPlayerIndex = PlayerIndex.Three;
                yield return 2;
                Game1.Meeps[0].MyPlayerIndex = pad;
                Assert(GameProperties.PlayState == GameProperties.PlayStates.Pause, "play pauses");
                GameProperties.GameState = GameProperties.GameStates.Menu;
            }
        }

        [Fact]
        public void TheMenuTrackPlaysInTheMenuAndTheGameTrackLoopedAtTheMusicVolumeInPlay()
        {
            Run(Steps());
            IEnumerable Steps()
            {
                Fresh(true);
                yield return 2;
                // Two updates in the menu are enough for PlayMusic(0) to start the menu track and
                // stop the game track.
                Assert(Assets.MusicInstance[0].State == SoundState.Playing && Assets.MusicInstance[1].State == SoundState.Stopped, "the menu track plays alone");
                GameProperties.SoundMusicVol = 0.5f;
                yield return StartLevel(1);
                SoundEffectInstance track = Assets.MusicInstance[1];
                // IsLooped comes from Game1.LoadContent, and the volume is copied from
                // SoundMusicVol on every play update.
                Assert(track.State == SoundState.Playing && track.IsLooped && track.Volume == 0.5f
                    && Assets.MusicInstance[0].State == SoundState.Stopped, "the game track plays alone, looped, at the music volume");
                // The music volume is put back to full so later tests hear the default level.
                GameProperties.SoundMusicVol = 1;
                GameProperties.GameState = GameProperties.GameStates.Menu;
            }
        }
    }
}

/*
 * Runs the game loop: Update switches on GameProperties.GameState between menu, play and exit, and
 * Draw renders the matching screen. In play it drives Levels and the two Meeps. It ends a level
 * once, through Victory, when a Meep wins, and fades the screen to and from black through
 * Assets.BlackAlpha and Assets.FejdaUt. State is shared only through statics: Meeps, the save
 * device, levelWinner, and the Assets and GameProperties fields. LoadContent must run before the
 * first Update, because Update reads the Meeps and music instances it creates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using EasyStorage;

namespace Meep_2
{
    public class Game1 : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        /// <summary>Meeps[0] is player one and Meeps[1] player two.</summary>
        public static MeepScreenObject[] Meeps = new MeepScreenObject[2];
        /// <summary>
        /// Created in the constructor and handed to Assets, so both refer to one device. Anything
        /// that replaces it must also set Assets.saveDevice, as the menu tests do.
        /// </summary>
        public static SharedSaveDevice sharedSaveDevice;
        /// <summary>The player who won the level in multiplayer, 1 or 2.</summary>
        static int levelWinner;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            // The back buffer is fixed at 1280×720, the size that every centring calculation and
            // the fade rectangle in Draw assume.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
            sharedSaveDevice = new SharedSaveDevice();
            Assets.saveDevice = sharedSaveDevice;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            // Assets load before anything here reads them, such as the two music instances set to
            // loop below.
            Assets.LoadAssets(Content);
            MenuObject.LoadMenu(Content);
            Levels.LoadLevels();
            Meeps[0] = new MeepScreenObject(GameProperties.PlayerEnum.PlayerOne);
            Meeps[1] = new MeepScreenObject(GameProperties.PlayerEnum.PlayerTwo);
            Assets.MusicInstance[0].IsLooped = true;
            Assets.MusicInstance[1].IsLooped = true;
            VirtualPads.AttachIfNone();
        }

        /// <summary>
        /// Completes an asynchronous message box started with Guide.BeginShowMessageBox; it is
        /// meant to be passed as that call's callback.
        /// </summary>
        public static void MyMessageBoxCallback(IAsyncResult result)
        {
            Guide.EndShowMessageBox(result);
        }

        /// <summary>Plays one track, looped, and stops the other.</summary>
        static void PlayMusic(int track)
        {
            // 1 - track picks the other of the two tracks, so track must be 0 or 1. Since this
            // runs on every update, Play is called only when the track is not already playing, so
            // it is never restarted frame by frame.
            Assets.MusicInstance[1 - track].Stop();
            if (Assets.MusicInstance[track].State != SoundState.Playing) Assets.MusicInstance[track].Play();
        }

        protected override void Update(GameTime gameTime)
        {
            switch (GameProperties.GameState)
            {
                case GameProperties.GameStates.Menu:
                    MenuObject.Update(gameTime);
                    // The times are read in the update that leaves the start screen, before the
                    // menu first draws them.
                    if (!Assets.HasLoadedSave) Assets.LoadTimes();
                    PlayMusic(0);
                    // While the menu fades out, the volume is not reset here, so any change made
                    // to it during the fade is not overwritten each frame.
                    if (MenuObject.TransitionState != MenuObject.TransitionStates.FadeOut)
                        Assets.MusicInstance[0].Volume = GameProperties.SoundMusicVol;
                    break;

                case GameProperties.GameStates.Play:
                    PlayMusic(1);
                    Assets.MusicInstance[1].Volume = GameProperties.SoundMusicVol;
                    // Levels updates before the Meeps, so the play state they see is the one
                    // Levels set this frame.
                    Levels.Update(gameTime);
                    // The camera holds on the goal while it is shown.
                    if (GameProperties.PlayState != GameProperties.PlayStates.ShowGoal)
                    {
                        Meeps[0].Update(gameTime);
                        if (GameProperties.GameMode == GameProperties.GameModes.MultiPlayer) Meeps[1].Update(gameTime);
                    }
                    // Victory sets TimeHasBeenSaved, so this fires on the first update in which
                    // either Meep wins and not again for that level.
                    if (GameProperties.PlayState == GameProperties.PlayStates.Play && !Assets.TimeHasBeenSaved && (Meeps[0].Winner || Meeps[1].Winner))
                        Victory();
                    // A level fades in from black, and fades out to the menu when it is left.
                    if (Assets.FejdaUt)
                    {
                        // Alpha climbs by 5 per update, so from 0 the screen is fully black after
                        // 51 updates, and only then does the game switch to the menu. Fading in,
                        // it falls by 5 while at least 5, reaching exactly 0 because 255 is a
                        // multiple of 5.
                        if (Assets.BlackAlpha < 255) Assets.BlackAlpha += 5;
                        else
                        {
                            // Clearing FejdaUt afterwards stops the fade-out, and the menu takes
                            // over with its own fade-in.
                            GameProperties.GameState = GameProperties.GameStates.Menu;
                            MenuObject.TransitionState = MenuObject.TransitionStates.FadeIn;
                            Assets.FejdaUt = false;
                        }
                    }
                    else if (Assets.BlackAlpha >= 5) Assets.BlackAlpha -= 5;
                    break;

                case GameProperties.GameStates.Exit:
                    // Exit is reached only once some other code has set GameState to Exit; the
                    // credits test shows pad B doing so.
                    Exit();
                    break;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// The first winner ends the level once. In single player it gives the medal, and a new
        /// best time is saved with its ghost and opens the levels that follow it.
        /// </summary>
        static void Victory()
        {
            Assets.TimeHasBeenSaved = true;
            GameProperties.PlayState = GameProperties.PlayStates.Victory;
            if (GameProperties.GameMode == GameProperties.GameModes.MultiPlayer)
            {
                // Meeps[0] is checked first, so if both Meeps win in the same update player one
                // gets the level. levelWinner stays set for the win title that Draw builds.
                levelWinner = Meeps[0].Winner ? 1 : 2;
                if (levelWinner == 1) GameProperties.ActiveTournament.Player1Won++;
                else GameProperties.ActiveTournament.Player2Won++;
                return;
            }
            int level = GameProperties.ActiveLevel;
            // Starts at Bronze and is upgraded by each check in turn. For example, with a silver
            // time of 1:00 and a gold time of 0:40, a 0:50 finish ends Silver and a 0:30 finish
            // passes both checks and ends Gold.
            GameProperties.ActiveTrophy = "Bronze";
            if (Levels.LevelTimer < Assets.SilverTimes[level]) GameProperties.ActiveTrophy = "Silver";
            if (Levels.LevelTimer < Assets.GoldTimes[level]) GameProperties.ActiveTrophy = "Gold";
            // An empty slot holds text starting with "No" (the tests read "No time set..."), so
            // the first finish counts as a best. Otherwise the stored text is parsed back, since
            // it was written with TimeSpan.ToString, for example "00:00:30.5000000".
            if (Assets.MeepTimes[level].StartsWith("No") || Levels.LevelTimer < TimeSpan.Parse(Assets.MeepTimes[level]))
            {
                Assets.MeepTimes[level] = Levels.LevelTimer.ToString();
                Assets.SaveTimes();
                Assets.SaveGhost(Meeps[0].GhostPositionRecorder, Meeps[0].GhostAnimationFrameRecorder, Meeps[0].ActiveGhostFrame);
                // Reloading after the save recomputes LevelUnlocked from the times, which opens
                // the two levels past this one: a time on level 3 opens levels 4 and 5.
                Assets.LoadTimes();
            }
        }

        void DrawCentered(Texture2D texture, int y)
        {
            // Centres horizontally on the 1280-wide screen with integer division; a 400-wide
            // texture lands at x 440.
            spriteBatch.Draw(texture, new Vector2((1280 - texture.Width) / 2, y), Color.White);
        }

        void DrawCentered(SpriteFont font, string text, int y)
        {
            // The measured width is truncated to int before halving, so the text starts on a whole
            // pixel, in black.
            spriteBatch.DrawString(font, text, new Vector2((int)(1280 - font.MeasureString(text).X) / 2, y), Color.Black);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            if (GameProperties.GameState == GameProperties.GameStates.Menu)
                MenuObject.Draw(spriteBatch);
            if (GameProperties.GameState == GameProperties.GameStates.Play)
            {
                bool multiPlayer = GameProperties.GameMode == GameProperties.GameModes.MultiPlayer;
                Meeps[0].Draw(spriteBatch, GraphicsDevice);
                if (multiPlayer) Meeps[1].Draw(spriteBatch, GraphicsDevice);
                // The HUD below is laid out in full-screen 1280×720 coordinates, so the viewport
                // is reset to the whole back buffer after the players' views are drawn.
                GraphicsDevice.Viewport = new Viewport(0, 0, 1280, 720);

                spriteBatch.Begin();
                if (multiPlayer) DrawCentered(Assets.SepLine, 0);
                DrawCentered(Assets.TimeBox, 10);
                DrawCentered(Assets.Font1, Levels.LevelTimerString, 25);
                if (GameProperties.PlayState == GameProperties.PlayStates.Pause)
                {
                    DrawCentered(Assets.PauseScreen, (720 - Assets.PauseScreen.Height) / 2);
                    DrawCentered(Assets.PauseScreen_Overlay, (720 - Assets.PauseScreen_Overlay.Height) / 2);
                }
                if (GameProperties.PlayState == GameProperties.PlayStates.RanOutOfTime)
                    DrawCentered(Assets.RanOutOfTime, (720 - Assets.RanOutOfTime.Height) / 2);
                if (GameProperties.PlayState == GameProperties.PlayStates.Victory && !multiPlayer)
                {
                    int level = GameProperties.ActiveLevel;
                    DrawCentered(Assets.LevelComplete1P, 110);
                    DrawCentered(Assets.BiggestFont, Levels.LevelTimerString, 140);
                    if (GameProperties.ActiveTrophy == "Gold") DrawCentered(Assets.Trophy_Gold_Big, 220);
                    else if (GameProperties.ActiveTrophy == "Silver") DrawCentered(Assets.Trophy_Silver_Big, 220);
                    else DrawCentered(Assets.Trophy_Bronze_Big, 220);
                    // In trial mode, a finish on level 3 or later shows the trial panel. Otherwise
                    // level 20, the last, gets its own panel and every other level gets the full
                    // one.
                    if (Guide.IsTrialMode && level >= 3) DrawCentered(Assets.LevelComplete1P_Overlay_Trial, 500);
                    else if (level == 20) DrawCentered(Assets.LevelComplete1P_Overlay_Last, 500);
                    else DrawCentered(Assets.LevelComplete1P_Overlay_Full, 500);
                }
                if (GameProperties.PlayState == GameProperties.PlayStates.Victory && multiPlayer)
                {
                    GameProperties.TournamentObject tournament = GameProperties.ActiveTournament;
                    Texture2D panel = Assets.LevelComplete2P;
                    string title = "Player " + levelWinner + " wins the level!";
                    // CurrentLevel counts from 0, so this is the tournament's last level, and the
                    // title gives the overall result instead of the level winner. The running
                    // score is drawn under it in both cases.
                    if (tournament.CurrentLevel == tournament.LevelsToPlay - 1)
                    {
                        panel = Assets.LevelCompleteTournament;
                        if (tournament.Player1Won > tournament.Player2Won) title = "Player 1 wins the tournament!";
                        else if (tournament.Player2Won > tournament.Player1Won) title = "Player 2 wins the tournament!";
                        else title = "The tournament is a draw!";
                    }
                    DrawCentered(panel, 110);
                    DrawCentered(Assets.BiggestFont, title, 160);
                    DrawCentered(Assets.BiggestFont, tournament.Player1Won + " : " + tournament.Player2Won, 240);
                }
                // Drawn last so it covers the HUD as well. Equal values in all four channels give
                // black at opacity BlackAlpha under the default premultiplied blending, and at 255
                // the screen is fully covered.
                if (Assets.BlackAlpha > 0)
                    spriteBatch.Draw(Assets.Black, new Rectangle(0, 0, 1280, 720), new Color(Assets.BlackAlpha, Assets.BlackAlpha, Assets.BlackAlpha, Assets.BlackAlpha));
                spriteBatch.End();
            }
            base.Draw(gameTime);
        }
    }
}

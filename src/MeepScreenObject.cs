/*
 * Drives one player's bouncing character: its physics, input, camera, ghost recording and drawing
 * into a full or half screen. Update first handles input for the time-out, pause, play and victory
 * states, and returns early in the states that have no motion. Otherwise it applies gravity,
 * friction and clamping, moves and wraps the character, and bounces it off the floor and level
 * objects. It then moves the camera and flags a win. Level data and game state are shared through
 * the static Levels, GameProperties and Assets classes, with per-player visibility kept in
 * Levels.Alpha. Draw then renders the sky, the level, the ghost and the character through the
 * camera matrix.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Meep_2
{
    public class MeepScreenObject
    {
        /// <summary>
        /// Cast to int, this indexes the per-player rows of Levels.Alpha. It also picks the
        /// viewport half and which keyboard key jumps.
        /// </summary>
        public GameProperties.PlayerEnum PlayerNumber;

        /// <summary>
        /// Rebuilt by every Reset; Update moves its TrackingPosition and Draw renders through its
        /// CameraMatrix.
        /// </summary>
        public Camera2D camera;
        InputHelper input;

        /// <summary>
        /// Together with prevGPad, holds input from the previous update, so each "pressed now,
        /// released before" test fires once per press; both are refreshed in the pause, play and
        /// other-state branches and at the end of Update.
        /// </summary>
        KeyboardState prevKeyb;
        GamePadState prevGPad;
        /// <summary>
        /// Not assigned in this class, so it stays at the enum default of PlayerIndex.One unless
        /// set from outside.
        /// </summary>
        public PlayerIndex MyPlayerIndex;

        /// <summary>
        /// Extremes of Y since the last Reset; screen Y grows downward, so Highest holds the
        /// smallest Y reached.
        /// </summary>
        public float Lowest, Highest;

        Vector2 screenSize = new Vector2(1280, 720);

        public int MySkin = 0;

        /// <summary>
        /// The constructor builds the collision rectangles from this starting value before Reset
        /// moves the character to its real start.
        /// </summary>
        public Vector2 MeepPosition = new Vector2(450, 300);
        /// <summary>
        /// Both rectangles are rebuilt every Update from the position and the current sprite
        /// frame's size.
        /// </summary>
        public Rectangle MeepFootRectangle = new Rectangle(0, 0, 0, 0), MeepHeadRectangle = new Rectangle(0, 0, 0, 0);
        public Vector2 Velocity = Vector2.Zero;

        /// <summary>
        /// Cleared when the character drops below the bottom of the camera view, which makes the
        /// camera follow it down; any bounce sets it again.
        /// </summary>
        bool alive = true;

        bool BalloonRising = false;
        /// <summary>
        /// Summed from elapsed game time while the balloon lift is active, and restarted when a
        /// balloon is touched.
        /// </summary>
        TimeSpan BalloonTimer = new TimeSpan(0);

        /// <summary>
        /// Set once the character climbs near the level top; Update never clears it, only Reset
        /// does.
        /// </summary>
        public bool Winner = false;
        /// <summary>
        /// Second index into Assets.MeepAni, chosen every Update from vertical speed in the range 0
        /// to 12.
        /// </summary>
        public int ActiveFrame = 6;

        public bool ShowGhost = true;

        /// <summary>
        /// Update writes the Recorder arrays at ActiveGhostFrame during play, while Draw reads the
        /// Player arrays at the same index, so a stored run plays back in step with the current
        /// one.
        /// </summary>
        public Vector2[] GhostPositionRecorder = new Vector2[72000], GhostPositionPlayer = new Vector2[72000];
        public int[] GhostAnimationFrameRecorder = new int[72000], GhostAnimationFramePlayer = new int[72000];

        /// <summary>
        /// Once this reaches 72000, the recorder store throws and the exception is swallowed, so
        /// the index stops there and the ghost lookup in Draw fails the same way.
        /// </summary>
        public int ActiveGhostFrame = 0;

        /// <summary>
        /// Width the character wraps around: 640 for a half screen in multiplayer, 1280 otherwise.
        /// </summary>
        public int BorderX = 1280;

        /// <summary>
        /// Set by the drifting ledge types; while true, friction and all steering input are skipped
        /// until the next bounce off the floor or another ledge.
        /// </summary>
        public bool LostControl = false;

        /// <summary>
        /// Reads Assets.peng, so textures must be loaded before any instance is made; Reset then
        /// sets the real start state.
        /// </summary>
        public MeepScreenObject(GameProperties.PlayerEnum pl)
        {
            MeepFootRectangle = new Rectangle((int)MeepPosition.X + 4, (int)MeepPosition.Y + Assets.peng.Height - 2, Assets.peng.Width - 4, 16);
            MeepHeadRectangle = new Rectangle((int)MeepPosition.X + 5, (int)MeepPosition.Y, Assets.peng.Width - 5, 2);

            PlayerNumber = pl;
            input = new InputHelper();
            Reset();
        }

        public void Reset()
        {
            Winner = false;
            // A fresh camera each time drops any tracking or position left from the previous
            // attempt.
            camera = new Camera2D(new Vector2(1280, 720));
            camera.Zoom = 1.0f;

            if (GameProperties.GameMode == GameProperties.GameModes.MultiPlayer) BorderX = 640;
            else BorderX = 1280;

            MeepPosition = new Vector2(300, 500);

            Highest = MeepPosition.Y;
            Lowest = MeepPosition.Y;
            Velocity.Y = 0;

            camera.TrackingPosition = Vector2.Zero;

            if (GameProperties.GameMode == GameProperties.GameModes.MultiPlayer)
            {
                // X 320 is the middle of a 640-pixel half screen, matching the 640 BorderX set
                // above.
                MeepPosition = new Vector2(320, 500);
                camera.TrackingPosition = Vector2.Zero;
                if (PlayerNumber == GameProperties.PlayerEnum.PlayerTwo) MeepPosition.Y = 500;
            }


            // Allocating new arrays instead of clearing them leaves any other reference to the old
            // recorder arrays, such as a stored playback run, untouched.
            GhostPositionRecorder = new Vector2[72000];
            GhostAnimationFrameRecorder = new int[72000];
            ActiveGhostFrame = 0;

            ActiveFrame = 5;
            // X is pinned to 0 and Y may range from 0 up to -200000, since climbing moves toward
            // negative Y.
            camera.MinPosition = new Vector2(0, -200000);
            camera.MaxPosition = new Vector2(0, 0);
        }

        /// <summary>
        /// In the Play and Victory states the physics below runs, so the character keeps bouncing
        /// after a win; ghost frames are recorded only in Play.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            camera.Update(input);
            // The jumps below compare with the keys of the last update, which the play branch
            // refreshes before they are read.
            KeyboardState lastKeyb = prevKeyb;

            // Forcing pause here lets the pause branch below run in this same call.
            if (Guide.IsVisible) GameProperties.PlayState = GameProperties.PlayStates.Pause;

            #region Ran out of time
            // While the time-out screen shows, only A (restart and Reset) and B (set
            // Assets.FejdaUt) are read, and nothing below runs; once FejdaUt is set this branch is
            // skipped.
            if (GameProperties.PlayState == GameProperties.PlayStates.RanOutOfTime && !Assets.FejdaUt)
            {
                if (GamePad.GetState(MyPlayerIndex).Buttons.B == ButtonState.Pressed && prevGPad.Buttons.B == ButtonState.Released) Assets.FejdaUt = true;
                if (GamePad.GetState(MyPlayerIndex).Buttons.A == ButtonState.Pressed && prevGPad.Buttons.A == ButtonState.Released)
                {
                    Levels.SetActiveLevel(GameProperties.ActiveLevel);
                    Reset();
                }
                return;
            }
            #endregion

            #region Controller not connected. Pause
            // A lost controller pauses the game only during actual play, not in menus or other
            // play states.
            if (GameProperties.GameState == GameProperties.GameStates.Play && GameProperties.PlayState == GameProperties.PlayStates.Play)
                if (!GamePad.GetState(MyPlayerIndex).IsConnected) GameProperties.PlayState = GameProperties.PlayStates.Pause;
            #endregion

            #region Show/Hide ghost
            // Y toggles ghost visibility; the ghost is drawn only in single player, so the toggle
            // is limited to it.
            if (GamePad.GetState(MyPlayerIndex).Buttons.Y == ButtonState.Pressed && prevGPad.Buttons.Y == ButtonState.Released
                            && GameProperties.GameMode == GameProperties.GameModes.SinglePlayer)
            {

                if (ShowGhost) ShowGhost = false;
                else ShowGhost = true;
            }
            #endregion

            #region Reset level
            if (GamePad.GetState(MyPlayerIndex).Buttons.Back == ButtonState.Pressed && prevGPad.Buttons.Back == ButtonState.Released
                && GameProperties.GameMode == GameProperties.GameModes.SinglePlayer)
            {
                Levels.SetActiveLevel(GameProperties.ActiveLevel);

            }
            #endregion

            #region Play state = pause
            // P, Start or A resume and B sets Assets.FejdaUt. The previous states are refreshed
            // here so that, after a resume, the play branch below sees Start as already held and
            // does not pause again in the same call.
            if (GameProperties.PlayState == GameProperties.PlayStates.Pause)
            {
                if (Keyboard.GetState().IsKeyDown(Keys.P) && prevKeyb.IsKeyUp(Keys.P))
                    GameProperties.PlayState = GameProperties.PlayStates.Play;


                if (GamePad.GetState(MyPlayerIndex).Buttons.Start == ButtonState.Pressed && prevGPad.Buttons.Start == ButtonState.Released ||
                    GamePad.GetState(MyPlayerIndex).Buttons.A == ButtonState.Pressed && prevGPad.Buttons.A == ButtonState.Released)
                    GameProperties.PlayState = GameProperties.PlayStates.Play;

                if (GamePad.GetState(MyPlayerIndex).Buttons.B == ButtonState.Pressed && prevGPad.Buttons.B == ButtonState.Released)
                {
                    Assets.FejdaUt = true;
                }


                prevGPad = GamePad.GetState(MyPlayerIndex);
                prevKeyb = Keyboard.GetState();

            }
            #endregion

            #region Play state = play
            // P or Start pause; refreshing the previous states afterwards keeps the same press
            // from resuming on the next update.
            if (GameProperties.PlayState == GameProperties.PlayStates.Play)
            {
                if (Keyboard.GetState().IsKeyDown(Keys.P) && prevKeyb.IsKeyUp(Keys.P))
                    if (GameProperties.PlayState == GameProperties.PlayStates.Play)
                        GameProperties.PlayState = GameProperties.PlayStates.Pause;


                if (GamePad.GetState(MyPlayerIndex).Buttons.Start == ButtonState.Pressed && prevGPad.Buttons.Start == ButtonState.Released)
                    GameProperties.PlayState = GameProperties.PlayStates.Pause;


                prevGPad = GamePad.GetState(MyPlayerIndex);
                prevKeyb = Keyboard.GetState();
            }

            // Paused frames end here, skipping physics and ghost recording.
            if (GameProperties.PlayState == GameProperties.PlayStates.Pause) return;
            #endregion

            #region Play state Victory
            // The pause and play branches did not run in this state, so prevKeyb and prevGPad
            // still hold the last update's input and the edge tests below work.
            if (GameProperties.PlayState == GameProperties.PlayStates.Victory)
            {

                if (Keyboard.GetState().IsKeyDown(Keys.Space) && prevKeyb.IsKeyUp(Keys.Space))
                {
                    if (GameProperties.GameMode == GameProperties.GameModes.SinglePlayer)
                    {
                        Levels.SetActiveLevel(GameProperties.ActiveLevel);
                    }
                }



                if (Keyboard.GetState().IsKeyDown(Keys.Enter) && prevKeyb.IsKeyUp(Keys.Enter))
                {

                    #region MultiPlayer next level
                    if (GameProperties.GameMode == GameProperties.GameModes.MultiPlayer)
                    {
                        // With LevelsToPlay 3, Enter moves CurrentLevel from 0 to 1 and from 1 to
                        // 2, then stops at 2.
                        if (GameProperties.ActiveTournament.CurrentLevel < GameProperties.ActiveTournament.LevelsToPlay - 1)
                        {
                            GameProperties.ActiveTournament.CurrentLevel++;
                            Levels.SetActiveLevel(GameProperties.ActiveTournament.LevelArray[GameProperties.ActiveTournament.CurrentLevel]);
                        }
                    }

                    #endregion

                    #region Single player, next level
                    else
                    {
                        // In trial mode only levels below 3 advance; past that, Enter opens the
                        // marketplace, and if that throws, a warning box is shown instead.
                        if (Guide.IsTrialMode)
                        {
                            if (GameProperties.ActiveLevel < 3) Levels.SetActiveLevel(GameProperties.ActiveLevel + 1);
                            else
                            {
                                try
                                {
                                    Guide.ShowMarketplace(MyPlayerIndex);
                                }
                                catch (Exception e)
                                {
                                    String s = e.Message;
                                    Guide.BeginShowMessageBox(MyPlayerIndex, "Meep Meep Marketplace Information", "Unfortunately, you dont have the privileges required to make purchases.", new[] { "Okay" }, 0, MessageBoxIcon.Warning, Game1.MyMessageBoxCallback, "Purchase");
                                }
                            }
                        }
                        else if (GameProperties.ActiveLevel < 20) Levels.SetActiveLevel(GameProperties.ActiveLevel + 1);
                    }
                    #endregion
                }

                // Escape hands the current level to the menu and switches the game state to Menu.
                if (Keyboard.GetState().IsKeyDown(Keys.Escape) && prevKeyb.IsKeyUp(Keys.Escape))
                {
                    MenuObject.ActiveLevel = GameProperties.ActiveLevel;
                    GameProperties.GameState = GameProperties.GameStates.Menu;
                }

                // X restarts the current level, in single player only.
                if (GamePad.GetState(MyPlayerIndex).Buttons.X == ButtonState.Pressed && prevGPad.Buttons.X == ButtonState.Released)
                {

                    if (GameProperties.GameMode == GameProperties.GameModes.SinglePlayer)
                        Levels.SetActiveLevel(GameProperties.ActiveLevel);

                }
                if (GamePad.GetState(MyPlayerIndex).Buttons.A == ButtonState.Pressed && prevGPad.Buttons.A == ButtonState.Released)
                {

                    #region MultiPlayer next level
                    if (GameProperties.GameMode == GameProperties.GameModes.MultiPlayer)
                    {
                        // A advances while a next entry exists in LevelArray, so the last index
                        // reached is LevelArray.Length - 1.
                        if (GameProperties.ActiveTournament.CurrentLevel + 1 < GameProperties.ActiveTournament.LevelArray.Length)
                        {
                            GameProperties.ActiveTournament.CurrentLevel++;
                            Levels.SetActiveLevel(GameProperties.ActiveTournament.LevelArray[GameProperties.ActiveTournament.CurrentLevel]);
                        }
                    }

                    #endregion

                    #region Single player, next level
                    else
                    {
                        if (Guide.IsTrialMode)
                        {
                            if (GameProperties.ActiveLevel < 3) Levels.SetActiveLevel(GameProperties.ActiveLevel + 1);
                            else
                            {
                                try
                                {
                                    Guide.ShowMarketplace(MyPlayerIndex);
                                }
                                catch (Exception e)
                                {
                                    String s = e.Message;;
                                    Guide.BeginShowMessageBox(MyPlayerIndex, "Meep Meep Marketplace Information", "Unfortunately, you dont have the privileges required to make purchases.", new[] { "Okay" }, 0, MessageBoxIcon.Warning, Game1.MyMessageBoxCallback, "Purchase");
                                }
                            }

                        }
                        else if (GameProperties.ActiveLevel < 20) Levels.SetActiveLevel(GameProperties.ActiveLevel + 1);
                    }
                    #endregion
                }

                // The B button is edge-tested, but the Back key counts every frame it is held.
                // Copying the pad state into MenuObject keeps the menu from seeing this same B
                // press as new.
                if (GamePad.GetState(MyPlayerIndex).Buttons.B == ButtonState.Pressed && prevGPad.Buttons.B == ButtonState.Released ||
                    Keyboard.GetState().IsKeyDown(Keys.Back))
                {


                    Assets.FejdaUt = true;
                    MenuObject.ActiveLevel = GameProperties.ActiveLevel;
                    prevGPad = GamePad.GetState(MyPlayerIndex);
                    MenuObject.prevGamePadState = GamePad.GetState(MyPlayerIndex);
                    MenuObject.MenuState = MenuObject.MenuStates.ShowLevelList;

                }



            }
            #endregion



            #region No logic in other play states
            // Countdown and any other states only keep the input history current and skip all
            // motion.
            if (GameProperties.PlayState != GameProperties.PlayStates.Play
                && GameProperties.PlayState != GameProperties.PlayStates.Victory
                && GameProperties.PlayState != GameProperties.PlayStates.Pause)
            {
                prevGPad = GamePad.GetState(MyPlayerIndex);
                prevKeyb = Keyboard.GetState();
                return;
            }
            #endregion

            // Recomputed every frame, so a mode change takes effect without a Reset.
            if (GameProperties.GameMode == GameProperties.GameModes.SinglePlayer)
                BorderX = 1280;

            if (GameProperties.GameMode == GameProperties.GameModes.MultiPlayer)
                BorderX = 640;


            //Record ghost
            if (GameProperties.PlayState == GameProperties.PlayStates.Play
                && GameProperties.GameState == GameProperties.GameStates.Play)
            {
                // Stores the position and frame before this frame's move, one entry per play
                // update.
                try
                {
                    GhostPositionRecorder[ActiveGhostFrame] = MeepPosition;
                    GhostAnimationFrameRecorder[ActiveGhostFrame] = ActiveFrame;
                    ActiveGhostFrame++;
                }
                catch (Exception)
                {
                }
            }

            // Each frame lowers Velocity.Y by 1 while above -8, and gravity then adds 0.5, so
            // upward speed settles around 7.5 to 8. The lift ends once the whole-seconds part of
            // the timer passes 2, about three seconds in.
            if (BalloonRising)
            {
                BalloonTimer += gameTime.ElapsedGameTime;
                if (BalloonTimer.Seconds > 2) BalloonRising = false;

                if (Velocity.Y > -8) Velocity.Y--;

            }

            // Gravity is a fixed 0.5 per update and is not scaled by elapsed time.
            Velocity.Y += 0.5f;

            if (!LostControl)
            {
                // Friction of 0.15 per update pulls horizontal speed toward zero.
                if (Velocity.X > 0) Velocity.X -= 0.15f;
                if (Velocity.X < 0) Velocity.X += 0.15f;
            }

            // Snapping small values stops friction from flipping the sign forever: 0.1 would
            // become -0.05 and is set to 0 here.
            if (Velocity.X < 0.15f && Velocity.X > -0.15) Velocity.X = 0;

            // Caps falling speed at 15 and horizontal speed at ±9; input is added after the move,
            // so it is clamped on the next update.
            if (Velocity.Y > 15) Velocity.Y = 15;

            if (Velocity.X > 9)

            {
                Velocity.X = 9;

            }
            if (Velocity.X < -9)
            {
                Velocity.X = -9;

            }

            MeepPosition += Velocity;

            if (MeepPosition.Y < Highest) Highest = MeepPosition.Y;
            if (MeepPosition.Y > Lowest) Lowest = MeepPosition.Y;

            // Wraps sideways: with BorderX 640, X of -41 becomes 630 and X of 641 becomes -35.
            if (MeepPosition.X < -40) MeepPosition.X = BorderX - 10;
            if (MeepPosition.X > BorderX) MeepPosition.X = -35;

            if (!LostControl)
            {
                // The stick's X runs from -1 to 1, so it adds up to ±0.5 per update; the D-pad
                // adds 0.45 and the arrow keys 0.4.
                Velocity.X += GamePad.GetState(MyPlayerIndex).ThumbSticks.Left.X / 2.0f;

                #region Dpad
                if (GamePad.GetState(MyPlayerIndex).DPad.Left == ButtonState.Pressed)
                {
                    Velocity.X -= 0.45f;
                }
                if (GamePad.GetState(MyPlayerIndex).DPad.Right == ButtonState.Pressed)
                {
                    Velocity.X += 0.45f;
                }
                #endregion

                // The jump is edge-tested against lastKeyb because prevKeyb was already
                // overwritten above; Next(-17, -12) yields a whole number from -17 to -13.
                if (PlayerNumber == GameProperties.PlayerEnum.PlayerOne && Keyboard.GetState().IsKeyDown(Keys.Space) && lastKeyb.IsKeyUp(Keys.Space))
                    Velocity.Y = GameProperties.rnd.Next(-17, -12);


                if (PlayerNumber == GameProperties.PlayerEnum.PlayerOne)
                {
                    if (Keyboard.GetState().IsKeyDown(Keys.Right))
                    {
                        Velocity.X += 0.4f;
                    }
                    if (Keyboard.GetState().IsKeyDown(Keys.Left))
                    {
                        Velocity.X -= 0.4f;
                    }
                }
                else
                {
                    // Player two jumps with W and has no keyboard steering.
                    if (Keyboard.GetState().IsKeyDown(Keys.W) && lastKeyb.IsKeyUp(Keys.W))
                        Velocity.Y = GameProperties.rnd.Next(-17, -12);

                }
            }

            // When the sprite's bottom reaches world Y 609, the character bounces at -15. This
            // also restores control, resets camera tracking and plays one of three jump sounds
            // (Next(0, 3) gives 0, 1 or 2).
            if (MeepPosition.Y >= 609 - Assets.MeepAni[MySkin, ActiveFrame].Height)
            {
                Velocity.Y = -15;
                LostControl = false;
                camera.TrackingPosition = Vector2.Zero;
                alive = true;

                Assets.JumpSound[GameProperties.rnd.Next(0, 3)].Play(GameProperties.SoundFXVol, 0, 0);

            }

            // Touching a 20-pixel band at the level top while falling gives a -12 bounce. The foot
            // rectangle tested here is still from the previous update, since it is rebuilt further
            // down.
            if (MeepFootRectangle.Intersects(new Rectangle(-200, Levels.ActiveLevelObject.TopPosition, 1680, 20)) && Velocity.Y > 0)
            {
                Velocity.Y = -12;

                Assets.JumpSound[GameProperties.rnd.Next(0, 3)].Play(GameProperties.SoundFXVol, 0, 0);
                alive = true;
            }

            // Later tests overwrite earlier ones, so the last threshold met wins. For example,
            // Velocity.Y -6 gives frame 5, -12 gives frame 12 and anything at or above -1 gives
            // frame 0.
            ActiveFrame = 7;
            if (Velocity.Y <= -10) { ActiveFrame = 12; }
            if (Velocity.Y >= -9.5) { ActiveFrame = 11; }
            if (Velocity.Y >= -9) { ActiveFrame = 10; }
            if (Velocity.Y >= -8.5) { ActiveFrame = 9; }
            if (Velocity.Y >= -8) { ActiveFrame = 8; }
            if (Velocity.Y >= -7.5) { ActiveFrame = 7; }
            if (Velocity.Y >= -7) { ActiveFrame = 6; }
            if (Velocity.Y >= -6.5) { ActiveFrame = 5; }
            if (Velocity.Y >= -5.75) { ActiveFrame = 4; }
            if (Velocity.Y >= -5) { ActiveFrame = 3; }
            if (Velocity.Y >= -4.25) { ActiveFrame = 2; }
            if (Velocity.Y >= -3.5) { ActiveFrame = 1; }
            if (Velocity.Y >= -1) { ActiveFrame = 0; }




            // The foot is a 16-pixel strip at the bottom of the current frame, inset 10 pixels on
            // each side; the head is a fixed 37 by 16 strip near the top.
            MeepFootRectangle.X = (int)MeepPosition.X + 10;
            MeepFootRectangle.Width = Assets.MeepAni[MySkin, ActiveFrame].Width - 20;
            MeepFootRectangle.Y = (int)MeepPosition.Y + Assets.MeepAni[MySkin, ActiveFrame].Height - 16;
            MeepFootRectangle.Height = 16;

            MeepHeadRectangle.X = (int)MeepPosition.X + 25;
            MeepHeadRectangle.Width = 37;
            MeepHeadRectangle.Y = (int)MeepPosition.Y;
            MeepHeadRectangle.Height = 16;

            // Each object gets three separate tests: landing, head hit and power-up.
            for (int i = 0; i < Levels.ActiveLevelObject.collRect.Length; i++)
            {
                // A landing needs the foot to overlap, the sprite bottom to be above the object's
                // bottom, the object visible to this player (alpha over 240) and a type below 19.
                if (Levels.ActiveLevelObject.collRect[i].Intersects(MeepFootRectangle) &&
                    MeepPosition.Y + Assets.MeepAni[MySkin, ActiveFrame].Height < Levels.ActiveLevelObject.collRect[i].Bottom &&
                    Levels.Alpha[(int)PlayerNumber][i] > 240 && Levels.ActiveLevelObject.TypeIndex[i] < 19)
                {
                    // The bounce applies only while falling, but alive is set on any overlap.
                    if (Velocity.Y > 0)
                    {
                        LostControl = false;
                        switch (Levels.ActiveLevelObject.TypeIndex[i])
                        {
                            case 2:
                            case 9:
                            case 15:
                                // Spring-type ledges give a -23 bounce instead of -15.
                                Velocity.Y = -23; break;
                            case 4:
                            case 11:
                            case 16:
                                Velocity.Y = -15;
                                // Next(-9, 10) yields -9 to 9 and is redrawn until its magnitude
                                // is at least 7, so the character is flung sideways at 7 to 9.
                                while (Math.Abs(Velocity.X) < 7)
                                    Velocity.X = GameProperties.rnd.Next(-9, 10);
                                break;

                            case 6:
                            case 13:
                            case 18:
                                // The alpha is set to 245, which stays above the 240 threshold, so
                                // this ledge remains usable.
                                Levels.Alpha[(int)PlayerNumber][i] = 245;
                                Velocity.Y = -15;
                                break;

                            case 7:
                            case 14:
                                // A near-zero horizontal speed becomes -2, 0 or 2 (Next(-1, 2)
                                // times 2), and with friction off while LostControl is set, that
                                // drift persists.
                                if ((int)Velocity.X == 0)
                                {
                                    Velocity.X = GameProperties.rnd.Next(-1, 2);
                                    Velocity.X *= 2;
                                }
                                LostControl = true;
                                Velocity.Y = -15;
                                break;



                            default: Velocity.Y = -15; break;
                        }

                        Assets.JumpSound[GameProperties.rnd.Next(0, 3)].Play(GameProperties.SoundFXVol, 0, 0);

                    }

                    alive = true;
                }

                //Hit head:
                if ((Levels.ActiveLevelObject.TypeIndex[i] == 5 || Levels.ActiveLevelObject.TypeIndex[i] == 12 || Levels.ActiveLevelObject.TypeIndex[i] == 17) &&
                    MeepHeadRectangle.Intersects(Levels.ActiveLevelObject.collRect[i]) && Velocity.Y < 0)
                {
                    // Ceiling types stop upward motion and place the character just under the
                    // object, using the height of LedgeTexture[4].
                    Velocity.Y = 0;

                    MeepPosition.Y = Levels.ActiveLevelObject.Position[i].Y + Assets.LedgeTexture[4].Height + 1;

                    Assets.Clink.Play(0.5f * GameProperties.SoundFXVol, 0, 0);
                }

                //Power ups
                if ((Levels.ActiveLevelObject.collRect[i].Intersects(MeepFootRectangle) || Levels.ActiveLevelObject.collRect[i].Intersects(MeepHeadRectangle)) && Levels.ActiveLevelObject.TypeIndex[i] >= 15
                    && Levels.Alpha[(int)PlayerNumber][i] > 240)
                {

                    switch (Levels.ActiveLevelObject.TypeIndex[i])
                    {
                        case 19:
                            // The alpha drops to 6, below the threshold, so this player cannot
                            // pick up the same balloon again.
                            BalloonRising = true;
                            BalloonTimer = new TimeSpan(0);
                            Levels.Alpha[(int)PlayerNumber][i] = 6;
                            Assets.Balloon_Inflate.Play(GameProperties.SoundFXVol, 0, 0);

                            break;

                        case 20:
                            // Pushes the character straight away from the object's position at
                            // speed 20; subtracting 80 from the alpha, say 255 to 175, takes it
                            // below 240, so it fires once.
                            Vector2 HejDaBitch = MeepPosition - Levels.ActiveLevelObject.Position[i];
                            HejDaBitch.Normalize();
                            HejDaBitch = Vector2.Multiply(HejDaBitch, 20);
                            Velocity = HejDaBitch;
                            Levels.Alpha[(int)PlayerNumber][i] -= 80;
                            Assets.Balloon_Pop.Play(GameProperties.SoundFXVol, 0, 0);

                            break;


                        case 21:
                            Vector2 xy = Vector2.Zero;
                            // Teleports to a random X (350 to 949 full screen, 150 to 499 half
                            // screen) within 800 pixels above or below the current Y. Each use
                            // lowers the alpha by only 4, so it keeps working until the alpha
                            // falls to 240 or below.
                            if (GameProperties.GameMode == GameProperties.GameModes.SinglePlayer)
                                xy = new Vector2(GameProperties.rnd.Next(350, 950), GameProperties.rnd.Next((int)MeepPosition.Y - 800, (int)MeepPosition.Y + 800));
                            else xy = new Vector2(GameProperties.rnd.Next(150, 500), GameProperties.rnd.Next((int)MeepPosition.Y - 800, (int)MeepPosition.Y + 800));

                            MeepPosition = xy;
                            Levels.Alpha[(int)PlayerNumber][i] -= 4;
                            Assets.Balloon_Pop.Play(GameProperties.SoundFXVol, 0, 0);
                            Assets.Balloon_Teleport.Play(GameProperties.SoundFXVol, 0, 0);
                            break;
                    }

                }

            }

            // The tracking point follows the character upward, staying 300 pixels above it, and
            // never moves down while alive.
            if (MeepPosition.Y - 300 < camera.TrackingPosition.Y) camera.TrackingPosition = new Vector2(0, MeepPosition.Y - 300);

            // The sprite bottom passing the camera's view bottom (Position.Y + 720) counts as a
            // fall.
            if (MeepPosition.Y + Assets.MeepAni[MySkin, ActiveFrame].Height > camera.Position.Y + 720)
            {
                alive = false;
            }

            if (!alive) camera.TrackingPosition = new Vector2(0, MeepPosition.Y) + new Vector2(0, -300);

            // Reaching within 80 pixels of TopPosition wins. The fanfare plays only if neither
            // entry in Game1.Meeps has won yet, so Meeps must hold at least two entries even in
            // single player.
            if (MeepPosition.Y + 80 <= Levels.ActiveLevelObject.TopPosition)
            {
                if (!Game1.Meeps[0].Winner && !Game1.Meeps[1].Winner)
                    Assets.Tada.Play(0.6f * GameProperties.SoundFXVol, 0, 0);

                Winner = true;
            }


            // Saved last, so the next update compares its input against this frame's.
            prevKeyb = Keyboard.GetState();
            prevGPad = GamePad.GetState(MyPlayerIndex);

        }

        /// <summary>
        /// Narrows the viewport to this player's half in multiplayer or the full width in single
        /// player, then draws everything in one batch through the camera matrix.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, GraphicsDevice GraphicsDevice)
        {
            Viewport tempView = GraphicsDevice.Viewport;
            if (PlayerNumber == GameProperties.PlayerEnum.PlayerOne) tempView.X = 0;
            else tempView.X = 640;

            if (GameProperties.GameMode == GameProperties.GameModes.SinglePlayer) tempView.Width = 1280;
            else tempView.Width = 640;

            GraphicsDevice.Viewport = tempView;



            Rectangle StartRectangle;
            // Source region of the start background: this player's half, or the whole image in
            // single player.
            if (PlayerNumber == GameProperties.PlayerEnum.PlayerOne) StartRectangle = new Rectangle(0, 0, 640, 720);
            else StartRectangle = new Rectangle(640, 0, 640, 720);

            if (GameProperties.GameMode == GameProperties.GameModes.SinglePlayer)
                StartRectangle = new Rectangle(0, 0, 1280, 720);




            // Turns camera height into a 0-to-about-200 progress value: with TopPosition -20000,
            // ClimbHeight is 100, and camera Y -5000 gives DisplayY 50, used as the gradient's
            // alpha.
            float ClimbHeight = Math.Abs(Levels.ActiveLevelObject.TopPosition);
            ClimbHeight /= 200;

            float DisplayY = Math.Abs(camera.Position.Y);
            DisplayY /= (int)ClimbHeight;
            Assets.SkyGradientAlpha = (byte)DisplayY;


            float speed = 6f;


            // The gradient's source window starts at 1280 minus six times DisplayY, capped at 0;
            // DisplayY 50 gives a start row of 980, which moves toward 0 as the climb goes on.
            int MaxSkyScroll = (int)(speed * DisplayY);
            if (MaxSkyScroll > 1280) MaxSkyScroll = 1280;
            MaxSkyScroll = 1280 - MaxSkyScroll;


            #region Draw level
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, camera.CameraMatrix);
            // Sky layers are placed at the camera position so they stay fixed on screen, while the
            // start background is at the world origin and scrolls away.
            spriteBatch.Draw(Assets.SkyBackground, new Rectangle((int)camera.Position.X, (int)camera.Position.Y, StartRectangle.Width, 720), Color.White);
            spriteBatch.Draw(Assets.SkyGradient, new Rectangle((int)camera.Position.X, (int)camera.Position.Y, StartRectangle.Width, 720), new Rectangle(0, MaxSkyScroll, 1280, 720), new Color(Assets.SkyGradientAlpha, Assets.SkyGradientAlpha, Assets.SkyGradientAlpha, Assets.SkyGradientAlpha));
            spriteBatch.Draw(Assets.StartBackground, Vector2.Zero, StartRectangle, Color.White);

            // Passing the player number lets the level draw with this player's own alpha row.
            Levels.DrawLevel(spriteBatch, GraphicsDevice.Viewport, ref camera, (int)PlayerNumber);
            #endregion


            #region Draw ghost
            if (ShowGhost && GameProperties.GameMode == GameProperties.GameModes.SinglePlayer)
            {

                try
                {
                    // An empty playback entry copies the previous position forward, so the ghost
                    // stays at its last spot after a shorter run ends; its animation entry there
                    // is 0, so it shows frame 0.
                    if (GhostPositionPlayer[ActiveGhostFrame] == Vector2.Zero && ActiveGhostFrame > 0)
                        GhostPositionPlayer[ActiveGhostFrame] = GhostPositionPlayer[ActiveGhostFrame - 1];

                    #region Draw ghost every frame
                    if (GhostPositionPlayer[ActiveGhostFrame] != Vector2.Zero) spriteBatch.Draw(Assets.MeepAni[MySkin, GhostAnimationFramePlayer[ActiveGhostFrame]], GhostPositionPlayer[ActiveGhostFrame], new Color(100, 100, 100, 100));
                    #endregion

                }
                catch (Exception)
                {
                }
            }
            #endregion

            if (PlayerNumber == GameProperties.PlayerEnum.PlayerOne)
                spriteBatch.Draw(Assets.MeepAni[MySkin, ActiveFrame], MeepPosition, Color.White);
            else
                spriteBatch.Draw(Assets.MeepAni[MySkin, ActiveFrame], MeepPosition, Color.White);


            #region Pre-level info screen
            // During the countdown, a level banner is drawn: the level name in single player, plus
            // the remaining count. With two whole seconds elapsed on GenTimer, it shows 4.
            if (GameProperties.GameState == GameProperties.GameStates.Play && GameProperties.PlayState == GameProperties.PlayStates.CountDown)
            {

                #region Draw beginning level info screen

                spriteBatch.Draw(Assets.LevelInfo_Play, new Vector2(0, 200), new Color(150, 150, 150, 150));
                string tempLevel = "Level " + GameProperties.ActiveLevel + " - " + Assets.LevelNames[GameProperties.ActiveLevel];

                int CenterWidth = 640;
                int CenterHeight = 300;
                if (GameProperties.GameMode == GameProperties.GameModes.MultiPlayer)
                {
                    CenterWidth = 320;
                    CenterHeight = 270;
                }

                // Text is centred by subtracting half its measured width from the centre X: 640
                // for full screen, 320 for a half.
                if (GameProperties.GameMode == GameProperties.GameModes.SinglePlayer)
                    spriteBatch.DrawString(Assets.MenuFont, tempLevel, new Vector2(CenterWidth - (Assets.MenuFont.MeasureString(tempLevel).X / 2), 250), Color.Black);

                spriteBatch.DrawString(Assets.BiggestFont, "Get ready in: " + (6 - Levels.GenTimer.Seconds), new Vector2(CenterWidth - (Assets.BiggestFont.MeasureString("Get ready in: " + (6 - Levels.GenTimer.Seconds)).X / 2), CenterHeight), Color.Black);
                #endregion
            }

            #endregion


            // Ending the deferred batch is what actually sends all the queued sprites to the
            // device.
            spriteBatch.End();

        }
    }
}

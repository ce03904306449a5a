/*
 * Runs the game's front-end menu as a static state machine that is driven once per frame. LoadMenu
 * loads textures and seeds six drifting clouds. Update reads keyboard and gamepad input, steps the
 * slide and fade animations and changes MenuState. Draw renders whatever MenuState and
 * TransitionState select. MenuState decides which screen takes input. TransitionState runs a
 * multi-frame animation that sets the next MenuState when it finishes, and most screen handlers
 * act only while it is None. Edge detection compares this frame's input with prevKeybState and
 * prevGamePadState, which Update refreshes as its last step, and the menu is left by writing
 * GameProperties.GameState.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Meep_2
{
    /// <summary>
    /// All state is static, so there is exactly one menu, and other code reads and writes its
    /// public fields such as MenuState, ActiveLevel and the previous input snapshots directly.
    /// </summary>
    public static class MenuObject
    {
        /// <summary>
        /// Selects which block of Update handles input and which layers Draw shows; the field below
        /// starts on PressStart.
        /// </summary>
        public enum MenuStates
        {
            Menu,
            ShowLevelList,
            PressStart,
            Player2PressStart,
            Howtoplay,
            Options,
            Credits,
            FadeAway
        };

        /// <summary>
        /// The To... values accelerate the shared Velocity until a panel reaches its target X and
        /// then set the matching MenuState; FadeOut and FadeIn step BlackAlpha by 5 per frame; None
        /// lets the screen handlers accept input.
        /// </summary>
        public enum TransitionStates
        {
            ToSubMenu,
            ToMenu,
            ToCredits,
            ToHowtoplay,
            ToOptions,
            None,
            FadeOut,
            FadeIn
        }

        /// <summary>
        /// Textures filled by LoadMenu; Update and Draw dereference them, so LoadMenu has to run
        /// first.
        /// </summary>
        static Texture2D Background;
        static Texture2D BackgroundOverlay;
        static Texture2D LevelInfoBackground;
        static Texture2D SinglePlayer;
        static Texture2D MultiPlayer;
        static Texture2D Arrows;
        static Texture2D SelectBack;
        static Texture2D UnlockFull;
        public static Texture2D Player2PressStart;
        public static Texture2D Black;
        /// <summary>
        /// Horizontal speed in pixels per frame, shared by both panels. Each frame Update adds it
        /// to MenuPos.X and MenuSubPos.X, and cloud drift is offset by half of it for a parallax
        /// effect.
        /// </summary>
        static float Velocity = 0f;
        public static MenuStates MenuState = MenuStates.PressStart;
        public static TransitionStates TransitionState = TransitionStates.None;
        static Color TextColor = new Color(185, 0, 0, 255);
        /// <summary>
        /// Drawn eight times around the highlighted menu item, at offsets of 2 pixels, to form an
        /// outline under the coloured text.
        /// </summary>
        static Color BorderColor = Color.Black;
        /// <summary>
        /// Six-entry list used in trial mode; Update swaps in a five-entry list without the unlock
        /// entry once Guide.IsTrialMode is false, and Draw spaces entries 60 pixels apart.
        /// </summary>
        public static String[] MenuItems = { "Singleplayer", "Multiplayer", "Options", "How to play", "Unlock full game", "Quit Game" };
        /// <summary>
        /// Vertical shift added to every item: 0 for the trial list and 50 for the shorter full
        /// list, so the shorter list sits lower on screen.
        /// </summary>
        public static int MenuItemsOffset = 0;
        /// <summary>
        /// Tournament length shown on the multiplayer panel and used to size
        /// ActiveTournament.LevelArray. It starts at 1, moves in steps of 2 and is clamped to 1..7,
        /// so it stays odd.
        /// </summary>
        static int NumberOfLevels = 1;
        /// <summary>
        /// Index of the highlighted main item. It is left unchanged while a sub-panel is open, so
        /// ShowLevelList and Draw use it to tell the single-player list (0) from the multiplayer
        /// panel (1).
        /// </summary>
        public static int ActiveMenuItem = 0;
        /// <summary>
        /// Reset to 0 every frame on the main menu. In Options it picks the volume row: 0 for
        /// SoundFX, 1 for Music.
        /// </summary>
        public static int ActiveMenuSubItem = 0;
        /// <summary>
        /// Anchor of the main list; X is the centre line items are centred on, and ToMenu stops
        /// when X passes 640.
        /// </summary>
        public static Vector2 MenuPos = new Vector2(640, 200);
        /// <summary>
        /// Sub-panel anchor, starting off screen to the right. Sliding left brings it to rest at X
        /// 260; Y is never changed, so rows and boxes are laid out from 290.
        /// </summary>
        public static Vector2 MenuSubPos = new Vector2(1580, 290);
        /// <summary>
        /// One-based single-player level index, kept in 1..20 by ShowLevelList.
        /// </summary>
        public static int ActiveLevel = 1;
        public static Color FadeColor = Color.Black;
        /// <summary>
        /// Grows only while the credits are shown; Update exits the game when it gets long enough.
        /// </summary>
        static TimeSpan ExitTimer = new TimeSpan();

        /// <summary>
        /// Writes into Assets' cloud arrays by index 0..5, so those arrays must already hold at
        /// least six slots before this runs.
        /// </summary>
        public static void LoadMenu(ContentManager Content)
        {
            
            Background = Content.Load<Texture2D>("BackgroundSky");
            BackgroundOverlay = Content.Load<Texture2D>("BackgroundSkyOverlay");
            LevelInfoBackground = Content.Load<Texture2D>("LevelInfoBackground");
            Black = Content.Load<Texture2D>("Black");
            SinglePlayer = Content.Load<Texture2D>("SingleplayerLevelSelect");
            MultiPlayer = Content.Load<Texture2D>("Multiplayer");
            Arrows = Content.Load<Texture2D>("Arrows");
            SelectBack = Content.Load<Texture2D>("SelectBack");
            UnlockFull = Content.Load<Texture2D>("UnlockFull");
            for (int i = 0; i < 6; i++)
            {
                // Asset names are one-based, so slot 0 loads cloud1 and slot 5 loads cloud6.
                Assets.CloudTexture[i] = Content.Load<Texture2D>("cloud" + (i + 1));
                // Random.Next has an exclusive upper bound, so clouds start at X 0..1279 and Y
                // 0..199.
                Assets.CloudPosition[i] = new Vector2(GameProperties.rnd.Next(0, 1280), GameProperties.rnd.Next(0, 200));
                // Each cloud gets its own speed in [0, 2) pixels per frame.
                Assets.CloudVelocity[i] = (float)GameProperties.rnd.NextDouble() * 2f;
            }
        }
        
        /*Update*/
        public static Rectangle HowtoplayRect = new Rectangle(0, 0, 1280, 458);
        /// <summary>
        /// The order of steps matters. Global work (item list, purchase shortcut, credits exit,
        /// clouds, fades) runs first, then the current screen's handler, then the slide
        /// transitions. The input snapshots come last, so every 'pressed now, released before' test
        /// in between compares against the previous frame.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            // The list is rebuilt every frame once the game is no longer a trial. MenuItemsOffset
            // shifts the shorter list down by 50 pixels.
            if (!Guide.IsTrialMode)
            {
                MenuItems = new string[] { "Singleplayer", "Multiplayer", "Options", "How to play", "Quit Game" };
                MenuItemsOffset = 50;
            }
            
            // In trial mode, a fresh press of Y on the first player's pad opens the marketplace on
            // any screen. If that call throws, an asynchronous warning message box is shown
            // instead, with Game1.MyMessageBoxCallback as its callback.
            if (Guide.IsTrialMode)
            if(GamePad.GetState(GameProperties.PlayerOne).Buttons.Y == ButtonState.Pressed
                && prevGamePadState.Buttons.Y == ButtonState.Released)
            {
                try
                {
                    Guide.ShowMarketplace(GameProperties.PlayerOne);
                }
                catch (Exception e)
                {
                    string before = e.Message;
                    Guide.BeginShowMessageBox(GameProperties.PlayerOne, "Meep Meep Marketplace Information", "Unfortunately, you dont have the privileges required to make purchases.",
                new String[] { "Okay" }, 0, MessageBoxIcon.Warning, new AsyncCallback(Game1.MyMessageBoxCallback), "Purchase");
                }
            }

            // On the credits screen, a fresh B press exits at once; otherwise the timer below
            // decides.
            if (MenuState == MenuStates.Credits)
            {
                ExitTimer += gameTime.ElapsedGameTime;

                if (GamePad.GetState(GameProperties.PlayerOne).Buttons.B == ButtonState.Pressed
                && prevGamePadState.Buttons.B == ButtonState.Released)
                    GameProperties.GameState = GameProperties.GameStates.Exit;
            }
            // TimeSpan.Seconds is the seconds component, not a total. Because ExitTimer only grows
            // on the credits screen, the game exits once six whole seconds have built up there.
            if (ExitTimer.Seconds > 5)
                GameProperties.GameState = GameProperties.GameStates.Exit;

            for (int i = 0; i < 6; i++)
            {
                // Each cloud moves left by its own speed minus half of Velocity. While panels
                // slide left (Velocity negative) clouds speed up; for example, speed 1.2 with
                // Velocity -6 gives X -= 1.2 + 3 = 4.2.
                Assets.CloudPosition[i].X -= Assets.CloudVelocity[i] - Velocity / 2;
                // A cloud that has fully passed the left edge respawns at X 1280 with a new random
                // height.
                if (Assets.CloudPosition[i].X + Assets.CloudTexture[i].Width < 0)
                    Assets.CloudPosition[i] = new Vector2(1280, GameProperties.rnd.Next(0, 200));
                // When panels slide right, clouds can move right; past X 1300 they wrap to just
                // beyond the left edge.
                if (Assets.CloudPosition[i].X > 1300)
                    Assets.CloudPosition[i].X = -Assets.CloudTexture[i].Width;
            }

            if (TransitionState == TransitionStates.FadeOut)
            {
                // Music fades by 0.02 per frame but only while above 0.022, so the volume never
                // drops below about 0.002.
                if (Assets.MusicInstance[0].Volume > (2 * 0.01f) + 0.002f)
                    Assets.MusicInstance[0].Volume -= (2 * 0.01f);
                // From 0, steps of 5 reach exactly 255 after 51 frames (51 × 5 = 255), which the
                // equality test below needs.
                if(Assets.BlackAlpha<255)
                    Assets.BlackAlpha+=5;
                if (Assets.BlackAlpha == 255)
                {
                    TransitionState = TransitionStates.None;
                    // Once the screen is fully black, control passes to gameplay with the level
                    // chosen earlier through Levels.SetActiveLevel.
                    GameProperties.GameState = GameProperties.GameStates.Play;
                }
            }
            // Reverse of FadeOut: BlackAlpha drops by 5 per frame until it reaches 0, then input
            // is accepted again.
            if (TransitionState == TransitionStates.FadeIn)
            {
                if (Assets.BlackAlpha >= 5)
                    Assets.BlackAlpha -= 5;
                if (Assets.BlackAlpha == 0)
                {
                    Assets.BlackAlpha = 0;
                    TransitionState = TransitionStates.None;
                }
            }

            // Enter on the keyboard leaves the player indices as they are. A or Start on any of
            // the four pads makes that pad player one.
            if (MenuState == MenuStates.PressStart)
            {
                if (Keyboard.GetState().IsKeyDown(Keys.Enter) && prevKeybState.IsKeyUp(Keys.Enter))
                {
                    Assets.Ding.Play(0.8f * GameProperties.SoundFXVol, 0, 0);
                    MenuState = MenuStates.Menu; 
                    // Taking the keyboard snapshot here means the main menu block later in this
                    // same call sees Enter as already held, so one press does not also choose a
                    // menu item.
                    prevKeybState = Keyboard.GetState();
                    Game1.sharedSaveDevice.PromptForDevice();
                }

                // Steps PlayerIndex One to Four through enum arithmetic. These presses are not
                // edge-tested and there is no break, so if several pads press in the same frame,
                // the last one in the loop wins.
                for (PlayerIndex i = 0; i <= PlayerIndex.Three; i++)
                    if (GamePad.GetState(i).Buttons.A == ButtonState.Pressed
                        || GamePad.GetState(i).Buttons.Start == ButtonState.Pressed)
                    {
                        Assets.Ding.Play(0.8f * GameProperties.SoundFXVol, 0, 0);
                        GameProperties.PlayerOne = i;
                        Game1.Meeps[0].MyPlayerIndex = i;
                        // PlayerTwo starts equal to PlayerOne; Player2PressStart later replaces it
                        // with a different pad.
                        GameProperties.PlayerTwo = i;
                        MenuState = MenuStates.Menu;
                        // Same reason as the keyboard snapshot above: the A press that claimed the
                        // pad must not also select the first menu item this frame.
                        prevGamePadState = GamePad.GetState(GameProperties.PlayerOne);
                        prevKeybState = Keyboard.GetState();
                        Game1.sharedSaveDevice.PromptForDevice();
                    }

            }

            if (MenuState == MenuStates.Menu && TransitionState == TransitionStates.None)
            {
                // Resetting here means Options always opens on the SoundFX row, since the
                // transition into Options does not touch this value.
                ActiveMenuSubItem = 0;
                // B goes back to the press-start screen, where another pad can claim player one.
                if (GamePad.GetState(GameProperties.PlayerOne).Buttons.B == ButtonState.Pressed
                        && prevGamePadState.Buttons.B == ButtonState.Released)
                    MenuState = MenuStates.PressStart;

                // The stick counts only at full deflection (Y exactly -1), and only on the frame
                // it gets there, so holding it steps once, like a key press.
                if ((Keyboard.GetState().IsKeyDown(Keys.Down) && prevKeybState.IsKeyUp(Keys.Down)) ||
                    (GamePad.GetState(GameProperties.PlayerOne).ThumbSticks.Left.Y == -1 && prevGamePadState.ThumbSticks.Left.Y > -1) ||
                     (GamePad.GetState(GameProperties.PlayerOne).DPad.Down == ButtonState.Pressed && prevGamePadState.DPad.Down == ButtonState.Released))
                {
                    ActiveMenuItem++;
                    Assets.Click.Play(GameProperties.SoundFXVol, 0, 0);
                }

                if ((Keyboard.GetState().IsKeyDown(Keys.Up) && prevKeybState.IsKeyUp(Keys.Up)) ||
                    (GamePad.GetState(GameProperties.PlayerOne).ThumbSticks.Left.Y == 1 && prevGamePadState.ThumbSticks.Left.Y < 1) ||
                     (GamePad.GetState(GameProperties.PlayerOne).DPad.Up == ButtonState.Pressed && prevGamePadState.DPad.Up == ButtonState.Released))
                {
                    ActiveMenuItem--;
                    Assets.Click.Play(GameProperties.SoundFXVol, 0, 0);
                }

                // Wraps the trial list of six: -1 becomes 5 and 6 becomes 0.
                if (ActiveMenuItem == -1)
                    ActiveMenuItem = 5;
                if (ActiveMenuItem == 6)
                    ActiveMenuItem = 0;

                // The full list has five entries. Up from item 0 gives -1, then 5, then 4 (Quit
                // Game), while Down from 4 gives 5, which is pulled back to 4, so the cursor stays
                // there.
                if (!Guide.IsTrialMode)
                    if (ActiveMenuItem == (5))
                        ActiveMenuItem = 4;



                // && binds tighter than ||, so this reads as (Enter newly down) or (A newly down
                // on player one's pad).
                if (Keyboard.GetState().IsKeyDown(Keys.Enter) && prevKeybState.IsKeyUp(Keys.Enter) ||
                    GamePad.GetState(GameProperties.PlayerOne).Buttons.A == ButtonState.Pressed
                        && prevGamePadState.Buttons.A == ButtonState.Released)
                {
                    if ((MenuState == MenuStates.Menu || MenuState == MenuStates.ShowLevelList) && TransitionState == TransitionStates.None)
                        Assets.Ding.Play(0.8f * GameProperties.SoundFXVol, 0, 0);

                    // Both play modes slide to the same sub-panel. ActiveMenuItem, kept as it is,
                    // later picks the single-player list or the multiplayer panel.
                    if (ActiveMenuItem == 0 || ActiveMenuItem == 1)
                    {
                        if (ActiveMenuItem == 0)
                        {
                            GameProperties.GameMode = GameProperties.GameModes.SinglePlayer;
                            TransitionState = TransitionStates.ToSubMenu;
                        }
                        else
                        {
                            GameProperties.GameMode = GameProperties.GameModes.MultiPlayer;
                            TransitionState = TransitionStates.ToSubMenu;
                        }
                    }
                    // Scrolling always restarts at the top of the how-to-play image.
                    if (ActiveMenuItem == 3)
                    {
                        HowtoplayRect.Y = 0;
                        TransitionState = TransitionStates.ToHowtoplay;
                    }
                    if (ActiveMenuItem == 2)
                    {
                        TransitionState = TransitionStates.ToOptions;
                    }
                    // Index 4 is 'Unlock full game' in the trial list but 'Quit Game' in the full
                    // list. The latter slides to the credits, from which the game exits.
                    if (ActiveMenuItem == 4)
                    {
                        if (Guide.IsTrialMode)
                        {


                            try
                            {
                                Guide.ShowMarketplace(GameProperties.PlayerOne);
                            }
                            catch (Exception e)
                            {
                                string before = e.Message;
                                Guide.BeginShowMessageBox(GameProperties.PlayerOne, "Meep Meep Marketplace Information", "Unfortunately, you dont have the privileges required to make purchases.",
                            new String[] { "Okay" }, 0, MessageBoxIcon.Warning, new AsyncCallback(Game1.MyMessageBoxCallback), "Purchase");
                            }
                        }
                        else
                            TransitionState = TransitionStates.ToCredits;
                    }
                    // Quit Game sits at index 5 only in the six-entry trial list.
                    if(ActiveMenuItem == 5)
                    {
                        TransitionState = TransitionStates.ToCredits;
                    }
                }
            }

            // Back or a fresh B press returns to the main menu; up and down pick a volume row, and
            // left or right change that row's volume.
            if (MenuState == MenuStates.Options)
            {
                if ((Keyboard.GetState().IsKeyDown(Keys.Back) && prevKeybState.IsKeyUp(Keys.Back) ||
                   GamePad.GetState(GameProperties.PlayerOne).Buttons.B == ButtonState.Pressed
                        && prevGamePadState.Buttons.B == ButtonState.Released))
                    TransitionState = TransitionStates.ToMenu;

                // These conditions fire on release: the previous frame had the key or D-pad held or
                // the stick fully down or up and the current frame does not. That toggles between
                // the two volume rows, 0 being SoundFX and 1 being Music.
                if (!Keyboard.GetState().IsKeyDown(Keys.Down) && GamePad.GetState(GameProperties.PlayerOne).DPad.Down != ButtonState.Pressed
                    && GamePad.GetState(GameProperties.PlayerOne).ThumbSticks.Left.Y != -1 && (prevGamePadState.ThumbSticks.Left.Y <= -1 || prevKeybState.IsKeyDown(Keys.Down) || prevGamePadState.DPad.Down == ButtonState.Pressed))
                    if (ActiveMenuSubItem == 0)
                        ActiveMenuSubItem = 1;

                if (!Keyboard.GetState().IsKeyDown(Keys.Up) && GamePad.GetState(GameProperties.PlayerOne).DPad.Up != ButtonState.Pressed
                    && GamePad.GetState(GameProperties.PlayerOne).ThumbSticks.Left.Y != 1 && (prevGamePadState.ThumbSticks.Left.Y >= 1 || prevKeybState.IsKeyDown(Keys.Up) || prevGamePadState.DPad.Up == ButtonState.Pressed))
                    if (ActiveMenuSubItem == 1)
                        ActiveMenuSubItem = 0;

                // Left and right are level-triggered, not edge-triggered, so holding changes the
                // volume by 0.01 per frame; going from 0.5 to 1.0 takes about 50 frames.
                if (Keyboard.GetState().IsKeyDown(Keys.Right) || GamePad.GetState(GameProperties.PlayerOne).DPad.Right == ButtonState.Pressed
                    || GamePad.GetState(GameProperties.PlayerOne).ThumbSticks.Left.X > 0.5f)
                {
                    if (ActiveMenuSubItem == 0)
                    {
                        if (GameProperties.SoundFXVol < 1)
                            GameProperties.SoundFXVol += 0.01f;
                    }
                    else
                    {
                        if (GameProperties.SoundMusicVol < 1)
                            GameProperties.SoundMusicVol += 0.01f;
                    }
                }

                if (Keyboard.GetState().IsKeyDown(Keys.Left) || GamePad.GetState(GameProperties.PlayerOne).DPad.Left == ButtonState.Pressed
                    || GamePad.GetState(GameProperties.PlayerOne).ThumbSticks.Left.X < -0.5f)
                {
                    if (ActiveMenuSubItem == 0)
                    {
                        if (GameProperties.SoundFXVol > 0f)
                            GameProperties.SoundFXVol -= 0.01f;
                    }
                    else
                    {
                        if (GameProperties.SoundMusicVol > 0f)
                            GameProperties.SoundMusicVol -= 0.01f;
                    }
                }

                // Repeated float steps of 0.01 can land just past 0 or 1, so both volumes are
                // clamped to [0, 1] after the changes.
                if (GameProperties.SoundMusicVol < 0)
                    GameProperties.SoundMusicVol = 0;
                if (GameProperties.SoundMusicVol > 1)
                    GameProperties.SoundMusicVol = 1;

                if (GameProperties.SoundFXVol < 0)
                    GameProperties.SoundFXVol = 0;
                if (GameProperties.SoundFXVol > 1)
                    GameProperties.SoundFXVol = 1;
            }

            // HowtoplayRect is the source rectangle inside Assets.Howtoplay, and its Y is the
            // scroll offset, kept in 0..1600.
            if (MenuState == MenuStates.Howtoplay)
            {
                if ((Keyboard.GetState().IsKeyDown(Keys.Back) && prevKeybState.IsKeyUp(Keys.Back) ||
                   GamePad.GetState(GameProperties.PlayerOne).Buttons.B == ButtonState.Pressed
                        && prevGamePadState.Buttons.B == ButtonState.Released))
                    TransitionState = TransitionStates.ToMenu;

                // Held keys or D-pad buttons scroll by 5 pixels per frame; the bounds are checked
                // before the step.
                if (Keyboard.GetState().IsKeyDown(Keys.Down) || GamePad.GetState(GameProperties.PlayerOne).DPad.Down == ButtonState.Pressed)
                    if (HowtoplayRect.Y < 1600)
                        HowtoplayRect.Y += 5;

                if (Keyboard.GetState().IsKeyDown(Keys.Up) || GamePad.GetState(GameProperties.PlayerOne).DPad.Up == ButtonState.Pressed)
                    if (HowtoplayRect.Y > 0)
                        HowtoplayRect.Y -= 5;

                float analogY = GamePad.GetState(GameProperties.PlayerOne).ThumbSticks.Left.Y;
                if (analogY > 0.05f || analogY < -0.05f)
                {
                    // Pushing the stick up (positive Y) lowers the offset, scrolling toward the
                    // top. Full deflection moves 8 pixels per frame, and the ±0.05 dead zone
                    // ignores drift; for example, analogY -0.5 gives Y += 4.
                    HowtoplayRect.Y -= (int)(analogY * 8);
                }
                // The stick step is not bounds-checked beforehand, so the offset is clamped here.
                if (HowtoplayRect.Y < 0)
                    HowtoplayRect.Y = 0;
                if (HowtoplayRect.Y > 1600)
                    HowtoplayRect.Y = 1600;
            }

            // Handles the single-player level list (ActiveMenuItem 0) and the multiplayer
            // tournament-length picker (ActiveMenuItem 1).
            if (MenuState == MenuStates.ShowLevelList && TransitionState == TransitionStates.None)
            {

                if ((Keyboard.GetState().IsKeyDown(Keys.Down) && prevKeybState.IsKeyUp(Keys.Down)) ||
                    (GamePad.GetState(GameProperties.PlayerOne).ThumbSticks.Left.Y == -1 && prevGamePadState.ThumbSticks.Left.Y > -1) ||
                     (GamePad.GetState(GameProperties.PlayerOne).DPad.Down == ButtonState.Pressed && prevGamePadState.DPad.Down == ButtonState.Released))
                {
                    // Down moves to the next level when the single-player list is shown. Outside
                    // trial mode the same press also lowers NumberOfLevels by 2, and Up raises it
                    // by 2, whichever list is shown.
                    if (ActiveMenuItem == 0)
                        ActiveLevel++;
                    if (!Guide.IsTrialMode)
                        NumberOfLevels -= 2;
                    Assets.Click.Play(GameProperties.SoundFXVol, 0, 0);
                }

                if ((Keyboard.GetState().IsKeyDown(Keys.Up) && prevKeybState.IsKeyUp(Keys.Up)) ||
                    (GamePad.GetState(GameProperties.PlayerOne).ThumbSticks.Left.Y == 1 && prevGamePadState.ThumbSticks.Left.Y < 1) ||
                     (GamePad.GetState(GameProperties.PlayerOne).DPad.Up == ButtonState.Pressed && prevGamePadState.DPad.Up == ButtonState.Released))
                {
                    if (ActiveMenuItem == 0)
                        ActiveLevel--;
                    if (!Guide.IsTrialMode)
                        NumberOfLevels += 2;
                    Assets.Click.Play(GameProperties.SoundFXVol, 0, 0);
                }

                // Keys move ActiveLevel by one per press, so these equality checks keep it within
                // 1..20.
                if (ActiveLevel == 0)
                    ActiveLevel = 1;
                if (ActiveLevel == 21)
                    ActiveLevel = 20;
                
                // The limits 1 and 7 plus steps of 2 keep the length at 1, 3, 5 or 7; in trial
                // mode it stays at 1 because the steps above are skipped.
                if (NumberOfLevels > 1+(2*3))
                    NumberOfLevels = 1+(2*3);
                if (NumberOfLevels < 1)
                    NumberOfLevels = 1;

                if ((Keyboard.GetState().IsKeyDown(Keys.Back) && prevKeybState.IsKeyUp(Keys.Back) ||
                   GamePad.GetState(GameProperties.PlayerOne).Buttons.B == ButtonState.Pressed
                        && prevGamePadState.Buttons.B == ButtonState.Released))
                    TransitionState = TransitionStates.ToMenu;

                if ((Keyboard.GetState().IsKeyDown(Keys.Enter) && prevKeybState.IsKeyUp(Keys.Enter) ||
                    GamePad.GetState(GameProperties.PlayerOne).Buttons.A == ButtonState.Pressed
                        && prevGamePadState.Buttons.A == ButtonState.Released))
                {
                    if (ActiveMenuItem == 0)
                    {
                        if (ActiveMenuSubItem == 0)
                        {
                            // && binds before ||: trial mode allows levels 1..3 and the full
                            // version allows all of them. The level must also be marked unlocked
                            // in LevelUnlocked, which is indexed by the one-based level number.
                            if (Guide.IsTrialMode && ActiveLevel <= 3 || !Guide.IsTrialMode)
                            {
                                if (GameProperties.LevelUnlocked[ActiveLevel])
                                {
                                    GameProperties.GameMode = GameProperties.GameModes.SinglePlayer;
                                    // The level number is passed to Levels before the fade starts;
                                    // when the fade reaches black, the FadeOut branch above
                                    // switches the game to Play.
                                    Levels.SetActiveLevel(ActiveLevel);
                                    TransitionState = TransitionStates.FadeOut;
                                    Assets.Ding.Play(0.8f * GameProperties.SoundFXVol, 0, 0);
                                }
                            }
                        }
                    }
                    if (ActiveMenuItem == 1)
                    {
                        // Multiplayer does not start yet; it waits for a second controller on the
                        // next screen.
                        MenuState = MenuStates.Player2PressStart;
                    }
                }

            }

            // A fresh B press from player one goes back to the tournament-length panel.
            if (MenuState == MenuStates.Player2PressStart && TransitionState == TransitionStates.None)
            {
                if (GamePad.GetState(GameProperties.PlayerOne).Buttons.B == ButtonState.Pressed
                        && prevGamePadState.Buttons.B == ButtonState.Released)
                    MenuState = MenuStates.ShowLevelList;

                // Any pad other than player one's joins by pressing Start or A. Holding
                // LeftControl qualifies for every such index, so the first one in the loop is
                // taken, and the break stops after the first match.
                for (PlayerIndex i = 0; i <= PlayerIndex.Three; i++)
                    if (i != GameProperties.PlayerOne)
                        if (GamePad.GetState(i).Buttons.Start == ButtonState.Pressed
                            || GamePad.GetState(i).Buttons.A == ButtonState.Pressed
                            || Keyboard.GetState().IsKeyDown(Keys.LeftControl))
                        {
                            GameProperties.PlayerTwo = i;
                            Game1.Meeps[1].MyPlayerIndex = i;

                            GameProperties.ActiveTournament.Player1Won = 0;
                            GameProperties.ActiveTournament.Player2Won = 0;
                            GameProperties.ActiveTournament.LevelsToPlay = NumberOfLevels;
                            // A new array each time, sized to the chosen length of 1..7.
                            GameProperties.ActiveTournament.LevelArray = new int[NumberOfLevels];
                            int rannum = 0;
                            // Draws distinct level numbers from 1..10 (Next's upper bound is
                            // exclusive) by rejection: any candidate equal to an earlier entry is
                            // redrawn. With at most 7 picks out of 10, a free number always
                            // remains.
                            for (int ij = 0; ij < NumberOfLevels; ij++)
                            {
                                bool isSame = true;
                                while (isSame)
                                {
                                    isSame = false;
                                    rannum = GameProperties.rnd.Next(1, 11);
                                    for (int jk = 0; jk < ij; jk++)
                                        if (rannum == GameProperties.ActiveTournament.LevelArray[jk])
                                            isSame = true;
                                }
                                GameProperties.ActiveTournament.LevelArray[ij] = rannum;
                                // In trial mode every entry is replaced with level 1, the single
                                // multiplayer level the panel says trial players may use.
                                if(Guide.IsTrialMode)
                                GameProperties.ActiveTournament.LevelArray[ij] = 1;
                            }

                            GameProperties.GameMode = GameProperties.GameModes.MultiPlayer;
                            // The tournament starts at LevelArray[0], and that level is loaded
                            // before the fade-out begins.
                            GameProperties.ActiveTournament.CurrentLevel = 0;
                            Levels.SetActiveLevel(GameProperties.ActiveTournament.LevelArray[GameProperties.ActiveTournament.CurrentLevel]);

                            TransitionState = TransitionStates.FadeOut;
                            Assets.Ding.Play(0.8f * GameProperties.SoundFXVol, 0, 0);
                            break;
                        }
                

            }
            

            /*Transitions*/
            //Bewegen naar submenu
            if (TransitionState == TransitionStates.ToSubMenu)
            {
                // Velocity falls by 0.75 every frame, so the slide speeds up. From X 1580, the
                // sub-panel has moved 0.75 × 59 × 60 / 2 = 1327.5 pixels after 59 frames, so the
                // check on frame 60 finds it past 260, snaps it there and stops.
                Velocity -= 0.75f;
                if (MenuSubPos.X < 260)
                {
                    MenuSubPos.X = 260;
                    Velocity = 0;
                    TransitionState = TransitionStates.None;
                    MenuState = MenuStates.ShowLevelList;
                }
            }

            //Bewegen naar credits
            if (TransitionState == TransitionStates.ToCredits)
            {
                // Same accelerating slide as for the level list; once the panel is at rest, the
                // credits screen and its exit timer take over.
                Velocity -= 0.75f;
                if (MenuSubPos.X < 260)
                {
                    MenuSubPos.X = 260;
                    Velocity = 0;
                    TransitionState = TransitionStates.None;
                    MenuState = MenuStates.Credits;
                    
                }
            }

            //Bewegen naar options
            if (TransitionState == TransitionStates.ToOptions)
            {
                // Same slide, ending on the Options screen with the SoundFX row selected.
                Velocity -= 0.75f;
                if (MenuSubPos.X < 260)
                {
                    MenuSubPos.X = 260;
                    Velocity = 0;
                    TransitionState = TransitionStates.None;
                    MenuState = MenuStates.Options;

                }
            }

            //bewegen naar Howtoplay
            if (TransitionState == TransitionStates.ToHowtoplay)
            {
                // Same slide, ending on the scrollable how-to-play screen.
                Velocity -= 0.75f;
                if (MenuSubPos.X < 260)
                {
                    MenuSubPos.X = 260;
                    Velocity = 0;
                    TransitionState = TransitionStates.None;
                    MenuState = MenuStates.Howtoplay;

                }
            }

            //bewegen naar Menu
            if (TransitionState == TransitionStates.ToMenu)
            {
                // Reverse slide: Velocity grows positive until the main list passes its home X of
                // 640, then it is snapped there and the main menu takes input again.
                Velocity += 0.75f;
                if (MenuPos.X > 640)
                {
                    MenuPos.X = 640;
                    Velocity = 0;
                    TransitionState = TransitionStates.None;
                    MenuState = MenuStates.Menu;
                }
            }
            // Both anchors get the same step, so the main list and the sub-panel move together.
            MenuSubPos.X += Velocity;
            MenuPos.X += Velocity;

            // Read once here at the end, these become the 'previous' states for every edge test in
            // the next Update.
            prevGamePadState = GamePad.GetState(GameProperties.PlayerOne);
            prevKeybState = Keyboard.GetState();
        }

        /*Draw*/
        public static void Draw(SpriteBatch spriteBatch)
        {
            // Layers are drawn back to front in one Begin/End batch: sky, clouds, overlay, footer
            // hint, menu list, sub-panels, then the black fade quad last, so it covers everything.
            spriteBatch.Begin();

            spriteBatch.Draw(Background, Vector2.Zero, Color.White);

            for (int i = 0; i < 6; i++)
                spriteBatch.Draw(Assets.CloudTexture[i], Assets.CloudPosition[i], Color.White);

            spriteBatch.Draw(BackgroundOverlay, Vector2.Zero, Color.White);



            // The footer image is centred on X 640 at Y 620 and hidden on the press-start and
            // credits screens.
            if (MenuState != MenuStates.PressStart && MenuState != MenuStates.Credits && TransitionState != TransitionStates.ToCredits)
            {
                if(!Guide.IsTrialMode)
                    spriteBatch.Draw(SelectBack, new Vector2(640 - SelectBack.Width / 2, 620), Color.White);
                else
                    spriteBatch.Draw(UnlockFull, new Vector2(640 - UnlockFull.Width / 2, 620), Color.White);
            }

            if (MenuState != MenuStates.PressStart)
            {
                // Each item is centred on MenuPos.X by subtracting half its measured width, and
                // sits 60 pixels per index below MenuPos.Y plus MenuItemsOffset; in the full
                // version, item 2 lands at Y 200 + 120 + 50 = 370.
                for (int i = 0; i < MenuItems.Length; i++)
                {
                    if (i == ActiveMenuItem)
                    {
                        // Eight copies in BorderColor at ±2 pixels in every direction make the
                        // outline; the coloured copy drawn after this block sits on top.
                        spriteBatch.DrawString(Assets.MenuFont, MenuItems[i], MenuPos + new Vector2(-(Assets.MenuFont.MeasureString(MenuItems[i]) / 2).X, (i * 60) + MenuItemsOffset) + new Vector2(-2, 0), BorderColor);
                        spriteBatch.DrawString(Assets.MenuFont, MenuItems[i], MenuPos + new Vector2(-(Assets.MenuFont.MeasureString(MenuItems[i]) / 2).X, (i * 60) + MenuItemsOffset) + new Vector2(2, 0), BorderColor);
                        spriteBatch.DrawString(Assets.MenuFont, MenuItems[i], MenuPos + new Vector2(-(Assets.MenuFont.MeasureString(MenuItems[i]) / 2).X, (i * 60) + MenuItemsOffset) + new Vector2(0, 2), BorderColor);
                        spriteBatch.DrawString(Assets.MenuFont, MenuItems[i], MenuPos + new Vector2(-(Assets.MenuFont.MeasureString(MenuItems[i]) / 2).X, (i * 60) + MenuItemsOffset) + new Vector2(0, -2), BorderColor);
                        spriteBatch.DrawString(Assets.MenuFont, MenuItems[i], MenuPos + new Vector2(-(Assets.MenuFont.MeasureString(MenuItems[i]) / 2).X, (i * 60) + MenuItemsOffset) + new Vector2(-2, -2), BorderColor);
                        spriteBatch.DrawString(Assets.MenuFont, MenuItems[i], MenuPos + new Vector2(-(Assets.MenuFont.MeasureString(MenuItems[i]) / 2).X, (i * 60) + MenuItemsOffset) + new Vector2(2, 2), BorderColor);
                        spriteBatch.DrawString(Assets.MenuFont, MenuItems[i], MenuPos + new Vector2(-(Assets.MenuFont.MeasureString(MenuItems[i]) / 2).X, (i * 60) + MenuItemsOffset) + new Vector2(-2, 2), BorderColor);
                        spriteBatch.DrawString(Assets.MenuFont, MenuItems[i], MenuPos + new Vector2(-(Assets.MenuFont.MeasureString(MenuItems[i]) / 2).X, (i * 60) + MenuItemsOffset) + new Vector2(2, -2), BorderColor);
                    }
                    spriteBatch.DrawString(Assets.MenuFont, MenuItems[i], MenuPos + new Vector2(-(Assets.MenuFont.MeasureString(MenuItems[i]) / 2).X, (i * 60) + MenuItemsOffset), new Color(56,153,194,254));
                }

                

                // The level or multiplayer panel is hidden while Options, Credits or How to play
                // is shown or sliding in. It is also drawn on the main menu, where MenuSubPos is
                // off screen to the right.
                if (MenuState != MenuStates.Options && TransitionState != TransitionStates.ToOptions
                    && MenuState != MenuStates.Credits && TransitionState != TransitionStates.ToCredits && TransitionState != TransitionStates.ToHowtoplay
                    && MenuState != MenuStates.Howtoplay)
                {
                    Vector2 DrawPos = new Vector2();
                    //0 = Singleplayer; 1 = Multiplayer
                    if (ActiveMenuItem == 0)
                    {
                        DrawPos = new Vector2(0, 0);
                        // Shifts the column so the active level always lands in the same spot. Row
                        // i is at Y -55 + i × 100 + 290 + 100 - ActiveLevel × 100, so the active
                        // row is at 335 and its neighbours are 100 pixels apart.
                        Vector2 correction = new Vector2(0, 100 - (ActiveLevel * 100));
                        Color LevelColor = new Color();
                        Color CircleFontColor = new Color();                        
                        
                        spriteBatch.Draw(Assets.Arrow_Side, MenuSubPos + new Vector2(-60, 70), Color.White);

                        //Verbeterde levelselect
                        spriteBatch.Draw(Arrows, MenuSubPos + new Vector2(870, 10), Color.White);
                        
                        for (int i = 1; i <= 20; i++)
                        {   
                            DrawPos = new Vector2(0, -55 + i * 100) + MenuSubPos + correction;
                            // Only rows strictly between Y 200 and 600 are drawn. At rest, these
                            // are at 235, 335, 435 and 535: one level above the active one and two
                            // below it.
                            if (DrawPos.Y > 200 && DrawPos.Y < 600)
                            {
                                // Inactive rows are drawn in half-transparent grey, the active row
                                // at full strength.
                                if (i < ActiveLevel || i > ActiveLevel)
                                {
                                    LevelColor = new Color(150, 150, 150, 150);
                                    CircleFontColor = new Color(0, 0, 0, 150);
                                }
                                else
                                {
                                    LevelColor = Color.White;
                                    CircleFontColor = Color.Black;
                                }


                                spriteBatch.Draw(LevelInfoBackground, DrawPos, LevelColor);
                                spriteBatch.DrawString(Assets.Font1, i + ".", DrawPos + new Vector2(25, 17), CircleFontColor);
                                // The level name is centred 380 pixels into the row.
                                spriteBatch.DrawString(Assets.Font1, Assets.LevelNames[i], new Vector2(DrawPos.X + (380f - Assets.Font1.MeasureString(Assets.LevelNames[i]).X / 2f), 17 + DrawPos.Y), CircleFontColor);
                                                                
                                // The gold and silver target times are printed as their string
                                // forms in fixed columns.
                                spriteBatch.DrawString(Assets.Font2, Convert.ToString(Assets.GoldTimes[i]), new Vector2(DrawPos.X + 747 - 260, 50 + DrawPos.Y), CircleFontColor);
                                spriteBatch.DrawString(Assets.Font2, Convert.ToString(Assets.SilverTimes[i]), new Vector2(DrawPos.X + 900 - 260, 50 + DrawPos.Y), CircleFontColor);
                                

                                // Award index: 3 means no recorded time (text starting with 'No')
                                // and no trophy. Otherwise 1 beats silver and 2 beats gold, with
                                // the gold check second so it wins; 0 means neither, and it
                                // selects the trophy from Trophy_Medium.
                                int LevelAwardsIndex = 0;
                                if(Assets.MeepTimes[i].StartsWith("No"))
                                    LevelAwardsIndex = 3;
                                else
                                {
                                    if (TimeSpan.Parse(Assets.MeepTimes[i]) < Assets.SilverTimes[i])
                                        LevelAwardsIndex = 1;
                                    if (TimeSpan.Parse(Assets.MeepTimes[i]) < Assets.GoldTimes[i])
                                        LevelAwardsIndex = 2;
                                }
                                if (LevelAwardsIndex < 3)
                                    spriteBatch.Draw(Assets.Trophy_Medium[LevelAwardsIndex], DrawPos + new Vector2(60, 18), LevelColor);

                                try
                                {
                                    // Substring takes a start of 3 and a length equal to the
                                    // position of the first '.'. When there is no '.', IndexOf
                                    // returns -1, Substring throws, and the catch below tries ','
                                    // instead.
                                    string BestTimeMessage = "Best time: " + Assets.MeepTimes[i].Substring(3, Assets.MeepTimes[i].IndexOf('.'));
                                    if (Assets.MeepTimes[i].StartsWith("No"))
                                        BestTimeMessage = Assets.MeepTimes[i];
                                    // Each later check overwrites the text, so for levels above 3
                                    // in trial mode, the trial message replaces 'Locked!'.
                                    if (!GameProperties.LevelUnlocked[i])
                                    {
                                        BestTimeMessage = "Locked!";
                                        CircleFontColor = Color.Red;
                                    }
                                    if (i > 3 && Guide.IsTrialMode)
                                    {
                                        BestTimeMessage = "Locked in Trial Mode";
                                        CircleFontColor = Color.Red;
                                    }
                                    
                                    spriteBatch.DrawString(Assets.Font1, BestTimeMessage, DrawPos + new Vector2(152, 50), CircleFontColor);
                                }
                                catch(Exception)
                                {
                                    // Fallback text placed at a different offset. An exception
                                    // here is not caught, so it leaves Draw.
                                    try
                                    {
                                        spriteBatch.DrawString(Assets.Font1, "Best time: " + Assets.MeepTimes[i].Substring(3, Assets.MeepTimes[i].IndexOf(',')), DrawPos + new Vector2(5, 30), CircleFontColor);
                                    }
                                    finally
                                    {

                                    }
                               }
                                CircleFontColor.R = 100;
                                CircleFontColor.G= 100;
                                CircleFontColor.B = 100;
                            }
                        }
                        // This sets a property on the shared font object, so it affects every
                        // later use of Assets.Font1, not just this list.
                        Assets.Font1.Spacing = 1;

                        if (ActiveMenuItem == 0)
                            spriteBatch.Draw(SinglePlayer, new Vector2(380 - SinglePlayer.Width / 2 + DrawPos.X,170), Color.White);
                        else
                            spriteBatch.DrawString(Assets.BiggestFont, "Multiplayer Level Select", new Vector2(380f - Assets.BiggestFont.MeasureString("Multiplayer Level Select").X / 2f + DrawPos.X, 170f), Color.Black);
                            

                    }
                    else
                    {
                        // While waiting for player two, this panel gives way to the centred prompt
                        // drawn further down.
                        if (MenuState != MenuStates.Player2PressStart)
                        {
                            DrawPos = new Vector2(0, -15) + MenuSubPos;
                            spriteBatch.Draw(MultiPlayer, new Vector2(380 - MultiPlayer.Width / 2 + DrawPos.X, 170), Color.White);
                            spriteBatch.Draw(Arrows, new Vector2(380 - Arrows.Width / 2 + DrawPos.X, 370), Color.White);
                            spriteBatch.DrawString(Assets.BiggerFont, "Select number of Levels to play in tournament!", new Vector2(MenuSubPos.X + 380 - Assets.BiggerFont.MeasureString("Select number of Levels to play in tournament!").X / 2f, 300), Color.Gray);

                            // The chosen tournament length is centred under the arrows, 385 pixels
                            // into the panel.
                            spriteBatch.DrawString(Assets.BiggestFont, Convert.ToString(NumberOfLevels), new Vector2(MenuSubPos.X + 385 - Assets.BiggestFont.MeasureString(Convert.ToString(NumberOfLevels)).X / 2f, 415), Color.Black);
                            
                        }

                        string LockedText = "You can only play one multiplayer level in Trial Mode.";
                            string UnlockLongText = "Unlock full version to get exciting new levels!";
                        // Both notices are red and centred on the panel, one below the other.
                        if (Guide.IsTrialMode)
                        {
                            spriteBatch.DrawString(Assets.BiggerFont, LockedText, new Vector2(MenuSubPos.X + 380 - Assets.BiggerFont.MeasureString(LockedText).X / 2f, 540), Color.Red);
                            spriteBatch.DrawString(Assets.BiggerFont, UnlockLongText, new Vector2(MenuSubPos.X + 380 - Assets.BiggerFont.MeasureString(UnlockLongText).X / 2f, 570), Color.Red);
                        }
                    }
                }
            }

            if (MenuState == MenuStates.Player2PressStart)
                spriteBatch.DrawString(Assets.BiggestFont, "Player 2 - Press Start", new Vector2(640f - Assets.BiggestFont.MeasureString("Player 2 - Press Start").X / 2, 330), Color.Black);
            // The title prompt is centred on X 640; its measured width is cast to int before
            // halving.
            if (MenuState == MenuStates.PressStart)
                spriteBatch.DrawString(Assets.MediumBiggest, "Press start", new Vector2(640 - (int)Assets.MediumBiggest.MeasureString("Press start").X / 2, 370), Color.Black);

            // The highlight box sits behind the selected row, 60 pixels lower for the Music row,
            // matching the text offsets below.
            if (MenuState == MenuStates.Options || TransitionState == TransitionStates.ToOptions)
            {
                if (ActiveMenuSubItem == 0)
                    spriteBatch.Draw(Assets.TimeBox, new Rectangle((int)MenuSubPos.X - 5, (int)MenuSubPos.Y, 750, 80), Color.White);
                else
                    spriteBatch.Draw(Assets.TimeBox, new Rectangle((int)MenuSubPos.X - 5, (int)MenuSubPos.Y + 60, 750, 80), Color.White);
                // The volume is shown as a truncated integer percent, so 0.995 displays as 99%.
                spriteBatch.DrawString(Assets.MenuFont, "Volume SoundFX: " + Convert.ToString((int)(GameProperties.SoundFXVol * 100))+ "%", MenuSubPos + new Vector2(100,0), Color.Black);
            
                spriteBatch.DrawString(Assets.MenuFont, "Volume Music: " + Convert.ToString((int)(GameProperties.SoundMusicVol * 100))+ "%", MenuSubPos + new Vector2(100,60), Color.Black);
            }

            if (MenuState == MenuStates.Howtoplay || TransitionState == TransitionStates.ToHowtoplay)
            {
                // HowtoplayRect picks a 1280×458 window of the image at offset Y, drawn unscaled
                // into a 1280×458 area at Y 156. X follows MenuSubPos, so it slides in with the
                // panel and rests at 260 - 330 = -70.
                spriteBatch.Draw(Assets.Howtoplay, new Rectangle((int)MenuSubPos.X - 330, 156, 1280, 458), HowtoplayRect, Color.White);
                spriteBatch.Draw(Arrows, new Vector2(MenuSubPos.X - 200, 320), Color.White);
            }

            if (MenuState == MenuStates.Credits || TransitionState == TransitionStates.ToCredits)
            {
                // Credits are drawn 150 pixels right of the sub-panel anchor and slide in with it.
                spriteBatch.Draw(Assets.Credits, new Vector2(MenuSubPos.X + 150, 0), Color.White);
            }
            
            if (TransitionState == TransitionStates.FadeIn || TransitionState == TransitionStates.FadeOut)
            {
                // Every channel of the tint equals BlackAlpha, so a value of 0 adds nothing
                // visible and 255 fully blacks out the 1280×720 screen.
                spriteBatch.Draw(Assets.Black, new Rectangle(0,0,1280,720), null, new Color(Assets.BlackAlpha, Assets.BlackAlpha, Assets.BlackAlpha, Assets.BlackAlpha));
            }

            spriteBatch.End();
        }
        /// <summary>
        /// Snapshots from the end of the previous Update. PressStart handling also overwrites them
        /// mid-frame, so a confirming press is not read again later in the same frame.
        /// </summary>
        public static KeyboardState prevKeybState;
        public static GamePadState prevGamePadState;
    }
}

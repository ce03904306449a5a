/*
 * Loads the level layouts for single- and multiplayer from XML files, builds the runtime copy of
 * one chosen level, and moves, fades and draws its ledges and clouds each frame. LoadLevels must
 * run before SetActiveLevel, which in turn must run before Update or DrawLevel, because it sizes
 * the per-object arrays that those two walk by index. All of this state is static and shared with
 * GameProperties, Assets and Game1.Meeps. Update also drives the ShowGoal, CountDown, Play and
 * RanOutOfTime sequence through GameProperties.PlayState.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using System.Xml.Serialization;
using EasyStorage;


namespace Meep_2
{
    public class Levels
    {
        /// <summary>
        /// Per-object movement state, parallel to ActiveLevelObject.Position and reallocated by
        /// SetActiveLevel for each level.
        /// </summary>
        static float[] Velocity;
        static float[] MaxVelocity;
        static bool[] Forward;

        /// <summary>
        /// Position and TypeIndex are parallel arrays: entry i places one ledge whose texture is
        /// Assets.LedgeTexture[TypeIndex[i]].
        /// </summary>
        public struct LevelObject //Stored in XML
        {
            public Vector2[] Position;
            public int[] TypeIndex;
        }

        /// <summary>
        /// The running copy of a level, with a collision rectangle per object and TopPosition, the
        /// Y where the finish line is drawn.
        /// </summary>
        public struct TotalLevelObject
        {
            public int TopPosition;
            public Vector2[] Position;
            public int[] TypeIndex;
            public Rectangle[] collRect;
        }

        public static TotalLevelObject ActiveLevelObject = new TotalLevelObject();
        /// <summary>
        /// The first index is the game mode (0 single, 1 multi, matching the GameModes cast) and
        /// the second is the level number.
        /// </summary>
        public static LevelObject[,] Level = new LevelObject[2,30];

        public static void LoadLevels()
        {
            for (int mode = 0; mode < 2; mode++)
            {
                for (int i = 0; i < 30; i++)
                {
                    // A file that fails to open or parse is skipped, so its entry keeps null
                    // Position and TypeIndex arrays.
                    try
                    {
                        string modeString = "Single";
                        if (mode == 1) modeString = "Multi";

                        using (Stream strm = TitleContainer.OpenStream("Content/Levels/" + modeString + "/MeepLevel_" + i + ".xml"))
                        {
                            XmlSerializer s = new XmlSerializer(typeof(LevelObject));
                            Level[mode,i] = (LevelObject)s.Deserialize(strm);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }


        public static Vector2[] CloudPositionLevel;
        public static float[] CloudVelocityLevel; 
        public static int[] CloudTypeLevel;
        
        public static void SetActiveLevel(int level)
        {
            VarannanVariation = false;
            GameProperties.ActiveLevel = level;
            
            GameProperties.ActiveTrophy = "";
            Assets.SkyGradientAlpha = 0;
           
            Assets.TimeHasBeenSaved = false;

            Assets.LoadGhost();
            GameProperties.FinishedColor = new Color(0, 0, 0, 0);
            ActiveLevelObject = new TotalLevelObject();
            
            // Position is cloned so that moving ledges never change the stored level; TypeIndex is
            // not changed at run time, so the same array is shared.
            ActiveLevelObject.Position = (Vector2[])Level[(int)GameProperties.GameMode, level].Position.Clone();
            ActiveLevelObject.TypeIndex = Level[(int)GameProperties.GameMode, level].TypeIndex;
            ActiveLevelObject.collRect = new Rectangle[ActiveLevelObject.Position.Length];
            
            Velocity = new float[ActiveLevelObject.Position.Length];
            MaxVelocity = new float[ActiveLevelObject.Position.Length];
            Forward = new bool[ActiveLevelObject.Position.Length];


            Alpha[0] = new byte[ActiveLevelObject.Position.Length];
            Alpha[1] = new byte[ActiveLevelObject.Position.Length];

            for (int i = 0; i < ActiveLevelObject.Position.Length; i++)
            {
                Alpha[0][i] = 254;
                Alpha[1][i] = 254;

                // Types below 19 collide only on a 16-pixel strip along the texture's bottom,
                // inset 7 px on each side: a 100x40 texture at (200,300) gives (207,324,86,16).
                // Other types use the whole texture inset by 5 px.
                if (ActiveLevelObject.TypeIndex[i] < 19)
                    ActiveLevelObject.collRect[i] = new Rectangle((int)ActiveLevelObject.Position[i].X + 7, (int)ActiveLevelObject.Position[i].Y + Assets.LedgeTexture[ActiveLevelObject.TypeIndex[i]].Height - 16, Assets.LedgeTexture[ActiveLevelObject.TypeIndex[i]].Width - 14, 16);
                else
                    ActiveLevelObject.collRect[i] = new Rectangle((int)ActiveLevelObject.Position[i].X + 5, (int)ActiveLevelObject.Position[i].Y + 5, Assets.LedgeTexture[ActiveLevelObject.TypeIndex[i]].Width - 10, Assets.LedgeTexture[ActiveLevelObject.TypeIndex[i]].Height - 10);

                // The speed cap rises with the level: 0-3 gives 4, 4-7 gives 5, up to 20-24 giving
                // 9, while 25 and above keep the first value of 4.
                MaxVelocity[i] = 4f;
                if (level < 25) MaxVelocity[i] = 9;
                if (level < 20) MaxVelocity[i] = 8;
                if (level < 16) MaxVelocity[i] = 7;
                if (level < 12) MaxVelocity[i] = 6;
                if (level < 8) MaxVelocity[i] = 5;
                if (level < 4) MaxVelocity[i] = 4;
                
                // VarannanVariation is false at the start, so even-numbered objects start moving
                // backward at the base cap and odd-numbered ones start forward with a cap one
                // higher.
                if (VarannanVariation)
                {
                    VarannanVariation = false;
                    MaxVelocity[i]++;
                    Forward[i] = true;
                }
                else
                {
                    VarannanVariation = true;
                    Forward[i] = false;
                }
                // TopPosition starts at 0 and moves to 200 px above any object higher than its
                // current value; Y values -500 then -600 give -700, which then stays.
                if (ActiveLevelObject.Position[i].Y < ActiveLevelObject.TopPosition)
                    ActiveLevelObject.TopPosition = (int)ActiveLevelObject.Position[i].Y - 200;
            }

            int CloudsStartLocation;
            int NrOfClouds;

            // Integer division truncates toward zero: TopPosition -700 gives (-2140)/200 = -10, so
            // 10 clouds.
            NrOfClouds = Math.Abs((ActiveLevelObject.TopPosition - 1440) / 200);
            CloudPositionLevel = new Vector2[NrOfClouds];
            CloudVelocityLevel = new float[NrOfClouds];
            CloudTypeLevel = new int[NrOfClouds];


            for (int i = 0; i < NrOfClouds; i++)
            {
                // Cloud i is centred 200 px above the previous one and placed randomly within 200
                // px of that centre; speeds range from 0.15 to under 1.65 and types from 1 to 5.
                CloudsStartLocation = -(i * 200) + 100;
                CloudPositionLevel[i] = new Vector2(GameProperties.rnd.Next(0, 1580), GameProperties.rnd.Next(CloudsStartLocation - 200, CloudsStartLocation + 200));
                CloudVelocityLevel[i] = ((float)GameProperties.rnd.NextDouble() + 0.1f) * 1.5f;
                CloudTypeLevel[i] = GameProperties.rnd.Next(1, 6);
            }

            GenTimer = new TimeSpan();
            LevelTimer = new TimeSpan();

            Game1.Meeps[0].Reset();
            // Both cameras start just above the finish line, and CountDown later tracks them down
            // the level.
            Game1.Meeps[0].camera.Position = new Vector2(0, ActiveLevelObject.TopPosition - 150);
            Game1.Meeps[0].camera.TrackingPosition = Vector2.Zero;

            Game1.Meeps[1].Reset();
            Game1.Meeps[1].camera.Position = new Vector2(0, ActiveLevelObject.TopPosition - 150);
            Game1.Meeps[1].camera.TrackingPosition = Vector2.Zero;

            GameProperties.PlayState = GameProperties.PlayStates.ShowGoal;
        }

        /// <summary>
        /// GenTimer times the ShowGoal and CountDown phases and is reset at each change of phase;
        /// LevelTimer counts only time spent playing.
        /// </summary>
        public static TimeSpan GenTimer = new TimeSpan();
        public static TimeSpan LevelTimer = new TimeSpan();
        public static string LevelTimerString = "";
        public static bool VarannanVariation = false;
        /// <summary>
        /// Indexed as Alpha[player][object]; 254 means fully shown and not fading.
        /// </summary>
        public static byte[][] Alpha = new byte[2][];

        public static void Update(GameTime gameTime)
        {
            if (GameProperties.PlayState == GameProperties.PlayStates.Pause) return;

            if (GameProperties.PlayState == GameProperties.PlayStates.ShowGoal)
            {
                GenTimer += gameTime.ElapsedGameTime;
                // TimeSpan.Seconds is only the seconds component, which is enough here because
                // GenTimer is reset long before one minute.
                if (GenTimer.Seconds >= 2) 
                {
                    GameProperties.PlayState = GameProperties.PlayStates.CountDown;
                    GenTimer = new TimeSpan();
                }
            }

            float dz;
            if (GameProperties.PlayState == GameProperties.PlayStates.CountDown)
            {
                GenTimer += gameTime.ElapsedGameTime;
                // The tracking offset is three quarters of the camera's distance from Y=0: camera
                // Y -700 gives 700/160*120 = 525, so tracking Y is -525.
                dz = (Math.Abs(Game1.Meeps[0].camera.Position.Y) / 160f);
                dz *= 120;
                Game1.Meeps[0].camera.TrackingPosition = new Vector2(0, -dz);
                Game1.Meeps[1].camera.TrackingPosition = new Vector2(0, -dz);

                // From the fifth second the tracking is held at 660, and once more than five whole
                // seconds have passed play starts with a ding.
                if (GenTimer.Seconds > 4)
                {
                    Game1.Meeps[0].camera.TrackingPosition = new Vector2(0, 660);
                    Game1.Meeps[1].camera.TrackingPosition = new Vector2(0, 660);

                }

                if (GenTimer.Seconds > 5)
                {
                    GameProperties.PlayState = GameProperties.PlayStates.Play;
                    Assets.Ding.Play(GameProperties.SoundFXVol, 0f, 0f);
                    GenTimer = new TimeSpan();
                }
            }

            if (GameProperties.PlayState == GameProperties.PlayStates.Play && GameProperties.GameState == GameProperties.GameStates.Play) 
                LevelTimer += gameTime.ElapsedGameTime;

            // The RanOutOfTime check stops the ding from repeating on later frames, since
            // LevelTimer no longer advances once PlayState leaves Play.
            if (LevelTimer.Minutes == 20 && GameProperties.GameMode == GameProperties.GameModes.SinglePlayer && GameProperties.PlayState != GameProperties.PlayStates.RanOutOfTime)
            {
                Assets.Ding.Play(GameProperties.SoundFXVol, 0f, 0f);
                GameProperties.PlayState = GameProperties.PlayStates.RanOutOfTime;
            }
            // TimeSpan prints as hh:mm:ss.fffffff; dropping "hh:" and keeping 8 characters turns
            // 00:01:23.4567890 into "01:23.45". A whole-second value prints without a fraction, so
            // it stays shorter, like "01:23".
            LevelTimerString = Convert.ToString(LevelTimer).Substring(3);
            if (LevelTimerString.Length > 8) LevelTimerString = LevelTimerString.Substring(0, 8);


            for (int i = 0; i < ActiveLevelObject.Position.Length ; i++)
            {
                
                // Only these ledge types move, sliding horizontally at an acceleration of 0.3 per
                // update up to their cap.
                if (ActiveLevelObject.TypeIndex[i]  == 3 || ActiveLevelObject.TypeIndex[i] == 10 || ActiveLevelObject.TypeIndex[i] ==  15 || ActiveLevelObject.TypeIndex[i] == 16 || ActiveLevelObject.TypeIndex[i] == 17 || ActiveLevelObject.TypeIndex[i] == 18)
                {
                    if (Forward[i]) Velocity[i] += 0.3f;
                    else Velocity[i] -= 0.3f;
                    if (Velocity[i] > MaxVelocity[i]) Velocity[i] = MaxVelocity[i];
                    if (Velocity[i] < -MaxVelocity[i]) Velocity[i] = -MaxVelocity[i];

                    int vsize = 1000;
                    // Multiplayer uses a narrower turn-around point, 400 instead of 1000, while
                    // 100 is the left bound in both modes.
                    if (GameProperties.GameMode == GameProperties.GameModes.MultiPlayer) vsize = 400;

                    if (ActiveLevelObject.Position[i].X > vsize) Forward[i] = false;
                    if (ActiveLevelObject.Position[i].X < 100) Forward[i] = true;

                    ActiveLevelObject.Position[i].X += Velocity[i];

                    // The +7 offset matches the one that SetActiveLevel gives types below 19,
                    // which every moving type is.
                    ActiveLevelObject.collRect[i].X = (int)ActiveLevelObject.Position[i].X + 7;
                }

                // Values under 254 drop by 5 per update while they are at least 5, so a fade stops
                // somewhere between 0 and 4.
                if (Alpha[0][i] < 254) if (Alpha[0][i] >= 5) Alpha[0][i] -= 5;
                if (Alpha[1][i] < 254) if (Alpha[1][i] >= 5) Alpha[1][i] -= 5;

    
            }


            for (int i = 0; i < CloudVelocityLevel.Length; i++)
            {
                CloudPositionLevel[i].X -= CloudVelocityLevel[i];
                // A cloud that has fully left the screen by its own width returns at a random X
                // between 1280 and 1379.
                if (CloudPositionLevel[i].X < -Assets.CloudTexture[CloudTypeLevel[i]].Width)
                    CloudPositionLevel[i].X = GameProperties.rnd.Next(1280, 1380);
            }
        }

        public static void DrawLevel(SpriteBatch OpenSpriteBatch, Viewport vP, ref Camera2D cam, int PlayerNumber)
        {
            // Clouds are drawn first with a fixed grey, partly transparent tint, so the ledges
            // appear in front of them.
            for (int i = 0; i < CloudPositionLevel.Length; i++)
            {
                OpenSpriteBatch.Draw(Assets.CloudTexture[CloudTypeLevel[i]], CloudPositionLevel[i], new Color(200, 200, 200, 200));
            }

            for (int i = 0; i < ActiveLevelObject.TypeIndex.Length ; i++)
            {
                // The player's alpha byte fills all four colour channels, so a fading ledge
                // darkens and becomes transparent together.
                OpenSpriteBatch.Draw(Assets.LedgeTexture[ActiveLevelObject.TypeIndex[i]], ActiveLevelObject.Position[i], new Color(Alpha[PlayerNumber][i], Alpha[PlayerNumber][i], Alpha[PlayerNumber][i], Alpha[PlayerNumber][i]));
                // The finish line is drawn at TopPosition, with a texture picked by game mode.
                OpenSpriteBatch.Draw(Assets.FinishLine[(int)GameProperties.GameMode], new Vector2(0, ActiveLevelObject.TopPosition), Color.White);
            }
        }
    }

    public class PowerUps
    {
        public enum PowerUpTypes { Defence, EarthQuake, SlowMotion, FastMotion, Storm, AllSlippery, AllMetal, AllDisappearing, AllMoving, AllSpring, upsidedown, boosts} 
    }

    /// <summary>
    /// Global settings and match state read and written by Levels and other game code.
    /// </summary>
    public static class GameProperties
    {

        public enum GameStates { Play, Menu, Exit };
        public enum GameModes { SinglePlayer, MultiPlayer };
        public enum MultiPlayerModes { SingleLevel, Tournament };
        public enum PlayStates { ShowGoal, CountDown, Play, Victory, Between, Pause, FadeOut, FadeIn, RanOutOfTime};
        public enum PlayerEnum { PlayerOne, PlayerTwo };

        /// <summary>
        /// LevelArray lists the levels of a tournament, CurrentLevel is the position in it and the
        /// two counters hold each player's wins.
        /// </summary>
        public struct TournamentObject
        {
            public int LevelsToPlay;
            public int[] LevelArray;
            public int Player1Won;
            public int Player2Won;
            public int CurrentLevel;
        }

        public static TournamentObject ActiveTournament = new TournamentObject();

        /// <summary>
        /// One flag for each of the 30 levels, the same count that LoadLevels reads for each mode.
        /// </summary>
        public static bool[] LevelUnlocked = new bool[30];
        public static Random rnd = new Random();
       
        public static string ActiveTrophy = "Bronze";

        public static float SoundFXVol = 1;
        public static float SoundMusicVol = 1;

        public static PlayerIndex PlayerOne = PlayerIndex.One;
        public static PlayerIndex PlayerTwo = PlayerIndex.One;
        
        public static MultiPlayerModes MultiPlayerMode = MultiPlayerModes.SingleLevel;
        public static GameStates GameState = GameStates.Menu;
        public static GameModes GameMode = GameModes.MultiPlayer;
        public static PlayStates PlayState = PlayStates.ShowGoal;
        public static int ActiveLevel = 1;
        public static Color FinishedColor = new Color(0,0,0,0);
       
    }

    public enum MouseButtons { LeftButton, MiddleButton, RightButton, ExtraButton1, ExtraButton2 };

}

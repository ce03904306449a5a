/*
 * Keeps the game's shared content and progress state in static fields. LoadAssets fills textures,
 * fonts, sounds and the per-level medal time limits from a ContentManager. The save and load
 * methods move best-time strings and ghost replay frames through saveDevice, which must be
 * assigned before any of them runs because each one dereferences it. LoadTimes also decides which
 * entries of GameProperties.LevelUnlocked are open. LoadGhost fills the ghost arrays of
 * Game1.Meeps[0] from lines in the "X:Y|frame" format that SaveGhost writes.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Meep_2
{
    /// <summary>
    /// Every member is static, so each value is shared across the whole game. LoadAssets has to run
    /// once before any texture, font or sound here is drawn or played, because until then these
    /// fields are null.
    /// </summary>
    public static class Assets
    {
        //Menu textures
        public static Texture2D RanOutOfTime;
        public static SpriteFont Font2;
        public static Texture2D SkyGradient;
        /// <summary>
        /// A byte holds 0 to 255, and in C#'s default unchecked context, adding 1 to 255 wraps it
        /// back to 0.
        /// </summary>
        public static byte SkyGradientAlpha = 0;
        public static Texture2D peng;
        public static Texture2D TimeBox;
        public static Texture2D StartBackground;
        public static Texture2D SkyBackground;
        public static SpriteFont Font1;
        public static Texture2D SepLine;
        //
        public static SpriteFont BiggerFont;
        public static SpriteFont BiggestFont;
        public static SpriteFont MediumBiggest;
        //For menu
        public static Texture2D LevelComplete1P;
        public static Texture2D LevelComplete2P;
        public static Texture2D LevelCompleteTournament;
        public static Texture2D LevelComplete1P_Overlay_Trial;
        public static Texture2D LevelComplete1P_Overlay_Last;
        public static Texture2D LevelComplete1P_Overlay_Full;
        //For save files
        public static EasyStorage.IAsyncSaveDevice saveDevice;
        //Credits screen
        public static Texture2D Credits;
        //How to play screen
        public static Texture2D Howtoplay;
        //Menu sounds
        public static SoundEffect Click;
        public static SoundEffect Ding;
        //Menu font
        public static SpriteFont MenuFont;
        //Pause screen
        public static Texture2D PauseScreen;
        public static Texture2D PauseScreen_Overlay;
        public static Texture2D Arrow_Side;



        //Level full screen

        public static Texture2D Trophy_Gold_Big, Trophy_Silver_Big, Trophy_Bronze_Big, LevelInfo_Play;

        /// <summary>
        /// Index 0 is an empty string, so level numbers 1 to 20 index the array directly.
        /// SilverTimes and GoldTimes use the same numbering, with their own slot 0 left unset.
        /// </summary>
        public static string[] LevelNames = new string[21]
        {"", "Beginners road",
            "The introduction", "Trial and error",
            "Big jump", "Explosion madness",
            "Random lane", "Color Blocks",
            "Transporter", "Linas Balloons",
            "Jumping Bert", "Michmash",
            "Minefield", "One way",
            "Catch me if you can", "Up and away",
            "To much to handle", "Watch your step",
            "Cool Ella", "Mini moving",
            "Dantes inferno"
        };
        /// <summary>
        /// Indexes follow LoadAssets: 0 is the locked image, 1 bronze, 2 silver, 3 gold.
        /// </summary>
        public static Texture2D[] Trophy = new Texture2D[4];
        /// <summary>
        /// Unlike Trophy there is no locked entry here, so bronze is 0 and gold is 2, one lower
        /// than the matching Trophy index.
        /// </summary>
        public static Texture2D[] Trophy_Medium = new Texture2D[3];
        /// <summary>
        /// Slots 0 to 18 hold ledge images and slots 19 to 21 hold the balloon images. Those are
        /// loaded under the same asset names as Powerups[0..2].
        /// </summary>
        public static Texture2D[] LedgeTexture = new Texture2D[22];
        public static Texture2D[] FinishLine = new Texture2D[2];
        public static Texture2D[] Meters = new Texture2D[3];
        /// <summary>
        /// The first index selects the variant: row 0 loads "MeepAni\n" and row 1 loads
        /// "MeepAni\n_1". The second index is the frame, 0 to 13.
        /// </summary>
        public static Texture2D[,] MeepAni = new Texture2D[2, 14];
        public static SoundEffect Tada;
        public static SoundEffect Clink;
        /// <summary>
        /// One entry per line of MeepTime.sav, 30 in all. "No time set..." marks a slot with no
        /// recorded time, and LoadTimes uses that marker when deciding which levels to unlock.
        /// </summary>
        public static string[] MeepTimes = new string[30];
        public static bool TimeHasBeenSaved = false;
        public static Texture2D[] Powerups = new Texture2D[3];
        public static SoundEffect[] Music = new SoundEffect[2];
        /// <summary>
        /// Each instance is created once from the matching Music entry in LoadAssets and then
        /// reused, so that single playback can be controlled.
        /// </summary>
        public static SoundEffectInstance[] MusicInstance = new SoundEffectInstance[2];
        //Clouds
        public static Texture2D[] CloudTexture = new Texture2D[6];
        /// <summary>
        /// CloudPosition and CloudVelocity run parallel to CloudTexture: index n of all three
        /// describes the same cloud.
        /// </summary>
        public static Vector2[] CloudPosition = new Vector2[6];
        public static float[] CloudVelocity = new float[6];
        //Fade out
        public static bool FejdaUt = false;
        //Jump meep sounds
        public static SoundEffect[] JumpSound = new SoundEffect[5];
        /// <summary>
        /// LoadAssets sets each of these instances to volume 0.3. Playing the JumpSound effects
        /// directly skips that setting.
        /// </summary>
        public static SoundEffectInstance[] JumpSoundInstance = new SoundEffectInstance[5];
        //Balloon sounds
        public static SoundEffect Balloon_Inflate, Balloon_Pop, Balloon_Teleport;
        //Holds if the save has been loaded.
        public static bool HasLoadedSave = false;
        public static bool CanLoadSave = false;
        public static Texture2D Black;
        //Trophy Gold Times
        public static TimeSpan[] SilverTimes = new TimeSpan[21];
        /// <summary>
        /// Indexed by level number 1 to 20. These are filled in LoadAssets, not where they are
        /// declared, so slot 0 and any read made before LoadAssets runs give TimeSpan.Zero.
        /// </summary>
        public static TimeSpan[] GoldTimes = new TimeSpan[21];
        //Trial fade out alpha
        public static byte BlackAlpha = 0;

        /// <summary>
        /// Medal times are set first, so they exist even if a later Content.Load throws because an
        /// asset is missing. Such an exception stops every load that comes after it.
        /// </summary>
        public static void LoadAssets(ContentManager Content)
        {
            // The four arguments are days, hours, minutes and seconds. For every level the gold
            // limit is shorter than the silver one.
            SilverTimes[1] = new TimeSpan(0, 0, 0, 50);
            GoldTimes[1] = new TimeSpan(0, 0, 0, 40);
            SilverTimes[2] = new TimeSpan(0, 0, 0, 57);
            GoldTimes[2] = new TimeSpan(0, 0, 0, 41);
            SilverTimes[3] = new TimeSpan(0, 0, 0, 41);
            GoldTimes[3] = new TimeSpan(0, 0, 0, 33);
            SilverTimes[4] = new TimeSpan(0, 0, 0, 50);
            GoldTimes[4] = new TimeSpan(0, 0, 0, 37);
            SilverTimes[5] = new TimeSpan(0, 0, 0, 56);
            GoldTimes[5] = new TimeSpan(0, 0, 0, 46);
            SilverTimes[6] = new TimeSpan(0, 0, 0, 55);
            GoldTimes[6] = new TimeSpan(0, 0, 0, 45);
            SilverTimes[7] = new TimeSpan(0, 0, 0, 55);
            GoldTimes[7] = new TimeSpan(0, 0, 0, 45);
            // Level 8: silver (0,0,1,25) is 1 min 25 s, or 85 s, and gold (0,0,1,05) is 65 s.
            SilverTimes[8] = new TimeSpan(0, 0, 1, 25);
            GoldTimes[8] = new TimeSpan(0, 0, 1, 05);
            SilverTimes[9] = new TimeSpan(0, 0, 0, 45);
            GoldTimes[9] = new TimeSpan(0, 0, 0, 33);
            SilverTimes[10] = new TimeSpan(0, 0, 0, 55);
            GoldTimes[10] = new TimeSpan(0, 0, 0, 40);
            SilverTimes[11] = new TimeSpan(0, 0, 0, 57);
            GoldTimes[11] = new TimeSpan(0, 0, 0, 44);
            SilverTimes[12] = new TimeSpan(0, 0, 1, 18);
            GoldTimes[12] = new TimeSpan(0, 0, 1, 01);
            SilverTimes[13] = new TimeSpan(0, 0, 1, 00);
            GoldTimes[13] = new TimeSpan(0, 0, 0, 46);
            SilverTimes[14] = new TimeSpan(0, 0, 3, 00);
            GoldTimes[14] = new TimeSpan(0, 0, 2, 20);
            SilverTimes[15] = new TimeSpan(0, 0, 1, 40);
            GoldTimes[15] = new TimeSpan(0, 0, 1, 10);
            SilverTimes[16] = new TimeSpan(0, 0, 2, 00);
            GoldTimes[16] = new TimeSpan(0, 0, 1, 35);
            SilverTimes[17] = new TimeSpan(0, 0, 1, 50);
            GoldTimes[17] = new TimeSpan(0, 0, 1, 20);
            SilverTimes[18] = new TimeSpan(0, 0, 4, 00);
            GoldTimes[18] = new TimeSpan(0, 0, 3, 20);
            SilverTimes[19] = new TimeSpan(0, 0, 4, 40);
            GoldTimes[19] = new TimeSpan(0, 0, 3, 00);
            SilverTimes[20] = new TimeSpan(0, 0, 5, 00);
            GoldTimes[20] = new TimeSpan(0, 0, 3, 00);
            //-----------------------
            Trophy[0] = Content.Load<Texture2D>("Level_Locked");
            Trophy[1] = Content.Load<Texture2D>("Level_Bronze");
            Trophy[2] = Content.Load<Texture2D>("Level_Silver");
            Trophy[3] = Content.Load<Texture2D>("Level_Gold");
            Trophy_Medium[0] = Content.Load<Texture2D>("Medal_Bronze_Medium");
            Trophy_Medium[1] = Content.Load<Texture2D>("Medal_Silver_Medium");
            Trophy_Medium[2] = Content.Load<Texture2D>("Medal_Gold_Medium");
            Trophy_Bronze_Big = Content.Load<Texture2D>("Medal_Bronze_Big");
            Trophy_Silver_Big = Content.Load<Texture2D>("Medal_Silver_Big");
            Trophy_Gold_Big = Content.Load<Texture2D>("Medal_Gold_Big");
            Tada = Content.Load<SoundEffect>("Tada");
            Balloon_Inflate = Content.Load<SoundEffect>(@"Sounds\Balloon_inflate");
            Balloon_Pop = Content.Load<SoundEffect>(@"Sounds\Balloon_pop");
            Balloon_Teleport = Content.Load<SoundEffect>(@"Sounds\Balloon_teleport");
            Clink = Content.Load<SoundEffect>(@"Sounds\Clink");
            for (int i = 0; i < 5; i++)
            {
                // i + 1 maps the 0-based slots to the asset names Meep1 to Meep5.
                JumpSound[i] = Content.Load<SoundEffect>(@"Sounds\Meep" + (i + 1));
                JumpSoundInstance[i] = JumpSound[i].CreateInstance();
                JumpSoundInstance[i].Volume = .3f;
            }
            LevelInfo_Play = Content.Load<Texture2D>("LevelInfo_Play");
            SkyGradient = Content.Load<Texture2D>("SkyGradient");
            RanOutOfTime = Content.Load<Texture2D>("RanOutOfTime");
            Black = Content.Load<Texture2D>("Black");
            MenuFont = Content.Load<SpriteFont>("MenuFont");
            Click = Content.Load<SoundEffect>("Click");
            Ding = Content.Load<SoundEffect>("Ding");
            Music[0] = Content.Load<SoundEffect>("Meep_Music_Drums");
            Music[1] = Content.Load<SoundEffect>("My_Rainbow-full_length_track");
            MusicInstance[0] = Music[0].CreateInstance();
            MusicInstance[1] = Music[1].CreateInstance();
            TimeBox = Content.Load<Texture2D>("TimeBox");
            PauseScreen = Content.Load<Texture2D>("PauseScreen");
            PauseScreen_Overlay = Content.Load<Texture2D>("PauseScreen_Overlay");
            peng = Content.Load<Texture2D>("peng");
            Arrow_Side = Content.Load<Texture2D>("Arrow_Side");

            Font1 = Content.Load<SpriteFont>("SpriteFont1");
            Font2 = Content.Load<SpriteFont>("SpriteFont2");

            StartBackground = Content.Load<Texture2D>("background");
            SepLine = Content.Load<Texture2D>("SepLine");
            SkyBackground = Content.Load<Texture2D>("SkyColor");

            BiggerFont = Content.Load<SpriteFont>("BiggerFont");
            BiggestFont = Content.Load<SpriteFont>("Biggest");
            MediumBiggest = Content.Load<SpriteFont>("MediumBiggest");
            //For complete menu

            LevelComplete1P = Content.Load<Texture2D>("LevelComplete1P");
            LevelComplete1P_Overlay_Full = Content.Load<Texture2D>("LevelComplete1P_Overlay_Full");
            LevelComplete1P_Overlay_Trial = Content.Load<Texture2D>("LevelComplete1P_Overlay_Trial");
            LevelComplete1P_Overlay_Last = Content.Load<Texture2D>("LevelComplete1P_Overlay_Last");
            LevelComplete2P = Content.Load<Texture2D>("LevelComplete2P");
            LevelCompleteTournament = Content.Load<Texture2D>("LevelCompleteTournament");

            //Credits
            Credits = Content.Load<Texture2D>("Meep_Credits");
            //How to play
            Howtoplay = Content.Load<Texture2D>("Meep_Howtoplay");

            //Finish line
            FinishLine[0] = Content.Load<Texture2D>("Goal1p");
            FinishLine[1] = Content.Load<Texture2D>("Goal2p");
            //Meter bars..
            Meters[0] = Content.Load<Texture2D>("M1_Meter");
            Meters[1] = Content.Load<Texture2D>("M2_Meter");
            Meters[2] = Content.Load<Texture2D>("M3_Meter");
            //============================================================= Textures
            //Book styles ledge and meep
            for (int i = 0; i <= 18; i++) LedgeTexture[i] = Content.Load<Texture2D>(@"Ledges\Meep_Ledge" + i);
            // i - 18 maps slots 19, 20 and 21 to balloon1, balloon2 and balloon3.
            for (int i = 19; i <= 21; i++) LedgeTexture[i] = Content.Load<Texture2D>(@"Powerups\balloon" + (i - 18));
            //Animations
            for (int i = 0; i < 14; i++)
            {
                // Frame names are "0" to "13" for row 0 and "0_1" to "13_1" for row 1.
                MeepAni[0, i] = Content.Load<Texture2D>(@"MeepAni\" + i.ToString());
                MeepAni[1, i] = Content.Load<Texture2D>(@"MeepAni\" + i.ToString() + "_1");
            }
            //Powerups
            for (int i = 0; i < 3; i++) Powerups[i] = Content.Load<Texture2D>(@"Powerups\balloon" + (i + 1));
        }
        /// <summary>
        /// Writes all 30 MeepTimes entries, one per line and in index order, to
        /// Meep2TimeSaves/MeepTime.sav. LoadTimes reads them back by the same positions.
        /// </summary>
        public static void SaveTimes()
        { 
           // When the device is not ready nothing is written, and this method does not try again.
           if (saveDevice.IsReady)
            {
                saveDevice.Save("Meep2TimeSaves", "MeepTime.sav", stream =>
                {

                    // Disposing the StreamWriter flushes the buffered lines into the stream that
                    // the save device supplies.
                    using (StreamWriter sw = new StreamWriter(stream))
                    {
                            for (int i = 0; i < 30; i++)
                                sw.WriteLine(MeepTimes[i]);
                    };
                });
            }
        }
        
        /// <summary>
        /// HasLoadedSave is set only when the device is ready. If it is not, nothing changes, and
        /// the flag stays as it was so the caller can call this again later.
        /// </summary>
        public static void LoadTimes()
        {
            if (saveDevice.IsReady)
            {
                if (saveDevice.FileExists("Meep2TimeSaves", "MeepTime.sav"))
                {

                    saveDevice.Load("Meep2TimeSaves", "MeepTime.sav", stream =>
                    {
                        using (StreamReader sw = new StreamReader(stream))
                        {
                            // Exactly 30 lines are read, matching the count that SaveTimes writes.
                            for (int i = 0; i < 30; i++)
                            {
                                MeepTimes[i] = sw.ReadLine();
                                // Any slot holding a real time unlocks indexes 0 to i + 2. For
                                // example, a time in slot 5 unlocks 0 to 7. Because the loop keeps
                                // going, the highest slot with a time sets the widest range, and
                                // this branch never locks a level.
                                if (MeepTimes[i] != "No time set...")
                                {

                                    try
                                    {
                                        // The finally block is empty and there is no catch, so an
                                        // exception from indexing LevelUnlocked still leaves the
                                        // method.
                                        for (int x = 0; x < (i + 3); x++) GameProperties.LevelUnlocked[x] = true; /*for each level that has a time save, unlock levels up to i + 2*/
                                    }
                                    finally
                                    {

                                    }
                                }
                            }
                        };
                    });

                }
                else
                {
                    // With no save file, all 30 slots go back to the placeholder and become
                    // locked, and then levels 0 to 3 are unlocked. LevelUnlocked needs at least 30
                    // entries for this to work.
                    for (int i = 0; i < 30; i++)
                    {
                        MeepTimes[i] = "No time set...";
                        GameProperties.LevelUnlocked[i] = false;
                    }
                    for (int i = 0; i < 4; i++) GameProperties.LevelUnlocked[i] = true;
                }
                // This is reached whether or not the file existed, as long as the device was
                // ready.
                HasLoadedSave = true;
            }
        }
        //Ghost

        public static void SaveGhost(Vector2[] Pos, int[] AniFrame, int Frames)
        {
            // Writes Frames + 1 lines, for indexes 0 through Frames inclusive, so Pos and AniFrame
            // must each have at least that many entries. For example, position (12.5, 300) with
            // frame 3 becomes "12.5:300|3". Each level gets its own file, named after
            // GameProperties.ActiveLevel.
            try
            {
                if (saveDevice.IsReady)
                {
                    // The file name must match the one LoadGhost builds for the same ActiveLevel,
                    // or the ghost will not be found.
                    saveDevice.SaveAsync("Meep2TimeSaves", "MeepGhost_" + GameProperties.ActiveLevel + ".sav", stream =>
                    {
                        using (StreamWriter sw = new StreamWriter(stream))
                        {
                            for (int i = 0; i <= Frames; i++) 
                            {
                                sw.WriteLine(Pos[i].X + ":" + Pos[i].Y + "|" + AniFrame[i]);
                            }
                        }
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The ghost arrays are replaced with new zeroed ones before the file check, so a level
        /// with no saved ghost, or a device that is not ready, leaves an empty ghost rather than
        /// the previous level's data.
        /// </summary>
        public static void LoadGhost()
        {
            try
            {
                Game1.Meeps[0].GhostPositionPlayer = new Vector2[72000];
                Game1.Meeps[0].GhostAnimationFramePlayer = new int[72000];
                if (saveDevice.IsReady)
                {
                    if (saveDevice.FileExists("Meep2TimeSaves", "MeepGhost_" + GameProperties.ActiveLevel + ".sav"))
                    {
                        // The capacity is 72000 lines. A file with more lines than that overruns
                        // tmp inside the reader.
                        string[] tmp = new string[72000];
                        saveDevice.Load("Meep2TimeSaves", "MeepGhost_" + GameProperties.ActiveLevel + ".sav", stream =>
                        {
                            using (StreamReader fromFile = new StreamReader(stream))
                            {
                                int i = 0;
                                while (!fromFile.EndOfStream)
                                {
                                    tmp[i] = fromFile.ReadLine();
                                    i++;
                                }
                            };
                        });
                        // Parsing runs after Load returns and uses the lines that Load stored in
                        // tmp. It stops at the first null slot, which is the first index the
                        // reader never filled.
                        for (int i = 0; i < tmp.Length; i++)
                        {
                            if (tmp[i] == null)
                                break;

                            // This reverses the SaveGhost format. "12.5:300|3" splits on '|' into
                            // ["12.5:300", "3"], and the first part splits on ':' into ["12.5",
                            // "300"], giving Vector2(12.5, 300) and frame 3.
                            string[] Arr1 = tmp[i].Split('|');
                            string[] Arr2 = Arr1[0].Split(':');
                            Game1.Meeps[0].GhostPositionPlayer[i] = new Vector2(float.Parse(Arr2[0]), float.Parse(Arr2[1]));
                            // Convert.ToInt16 accepts only frame numbers in the short range before
                            // the value is widened to int.
                            Game1.Meeps[0].GhostAnimationFramePlayer[i] = (Convert.ToInt16(Arr1[1]));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

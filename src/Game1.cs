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
        public static SharedSaveDevice sharedSaveDevice;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
            sharedSaveDevice = new SharedSaveDevice();
            Assets.saveDevice = sharedSaveDevice;
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Assets.LoadAssets(Content);
            MenuObject.LoadMenu(Content);
            Levels.LoadLevels();
            Meeps[0] = new MeepScreenObject(GameProperties.PlayerEnum.PlayerOne);
            Meeps[1] = new MeepScreenObject(GameProperties.PlayerEnum.PlayerTwo);
            Assets.MusicInstance[0].IsLooped = true;
            Assets.MusicInstance[1].IsLooped = true;
        }

        public static void MyMessageBoxCallback(IAsyncResult result)
        {
            Guide.EndShowMessageBox(result);
        }

        /// <summary>Plays one track, looped at the music volume, and stops the other.</summary>
        static void PlayMusic(int track)
        {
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
                    if (MenuObject.TransitionState != MenuObject.TransitionStates.FadeOut)
                        Assets.MusicInstance[0].Volume = GameProperties.SoundMusicVol;
                    break;

                case GameProperties.GameStates.Play:
                    break;

                case GameProperties.GameStates.Exit:
                    Exit();
                    break;
            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            if (GameProperties.GameState == GameProperties.GameStates.Menu)
                MenuObject.Draw(spriteBatch);
            base.Draw(gameTime);
        }
    }
}

/*
 * A player character for a vertical jumping game. The constructor sets fixed speed limits and
 * places the character through Reset. Update adds gravity each frame, clamps both speeds, moves
 * and wraps the position, records the greatest height reached in 84-pixel units, rebuilds the
 * collision boxes and picks a sprite frame from vertical speed. Draw renders that frame, and Boing
 * plays one of the clips that callers must load into soundEffect, whose slots start null.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Meep_2
{
    class Meeps
    {
        public float VerticalVelocity, HorizontalVelocity;
        public Texture2D Texture;
        public Vector2 Position;
        float MaxVVelocity, MinVVelocity, MaxHVelocity, MinHVelocity;
        public Rectangle Rectangle;
        public Rectangle HeadRectangle, FullRectangle;
        public Rectangle SourceRectangle;
        public int Boosts = 5;
        public int ActiveFrame;
        public SoundEffect[] soundEffect;
        Random rnd;
        public float ElevationCounter;
        public int Meters;
        public bool Alive;
        public int PlayerIndex;

        public Meeps(Texture2D Sprite, int pindex)
        {
            PlayerIndex = pindex;
            VerticalVelocity = 0;
            Texture = Sprite;
            Alive = true;
            ActiveFrame = 6;
            // Reset, called next, replaces this position.
            Position = new Vector2(640 - Texture.Width / 2,600 + 84 * ActiveFrame);
            Reset();
            MaxVVelocity = 15;
            MinVVelocity = -40;
            MaxHVelocity = 9;
            MinHVelocity = -9;
            SourceRectangle = new Rectangle(0, 84 * ActiveFrame + 4,
                Texture.Width, 84);
            Rectangle = new Rectangle((int)Position.X, (int)Position.Y + Sprite.Height / 2,
                Sprite.Width, Sprite.Height + Sprite.Height / 2);
            Rectangle = new Rectangle((int)Position.X, (int)Position.Y,
                Sprite.Width, Sprite.Height);
            soundEffect = new SoundEffect[5];
            rnd = new Random();

            Meters = 0; ElevationCounter = 0;
        }
        public void Update(bool ChangeY, int Scale)
        {
            if (Alive)
            {
                // Adds one unit of gravity per frame; positive speed moves down the screen, so the
                // clamps allow falling at up to 15 and rising at up to 40.
                VerticalVelocity += 1;
                if (VerticalVelocity > MaxVVelocity) { VerticalVelocity = MaxVVelocity; }
                if (VerticalVelocity < MinVVelocity) { VerticalVelocity = MinVVelocity; }
                if (HorizontalVelocity > MaxHVelocity) { HorizontalVelocity = MaxHVelocity; }
                if (HorizontalVelocity < MinHVelocity) { HorizontalVelocity = MinHVelocity; }
                Position.X += HorizontalVelocity;
                // When ChangeY is false, Y stays put but velocity and ElevationCounter still
                // change.
                if (ChangeY == true)
                    Position.Y += VerticalVelocity;

                // Horizontal wrap: once fully past the left edge the sprite reappears at X 1279,
                // and past 1279 it returns to 0.
                if (Position.X < -Texture.Width) { Position.X = 1279; }
                if (Position.X > 1279) { Position.X = 0; }
                if (Position.Y < 0) { Position.Y = 0; }

                ElevationCounter += VerticalVelocity;

                // Integer division truncates toward zero, e.g. a counter of -170 gives 2, which
                // replaces Meters only if larger.
                if (Math.Abs((int)ElevationCounter / 84) > Meters)
                { Meters = Math.Abs((int)ElevationCounter / 84); }

                // Scale is an integer divisor, so offsets truncate (Scale 2: 10 becomes 5, 64
                // becomes 32), and 0 throws. Rectangle is the 20-pixel foot strip, FullRectangle
                // the whole frame and HeadRectangle the top 10 pixels.
                Rectangle = new Rectangle((int)Position.X + 10 / Scale, (int)Position.Y + 64 / Scale,
               ((Texture.Width - 20) / Scale), (20) / Scale);
                FullRectangle = new Rectangle((int)Position.X, (int)Position.Y,
               ((Texture.Width) / Scale), (84) / Scale);
                HeadRectangle = new Rectangle((int)Position.X + 20 / Scale, (int)Position.Y,
               ((Texture.Width - 40) / Scale), (10) / Scale);
                // Later checks override earlier ones, so the last threshold met wins: -6.5 yields
                // frame 7, -12 yields 10, and zero or falling yields 1.
                ActiveFrame = 6;
                if (VerticalVelocity <= -10) { ActiveFrame = 10; }
                if (VerticalVelocity >= -9) { ActiveFrame = 9; }
                if (VerticalVelocity >= -8) { ActiveFrame = 8; }
                if (VerticalVelocity >= -7) { ActiveFrame = 7; }
                if (VerticalVelocity >= -6) { ActiveFrame = 6; }
                if (VerticalVelocity >= -5) { ActiveFrame = 5; }
                if (VerticalVelocity >= -4) { ActiveFrame = 4; }
                if (VerticalVelocity >= -3) { ActiveFrame = 3; }
                if (VerticalVelocity >= -2) { ActiveFrame = 2; }
                if (VerticalVelocity >= -1) { ActiveFrame = 1; }
                SourceRectangle = new Rectangle(0, 84 * ActiveFrame + 2,
                Texture.Width, 84);

            }
        }
        /// <summary>
        /// Random.Next excludes High, so the index runs from Low to High-1 and must point at a
        /// loaded clip.
        /// </summary>
        public void Boing(int Low, int High, float Vol)
        { soundEffect[rnd.Next(Low, High)].Play(Vol, 0, 0); }
        /// <summary>
        /// Player 0 starts at X 320 and any other index at 640; velocities are kept.
        /// </summary>
        public void Reset()
        {
            if (PlayerIndex == 0)
                Position = new Vector2(640,600);
            else
                Position = new Vector2(960,600);
            
            Position.X -= 320;
            Alive = true;
        }
        public void Draw(SpriteBatch spriteBatch, int Scale)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(Texture, Position, SourceRectangle, Color.White, 0,
                Vector2.Zero, 1f / (Scale), SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}

using Microsoft.Xna.Framework;

namespace Meep_2
{
    /// <summary>
    /// A camera that follows TrackingPosition: each Update moves Position a fixed fraction of the
    /// way toward it, so a moving target is followed smoothly, and keeps it between MinPosition
    /// and MaxPosition.
    /// </summary>
    public class Camera2D
    {
        public float Zoom = 1f;
        public Vector2 Position, TrackingPosition, MinPosition, MaxPosition;

        public Camera2D(Vector2 screenSize)
        {
        }

        public Matrix CameraMatrix
        {
            get { return Matrix.CreateTranslation(-Position.X, -Position.Y, 0) * Matrix.CreateScale(Zoom); }
        }

        public void Update(InputHelper input)
        {
            Position += (TrackingPosition - Position) * 0.1f;
            Position = Vector2.Clamp(Position, MinPosition, MaxPosition);
        }
    }

    /// <summary>Handed to Camera2D.Update; the camera reads no input.</summary>
    public class InputHelper
    {
    }
}

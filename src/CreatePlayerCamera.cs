/*
 * Keeps the camera on the first team's first player with a fixed narrow field of view. Each update
 * it eases toward a point behind-and-above offset from the player, aimed a little above the
 * player's position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PRIRATIX
{
    /// <summary>
    /// Camera for create player...  This keeps the player centered in the screen front and center...
    /// </summary>
    class CreatePlayerCamera : CameraController
    {

        float time = 0;

        public Vector3 LookAtOffset = Vector3.Up * 1.1f;
        public Vector3 PositionOffset = new Vector3(0f, 1.9f, 7f);

        public override void Update()
        {
            time += MainGame.ElapsedTime * 0.22f;
            m_Camera.SetFOV(22f);
            Actor player = GamePlay.Get().Teams[0].Players[0];

            Vector3 lookAt = player.Position + LookAtOffset;
            // Offsets are in the player's own frame: Z along its forward axis, X along its right
            // axis and Y straight up, so the camera turns with the player.
            Vector3 position = player.Position + player.Matrix.Forward * PositionOffset.Z + player.Matrix.Right * PositionOffset.X + Vector3.Up * PositionOffset.Y;
            m_Camera.Up = Vector3.Up;

            this.SmoothMove(position, lookAt, 0.97f);
        }
    }
}

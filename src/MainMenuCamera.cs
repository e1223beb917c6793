/*
 * Slowly orbits the menu camera around the origin. The angle advances 0.02 per unit of elapsed
 * time, the offset lies on a radius-10 circle stretched 1.2 times on X, and two sines keep its
 * height between 1 and 7. SmoothMove eases the camera toward that offset and the origin.
 */
using System;
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    class MainMenuCamera : CameraController
    {
        float time = 0;

        public MainMenuCamera() { }

        public override void Update() {
            time += MainGame.ElapsedTime * 0.02f;

            Vector3 vFinal;

            vFinal = new Vector3(1, 0, 0);
            vFinal = Vector3.Transform(vFinal, Matrix.CreateRotationY(time + MathHelper.Pi));
            vFinal *= 10;
            vFinal.X *= 1.2f;

            Vector3 toPosition = Vector3.Zero; 
            Vector3 cameraDelta = vFinal;
            cameraDelta.Y = 4 +
                (float)Math.Sin(time * 2) * 1.5f +
                (float)Math.Sin(time) * 1.5f;
            
            m_Camera.Up = Vector3.Up;

            SmoothMove(cameraDelta, toPosition, 0.991f);
        }
    }
}

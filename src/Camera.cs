/*
 * Holds a view position and look-at point and rebuilds the view matrix and the forward, right and
 * up vectors on every Update. An attached CameraController is updated first in each Update, so the
 * position, look-at and field of view it sets take effect in the same frame. Field-of-view changes
 * are eased: SetFOV sets only a target, Update moves the current angle 2 percent of the way toward
 * it per call, and the projection matrix is rebuilt from the current angle. The movement and
 * rotation methods shift or rotate the look-at point along the vectors from the latest Update.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using PRIRATIX.Debug;


namespace PRIRATIX {
    public class Camera {
        // Actual Camera Supporting members
        float m_AspectRatio;
        float m_Near, m_Far;
        float m_FOV;
        /// <summary>
        /// Target that m_FOV is eased toward in Update; both angles are in degrees.
        /// </summary>
        float m_DesiredFOV;
        CameraController m_Controller;
        Vector3 m_Forward, m_Up, m_Right;
        /// <summary>
        /// Controller restored by SetDefaultCamera; if none was set, the current controller is
        /// captured the first time one is needed.
        /// </summary>
        CameraController m_DefaultController;

        Vector3 m_Position, m_LookAt;
        Matrix m_ViewMatrix, m_ProjectionMatrix;


        public static void InitClass() {
        }

        // Constructor using the default FOV and the game's aspect ratio
        public Camera(Vector3 StartPos, Vector3 LookAt) {
            m_Position = StartPos;
            m_LookAt = LookAt;
            m_Up = Vector3.Up;
            m_Near = 1.0f;
            m_Far = 500.0f;
            m_ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f),
                MainGame.AspectRatio, m_Near, m_Far);
            m_FOV = 45.0f;
            // FOV returns m_FOV, so this line must follow the one above. In the other order the
            // target would be 0 and Update would narrow the view toward it.
            m_DesiredFOV = FOV;
            m_AspectRatio = MainGame.AspectRatio;
        }

        // More convenient constructor
        public Camera(Vector3 StartPos, Vector3 LookAt, float FOV, float AspectRatio) {
            m_Position = StartPos;
            m_LookAt = LookAt;
            m_Up = Vector3.Up;
            m_ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(FOV), AspectRatio, 1.0f, 25000.0f);
            m_Near = 1.0f;
            m_Far = 25000.0f;
            m_FOV = FOV;
            m_DesiredFOV = FOV;
            m_AspectRatio = AspectRatio;
        }

        // Accessor members
        public Vector3 Right
        {
            get { return m_Right; }
        }

        public Vector3 Forward
        {
            get { return m_Forward; }
        }

        public Vector3 Up
        {
            set
            { m_Up = value; }
            get { return m_Up; }
        }

        public float FOV
        {
            get { return m_FOV; }
        }

        public void InstantFOV()
        {
            m_FOV = m_DesiredFOV;
        }

        // Update the perspective.
        public void SetFOV(float FOV, float near, float far)
        {
            // Only the target angle changes here. The projection is rebuilt from the current m_FOV
            // with the new planes, so the angle itself moves over later Updates.
            m_DesiredFOV = FOV;
            m_Near = near;
            m_Far = far;
            m_ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(m_FOV),
                m_AspectRatio, m_Near, m_Far);
        }


        // Update the perspective.
        public void SetNearPlane(float near)
        {
            m_Near = near;
            m_ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(m_FOV),
                m_AspectRatio, m_Near, m_Far);
        }

        public void SetFOV(float FOV) {
            m_DesiredFOV = FOV;
            m_ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(m_FOV),
                m_AspectRatio, m_Near, m_Far);
        }

        public void SetFOVImmediate(float FOV)
        {
            // Setting the target and the current angle together leaves Update no gap to ease.
            m_DesiredFOV = FOV;
            m_FOV = FOV;
            m_ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(m_FOV), 
                m_AspectRatio, m_Near, m_Far);
        }

        // Main update, called every frame.
        public void Update() {
            // Update the controller
            if( m_Controller != null )
                m_Controller.Update();

            if (m_DesiredFOV != m_FOV)
            {
                // Each call keeps 98 percent of the current angle and adds 2 percent of the
                // target; going from 45 to 60, the first step gives 45.3. The gap shrinks by 2
                // percent per call, so for that change the snap below ends the easing after about
                // 248 calls, when the gap drops under 0.1.
                m_FOV = m_DesiredFOV * .02f + m_FOV * .98f;
                if (Math.Abs(m_FOV - m_DesiredFOV) < 0.1f)
                {
                    m_FOV = m_DesiredFOV;
                }
                m_ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(m_FOV),
                    m_AspectRatio, m_Near, m_Far);
            }


            // Compute look direction based off lookat point, and normalize
            m_Forward = m_LookAt - m_Position;
            m_Forward.Normalize();

            // Compute the viewmatrix
            m_ViewMatrix = Matrix.CreateLookAt(m_Position, m_LookAt, m_Up);

            // if we are looking from the top or bottom, we need to use a diferent up vector!
            if (m_Forward.Y > 0.99f || m_Forward.Y < -0.99f)
            {
                // When forward is within a small angle of straight up or down, it is nearly
                // parallel to the usual up vector, which gives the look-at matrix no usable
                // sideways axis. Vector3.Backward serves as up instead.
                m_ViewMatrix = Matrix.CreateLookAt(m_Position, m_LookAt, Vector3.Backward);
            }

            // Update our up and right vectors in case we completely changed our angle in our movement
            m_Right = Vector3.Cross(m_Forward, m_Up);
            // Right and up are rebuilt after the view matrix, so they feed only the next frame's
            // matrix and any Move or Add calls in between. The second cross product keeps up at
            // right angles to forward.
            m_Right.Normalize();
            m_Up = Vector3.Cross(m_Right, m_Forward);

        }

        // Forward/back control
        public void MoveForward(float distance) {
            // Shifting position and look-at by the same amount keeps the view direction unchanged.
            m_Position += m_Forward * distance;
            m_LookAt += m_Forward * distance;
        }

        // Right/left control
        public void MoveRight(float distance) {
            m_Position += m_Right * distance;
            m_LookAt += m_Right * distance;
        }

        // Up/down control
        public void MoveUp(float distance) {
            m_Position += m_Up * distance;
            m_LookAt += m_Up * distance;
        }

        // Adjust our pitch
        public void AddPitch(float radians) {
            // Rotates the look-at point about the camera position around the right vector from the
            // last Update; AddYaw below rotates the same way around world up.
            m_LookAt -= m_Position;
            m_LookAt = Vector3.Transform(m_LookAt, Matrix.CreateFromAxisAngle(m_Right, radians));
            m_LookAt += m_Position;
        }

        // Our yaw
        public void AddYaw(float radians) {
            m_LookAt -= m_Position;
            m_LookAt = Vector3.Transform(m_LookAt, Matrix.CreateFromAxisAngle(Vector3.Up, radians));
            m_LookAt += m_Position;
        }


        // Let whoever own us the update us by simply setting the controller
        public CameraController Controller {
            set
            {
                // Every assigned controller is handed this camera through SetCamera, so the value
                // must not be null.
                m_Controller = value;
                m_Controller.SetCamera(this);
            }
            get { return m_Controller; }
        }

        public CameraController DefaultCamera
        {
            get
            {
                // The first read captures the current controller as the default if none was set.
                if (m_DefaultController == null)
                    m_DefaultController = m_Controller;

                return m_DefaultController;
            }
        }

        public void SetDefaultCamera(CameraController controller)
        {
            m_DefaultController = controller;
            SetDefaultCamera();
        }

        public void SetDefaultCamera()
        {
            // Reassigning through Controller calls SetCamera again, even when the default is
            // already the controller in use.
            if (m_DefaultController == null)
                m_DefaultController = Controller;

            Controller = m_DefaultController;
        }

        public Vector3 LookAt {
            get {
                return m_LookAt;
            }
            set
            {
                m_LookAt = value;
            }
        }

        public Vector3 Position
        {
            get { return m_Position; }
            set
            {
                m_Position = value;
            }
        }

        public Matrix ViewMatrix {
            get {
                return m_ViewMatrix;
            }
        }

        public Matrix ProjectionMatrix {
            get {
                return m_ProjectionMatrix;
            }
        }
    }

}

using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    /** @class GUISaveObject
     *  Non-dynamic copy of GUIObject needed for serialization.
     */
    public struct GUISaveObject
    {
        public Vector2 Position;
        public float Width, Height;

        public GUISaveObject(GUIObject go)
        {
            Position = go.Position;
            Width = go.Width;
            Height = go.Height;
        }
    }
}

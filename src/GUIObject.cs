/*
 * Models a menu element whose position and size are fractions of the viewport, with Position as
 * the element's center. The edge properties derive from that center and half the width or height.
 * The mouse hit tests convert the cursor's pixel position into the same fractional space before
 * comparing it with those edges. The base class reports IsSelectable as false, so both hit tests
 * return false for it; subclasses override selection, update, drawing and click handling.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;

namespace PRIRATIX
{
    /// <summary>
    /// These attributes let XmlSerializer read and write the listed derived types wherever a
    /// GUIObject is declared.
    /// </summary>
    [XmlInclude( typeof ( Label ) )]
    [XmlInclude( typeof ( MenuButton ) )]
    [XmlInclude( typeof ( DoubleLabel ) )]
    [XmlInclude( typeof ( EnergyBar ) )]
    [XmlInclude( typeof ( GridMenuItem ) )]
    [XmlInclude( typeof ( ColorSelector ) )]
    [XmlInclude( typeof ( PictureMenuItem ) )]
    [XmlInclude( typeof ( OptionMenuItem ) )]
    public class GUIObject
    {
        public enum AlignmentType
        {
            Left,
            Right,
            Center
        }
        public enum FadeTypes
        {
            None,
            FadeIn,
            DefaultValue,
            AlwaysFull
        }

        public enum SlideTypes
        {
            Right,
            Top,
            Bottom,
            Left,
            None,
            DefaultValue
        }

        public const Int32 DEFAULT_ID = -1;
        
        public Color DebugColor = new Color( 1.0f, 0.5f, 0.5f, 0.5f );
        /// <summary>
        /// A value of (0.5, 0.5) centers the element on screen, because coordinates are viewport
        /// fractions.
        /// </summary>
        public Vector2 Position = Vector2.One / 2.0f;

        public string ToolTip = null;
        
        public float Height = 0.08f;
        public float Width = 0.3f;
        public Int32 ID = DEFAULT_ID;
        public bool Visible = true;
        
        /// <summary>
        /// Selection is runtime state only and is kept out of the serialized data.
        /// </summary>
        [XmlIgnore]
        public bool Selected = false;

        public bool Locked = false;
        public FadeTypes FadeType = FadeTypes.DefaultValue;
        public SlideTypes SlideType = SlideTypes.DefaultValue;

        /// <summary>
        /// Holds EventScheduler.NullCallback until SetCallback replaces it.
        /// </summary>
        internal CallBackFunction m_CallBack = EventScheduler.NullCallback;


        private bool m_Resizing = false;

        public string CallBackFunctionName = null;


        public void SetCallback( CallBackFunction func )
        {
            m_CallBack = func;
        }

        public void Show()
        {
            Visible = true;
        }

        public void Hide()
        {
            Visible = false;
        }

        public void SetX( float x )
        {
            Position.X = x;
        }


        public void SetY( float y )
        {
            Position.Y = y;
        }

        
        public virtual bool IsSelectable
        {
            get { return false; }
        }

        #region Properties
        
        /// <summary>
        /// Setting an edge moves the center and keeps the size; for example, with Width 0.3,
        /// setting Left to 0.1 gives Position.X 0.25.
        /// </summary>
        public float Left
        {
            get { return Position.X - Width / 2.0f; }
            set { Position.X = value + Width / 2.0f; }
        }

        public float Right
        {
            get { return Position.X + Width / 2.0f; }
            set { Position.X = value - Width / 2.0f; }
        }

        /// <summary>
        /// Top is the smaller Y value, matching mouse coordinates, which grow downward.
        /// </summary>
        public float Top
        {
            get { return Position.Y - Height / 2.0f; }
            set { Position.Y = value + Height / 2.0f; }
        }

        public float Bottom
        {
            get { return Position.Y + Height / 2.0f; }
            set { Position.Y = value - Height / 2.0f; }
        }
        #endregion

        public virtual void Update( )
        {
        }


        

        /// <summary>
        /// Returns true only when the cursor is inside a 0.03 by 0.03 square at the bottom-right
        /// corner. For example, with Right 0.65 and Bottom 0.54, x must lie strictly between 0.62
        /// and 0.65 and y between 0.51 and 0.54.
        /// </summary>
        public bool CheckMouseSelectedForResize()
        {
            if ( !IsSelectable )
                return false;

            if ( !Visible || Locked )
                return false;

            // Dividing by the viewport size puts the cursor in the same 0 to 1 space as Position,
            // Width and Height.
            float x = ( float ) Menu.MouseState.X / ( float ) Graphics.GFXDevice.Viewport.Width;
            float y = ( float ) Menu.MouseState.Y / ( float ) Graphics.GFXDevice.Viewport.Height;

            if ( x > Right - 0.03f && x < Right && 
                 y > Bottom - 0.03f && y < Bottom )
            {
                return true;
            }
            return false;
        }


        public bool CheckMouseSelected()
        {
            if ( !IsSelectable )
                return false;

            if ( !Visible || Locked )
                return false;

            float x = ( float ) Menu.MouseState.X / ( float ) Graphics.GFXDevice.Viewport.Width;
            float y = ( float ) Menu.MouseState.Y / ( float ) Graphics.GFXDevice.Viewport.Height;

            // The comparisons are strict, so a cursor exactly on an edge does not count as inside.
            if ( x > Left && x < Right && 
                 y > Top && y < Bottom )
            {
                return true;
            }
            return false;
        }


        public virtual void OnClick () { }

        public virtual void OnClickLeft () { }
        public virtual void OnClickRight () { }

        /// <summary>
        /// Activator.CreateInstance needs a public parameterless constructor on the runtime type.
        /// Only the geometry is copied; every other field keeps its default value.
        /// </summary>
        public virtual GUIObject Clone()
        {
            GUIObject clone = ( GUIObject ) Activator.CreateInstance( GetType( ) );
            
            clone.Position = Position;
            clone.Height = Height;
            clone.Width = Width;

            return clone;
        }


        internal static Texture2D BlankTexture;

        /// <summary>
        /// When AspectConvert is at most 1, this scales Y and Height by it and shifts Y by half the
        /// leftover space. For example, with a factor of 0.8, Y 0.5 becomes 0.4 + 0.1 = 0.5 and
        /// Height 0.08 becomes 0.064. Each call applies the scaling again.
        /// </summary>
        public void AdjustForAspectRatio()
        {
            if ( Graphics.AspectConvert > 1.0f )
                return;


            Position.Y *= Graphics.AspectConvert;
            Position.Y += ( 1.0f - Graphics.AspectConvert ) / 2.0f;
            Height *= Graphics.AspectConvert;
        }

        public virtual void DebugDraw( GameScreen parentOverlay )
        {
        }

        public virtual void Draw( GameScreen parentOverlay )
        {
        }
    }
}

/*
 * Selectable menu button that draws a background texture and a caption aligned left, centre or
 * right, and runs its callback when clicked while active. Positions are screen fractions, with
 * texture sizes scaled against a 1280 by 720 reference. Update computes a horizontal offset from
 * the selection state, which Draw adds to both the texture and the caption.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PRIRATIX.Debug;
using System.Xml.Serialization;

namespace PRIRATIX
{

    public class MenuButton : GUIObject
    {
        public GUIObject.AlignmentType Alignment = GUIObject.AlignmentType.Left;
        public Color CaptionColor = GameScreen.DefaultFontColor;
        public string Caption;
        

        /// <summary>
        /// Textures are left out of XML serialization; the constructor loads the default
        /// background.
        /// </summary>
        [XmlIgnore]
        public Texture2D BackTexture;
        [XmlIgnore]
        public Texture2D SelectedBackTexture;
        
        internal float m_XOffset = 0.0f;
        
        /// <summary>
        /// The drawing font is resolved from this value through m_Font rather than set directly.
        /// </summary>
        public GameScreen.Font Font = GameScreen.Font.DefaultValue;

        public bool Active = true;

        public MenuButton() : base()
        {
            Caption = "NEW BUTTON";
            Position = new Vector2( 0.5f, 0.5f );
            BackTexture = ContentCacher.GetTexture( "GUI/Button" );
        }


        /// <summary>
        /// Creates the runtime type through its parameterless constructor, then copies layout,
        /// caption and textures; texture objects are shared, while Font, CaptionColor and Active
        /// keep the new instance's defaults. Caption must be non-null for string.Copy.
        /// </summary>
        public override GUIObject Clone()
        {
            MenuButton clone = ( MenuButton ) Activator.CreateInstance( GetType( ) );
            
            clone.Position = Position;
            clone.Height = Height;
            clone.Width = Width;
            clone.Caption = string.Copy( Caption );
            clone.Alignment = Alignment;

			
			clone.BackTexture = BackTexture;
			clone.SelectedBackTexture = SelectedBackTexture;

            return clone;
        }

        public override bool IsSelectable
        {
            // Hidden or inactive buttons cannot be selected.
            get { return Visible && Active; }
        }

        public void SetFont( SpriteFont font )
        {
            // Always reports an error; fonts are chosen through Font instead.
            ErrorHandler.Error( "Obsolete function called" );
        }


        internal SpriteFont m_Font
        {
            get
            {
                return GameScreen.GetFont( Font );
            }
        }


        public override void Update()
        {
            base.Update();


            // While selected, the offset rises by 0.2 times the elapsed time up to 0.02, and
            // otherwise falls to 0; e.g. an elapsed time of 0.05 moves it 0.01 per update.
            float _marginPad = 0.02f;

            float _popTime = 0.2f;

            if ( Selected )
            {
                if ( m_XOffset < _marginPad )
                {
                    m_XOffset += _popTime * MainGame.ElapsedTime;
                }
                m_XOffset = Math.Min( _marginPad, m_XOffset );
                
            }
            else
            {
                if ( m_XOffset > 0.0f )
                    m_XOffset -= _popTime * MainGame.ElapsedTime;
                m_XOffset = Math.Max( 0.0f, m_XOffset );
            }
            m_XOffset = 0.0f;
        }

        public override void OnClick()
        {
            // Inactive buttons ignore clicks, and the accept sound plays only when a callback ran.
            if( !Active )
                return;

            if( m_CallBack != null )
            {
                m_CallBack( this );
                Audio.Play( Audio.Sounds.MenuAccept );
            }
        }

        public override void Draw( GameScreen gameScreen )
        {
            // gameScreen must be a Menu or the cast throws; the slide and fade types apply to this
            // button's drawing and are reset to defaults before base.Draw.
            Menu parentOverlay = ( Menu )gameScreen;
            
            gameScreen.CurrentSlideType = SlideType;
            gameScreen.CurrentFadeType = FadeType;
            
            // Texture size becomes a fraction of 1280x720: a 256x64 texture is 0.2 wide and about
            // 0.089 tall, shifted left by 11% of its width (0.022) and up by 27% of its height
            // (0.024).
            parentOverlay.DrawTexture( BackTexture, 
                Left + m_XOffset - ( ( float ) BackTexture.Width / 1280.0f ) * 0.11f,
                Top - ( ( float ) BackTexture.Height / 720.0f * 0.27f ),
                ( float ) BackTexture.Width / 1280.0f,
                ( float ) BackTexture.Height / 720.0f,
                Color.White
                );
            
            // Selection changes only the colour; left and right captions sit 0.02 inside the
            // edges, and centred ones sit on Position.X.
            if ( Selected )
            {
                if ( Alignment == GUIObject.AlignmentType.Left )
                {
                    parentOverlay.DrawString( Caption,
                        Left + 0.02f + m_XOffset,
                        Position.Y,
                        m_Font, GameScreen.DefaultFontColorSelected );
                    parentOverlay.DrawString( Caption,
                        Left + 0.02f + m_XOffset,
                        Position.Y,
                        m_Font, GameScreen.DefaultFontColorSelected );
                    parentOverlay.DrawString( Caption,
                        Left + 0.02f + m_XOffset,
                        Position.Y,
                        m_Font, GameScreen.DefaultFontColorSelected );
                }
                else if ( Alignment == GUIObject.AlignmentType.Center )
                {
                    parentOverlay.DrawCenteredString(
                        Caption, Position.X + m_XOffset + 0.000f, Position.Y, m_Font, GameScreen.DefaultFontColorSelected );
                }
                else if ( Alignment == GUIObject.AlignmentType.Right )
                {
                    parentOverlay.DrawRightJustifiedString( Caption,
                        Right - 0.02f + m_XOffset,
                        Position.Y,
                        m_Font, GameScreen.DefaultFontColorSelected );
                }
            }
            else
            {
                if ( Alignment == GUIObject.AlignmentType.Left )
                {
                    parentOverlay.DrawString(
                        Caption, Left + 0.02f + m_XOffset, Position.Y, m_Font, GameScreen.DefaultFontColor );
                }
                else if ( Alignment == GUIObject.AlignmentType.Center )
                {
                    parentOverlay.DrawCenteredString(
                        Caption, Position.X + m_XOffset + 0.000f, Position.Y, m_Font, GameScreen.DefaultFontColor );
                }
                else if ( Alignment == GUIObject.AlignmentType.Right )
                {
                    parentOverlay.DrawRightJustifiedString( Caption,
                        Right - 0.02f + m_XOffset,
                        Position.Y,
                        m_Font,
                        GameScreen.DefaultFontColor );
                }
            }

            gameScreen.CurrentSlideType = GUIObject.SlideTypes.DefaultValue;
            gameScreen.CurrentFadeType = GUIObject.FadeTypes.DefaultValue;
            base.Draw( gameScreen );
        }
    }

}

/*
 * GUI bar that shows an actor's HP percentage, or a full bar when no actor is set. Each Draw eases
 * the shown value toward the current one, then draws a translucent black backing, a red fill
 * cropped to that fraction and the front texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX {
  public class EnergyBar : GUIObject {
    [System.Xml.Serialization.XmlIgnore]
    public Actor Actor;

    Texture2D m_TextureBack = ContentCacher.GetTexture("GUI/healthBarBack");
    Texture2D m_TextureFront = ContentCacher.GetTexture("GUI/healthBar");
    float Value = 0.5f;
    float InterpValue = 1.0f;

    public EnergyBar() {
      Height = 0.2f;
      Width = 0.2f;
    }

    public override void Draw(GameScreen overlay) {
      Value = 1.0f;

      if(Actor != null) {
        Value = Actor.HPPercentage;
      }
      // Moves 20% of the way each draw: easing from 1.0 toward 0.5 gives 0.9, then 0.82.
      InterpValue = InterpValue * 0.8f + Value * 0.2f;
      // Maps 0..1 onto 0.1..0.9, so an empty bar still shows a sliver.
      float xScale = 0.1f + InterpValue * 0.8f;

      overlay.CurrentSlideType = SlideType;
      overlay.CurrentFadeType = FadeType;

      overlay.DrawTexture(m_TextureBack, Left, Top, Width, Height, new Color(0, 0, 0, 100));
      // The source rectangle is cut to the same fraction, so the fill is cropped rather than
      // squashed.
      overlay.DrawTexture(m_TextureBack, Left, Top,
        Width * xScale, Height, new Color(255, 0, 0),
        new Rectangle(0, 0, (int)(m_TextureBack.Width * xScale), m_TextureBack.Height));
      overlay.DrawTexture(m_TextureFront, Left, Top, Width, Height, new Color(255, 255, 255));

      base.Draw(overlay);

      // Restores the defaults so that later overlay draws are not affected by this bar's slide and
      // fade.
      overlay.CurrentSlideType = SlideTypes.DefaultValue;
      overlay.CurrentFadeType = FadeTypes.DefaultValue;
    }
  }
}

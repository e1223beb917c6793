/*
 * Animates GUI objects' position, size and color. The first request for an object registers a
 * Slider, which records the object's current values as its originals; each later request restarts
 * the slider between a start state and an end state. Update or UpdateFixedTime advances every
 * slider and writes the values back. Only PictureMenuItem and Label take part in color; other
 * objects read as white. The delayed Slide overload works through the real-time scheduler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
  class MenuTransitionSystem
  {
    /// <summary>
    /// Linear tween for one object. The Original fields stay as captured at registration, while
    /// each Set replaces the start, desired and current values.
    /// </summary>
    class Slider
    {
      // Position
      public Vector2 m_DesiredPosition;
      public Vector2 m_StartPosition;
      public Vector2 m_CurrentPosition;
      public Vector2 OriginalPosition;

      // Dimensions
      public Vector2 m_StartDimensions;
      public Vector2 m_DesiredDimensions;
      public Vector2 m_CurrentDimensions;
      public Vector2 OriginalDimensions;

      // Color
      public Color m_StartColor;
      public Color m_DesiredColor;
      public Color m_CurrentColor;
      public Color OriginalColor;

      float m_TotalTime;
      float m_TimeLeft;

      public Slider(Vector2 originalPos, Vector2 originalDim, Color originalColor) {
        OriginalColor = originalColor;
        OriginalDimensions = originalDim;
        OriginalPosition = originalPos;
      }

      public void Set(
        Vector2 startPos, Vector2 endPos,
        Vector2 startDimensions, Vector2 endDimensions,
        Color startColor, Color endColor,
        float time
      ) {
        m_DesiredPosition = endPos;
        m_CurrentPosition = startPos;
        m_StartPosition = startPos;

        m_StartDimensions = m_CurrentDimensions = startDimensions;
        m_DesiredDimensions = endDimensions;

        m_StartColor = m_CurrentColor = startColor;
        m_DesiredColor = endColor;

        m_TotalTime = time;
        m_TimeLeft = time;
      }

      internal void Update(float elapsedTime) {
        if(m_TimeLeft > 0) {
          m_TimeLeft -= elapsedTime;
        }

        // delta is the completed fraction. With a total of 0.5 and 0.2 left it is 0.6. When no
        // time is left it is exactly 1, so a time of zero jumps to the end without dividing by
        // zero.
        float delta = m_TimeLeft <= 0 ? 1.0f : 1.0f - Math.Max(0, m_TimeLeft / m_TotalTime);
       
        m_CurrentPosition = Vector2.Lerp(m_StartPosition, m_DesiredPosition, delta);
        m_CurrentDimensions = Vector2.Lerp(m_StartDimensions, m_DesiredDimensions, delta);
        m_CurrentColor = Color.Lerp(m_StartColor, m_DesiredColor, delta);
      }
    }

    Dictionary<GUIObject, Slider> m_Sliders;
    bool m_IsDebugMode;

    public MenuTransitionSystem() {
      m_Sliders = new Dictionary<GUIObject, Slider>();
    }

    /// <summary>
    /// Every registered object is rewritten on every call, even after its slide ends. Values set
    /// elsewhere on a registered object are therefore overwritten.
    /// </summary>
    public void Update() {
      foreach(GUIObject obj in m_Sliders.Keys) {
        Slider s = m_Sliders[obj];
        s.Update(MainGame.ElapsedTime);

        obj.Position = s.m_CurrentPosition;
        obj.Width = s.m_CurrentDimensions.X;
        obj.Height = s.m_CurrentDimensions.Y;
        if(obj is PictureMenuItem) {
          (obj as PictureMenuItem).Color = s.m_CurrentColor;
        }
        if(obj is Label) {
          (obj as Label).Color = s.m_CurrentColor;
        }
      }
    }
    /// <summary>
    /// Advances by a fixed 1/60 per call, regardless of frame timing.
    /// </summary>
    public void UpdateFixedTime() {
      foreach(GUIObject obj in m_Sliders.Keys) {
        Slider s = m_Sliders[obj];
        s.Update(1.0f / 60.0f);

        obj.Position = s.m_CurrentPosition;
        obj.Width = s.m_CurrentDimensions.X;
        obj.Height = s.m_CurrentDimensions.Y;
        if(obj is PictureMenuItem) {
          (obj as PictureMenuItem).Color = s.m_CurrentColor;
        }
        if(obj is Label) {
          (obj as Label).Color = s.m_CurrentColor;
        }
      }
    }

    /// <summary>
    /// Originals are captured only here, on first registration; later calls return early and never
    /// refresh them.
    /// </summary>
    void AddObject(GUIObject obj) {
      if(m_Sliders.ContainsKey(obj)) {

        return;
      }

      Color c = Color.White;
      Vector2 pos = obj.Position;
      Vector2 dim = new Vector2(obj.Width, obj.Height);

      if(obj is PictureMenuItem) {
        c = (obj as PictureMenuItem).Color;
      }
      if(obj is Label) {
        c = (obj as Label).Color;
      }
      m_Sliders.Add(obj, new Slider(pos, dim, c));
    }

    public void SlideDelta(GUIObject obj, Vector2 delta, float time) {
      SlideDeltaScale(obj, delta, 1.0f, time);
    }
    /// <summary>
    /// Tweens from the current position and size to position + delta and size × scale, so a scale
    /// of 2 doubles the current width and height; the color stays the same.
    /// </summary>
    public void SlideDeltaScale(GUIObject obj, Vector2 delta, float scale, float time) {
      obj.Show();
      AddObject(obj);
      Slider s = m_Sliders[obj];

      Color c = Color.White;
      if(obj is PictureMenuItem) {
        c = (obj as PictureMenuItem).Color;
      }
      if(obj is Label) {
        c = (obj as Label).Color;
      }

      s.Set(
        obj.Position, obj.Position + delta,
        new Vector2(obj.Width, obj.Height), 
        new Vector2(obj.Width, obj.Height) * scale, 
        c, c, time
      );
    }

    /// <summary>
    /// Tweens from the current values back to the recorded originals. An object that was never
    /// registered is left alone.
    /// </summary>
    public void SlideToOriginal(GUIObject objParam, float time) {
      if(!m_Sliders.ContainsKey(objParam)) {
        return;
      }
      Slider s = m_Sliders[objParam];

      s.Set(
        s.m_CurrentPosition, s.OriginalPosition,
        s.m_CurrentDimensions, s.OriginalDimensions,
        s.m_CurrentColor, s.OriginalColor, time
      );
    }

    public void Slide(GUIObject obj, Vector2 newPos, Vector2 newSize, Color newColor, float time) {
      obj.Show();
      AddObject(obj);
      Slider s = m_Sliders[obj];

      Color c = Color.White;
      if(obj is PictureMenuItem) {
        c = (obj as PictureMenuItem).Color;
      }
      if(obj is Label) {
        c = (obj as Label).Color;
      }

      s.Set(
        obj.Position, newPos,
        new Vector2(obj.Width, obj.Height), newSize,
        c, newColor, time
      );
    }

    /// <summary>
    /// The arguments are unpacked in the order that the delayed Slide builds them. Position stays
    /// fixed, and both scales apply to the original size, not the current size.
    /// </summary>
    void SlideScaleColorTimed(object param) {
      object[] args = (object[])param;

      GUIObject obj = (GUIObject)args[0];
      float start = (float)args[1];
      float end = (float)args[2];
      Color startC = (Color)args[3];
      Color endC = (Color)args[4];
      float time = (float)args[5];

      obj.Show();
      AddObject(obj);
      Slider s = m_Sliders[obj];

      s.Set(
        obj.Position, obj.Position,
        s.OriginalDimensions * start, s.OriginalDimensions * end,
        startC, endC, time
      );
    }

    public void Slide(
      GUIObject obj, float startScale, float endScale,
      Color startColor, Color endColor,
      float time,
      float realTimeDelay
      ) {
      // Nothing changes until the callback fires after realTimeDelay × 1000.
      EventScheduler.ScheduleFunctionRealTime(
        new CallBackFunction(this.SlideScaleColorTimed),
        new object[] { obj, startScale, endScale, startColor, endColor, time },
        realTimeDelay * 1000);
    }

    /// <summary>
    /// Starts at double the current size and fully transparent, then shrinks, moves and fades in to
    /// the originals.
    /// </summary>
    public void FadeInFront(GUIObject objParam, float time) {
      objParam.Show();
      AddObject(objParam);
      Slider s = m_Sliders[objParam];

      s.Set(
        objParam.Position, s.OriginalPosition,
        new Vector2(objParam.Width, objParam.Height) * 2, s.OriginalDimensions,
        Color.Transparent, s.OriginalColor,
        time);
    }

    /// <summary>
    /// Does not call Show. The object stays in place while it grows to double size and fades to
    /// transparent.
    /// </summary>
    public void FadeOutFront(GUIObject objParam, float time) {
      AddObject(objParam);
      Color c = Color.White;
      if(objParam is PictureMenuItem) {
        c = (objParam as PictureMenuItem).Color;
      }
      if(objParam is Label) {
        c = (objParam as Label).Color;
      }
      Slider s = m_Sliders[objParam];

      s.Set(
        objParam.Position, objParam.Position,
        new Vector2(objParam.Width, objParam.Height),
        new Vector2(objParam.Width, objParam.Height) * 2,
        c, Color.Transparent,
        time);
    }
  }
}

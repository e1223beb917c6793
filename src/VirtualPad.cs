/*
 * An abstract input device that game code queries by action. Subclasses supply the current and
 * previous down states, the sticks and a per-frame Update. The defaults here return zero, false or
 * null for features a device lacks. Edge detection and the lookup of the actor this pad drives are
 * built on those primitives.
 */
using System;
using PRIRATIX.Debug;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace PRIRATIX
{
  public abstract class VirtualPad
	{
    protected const int NUM_ACTIONS = (int)Actions.NUM_ACTIONS;

    public abstract bool IsDown(Actions action);
    public abstract bool WasDown(Actions action);
    public abstract Vector2 LeftStick {get;}
    public abstract Vector2 RightStick {get;}
    public abstract void Update();

    public virtual String GamerName
    {
      get { return Strings.Blank; }
    }

    private int m_Index;
    public int Index
    {
      get { return m_Index; }
      set { m_Index = value; }
    }

    public virtual float LeftTrigger
    {
      get { return 0.0f; }
    }

    public virtual float RightTrigger
    {
      get { return 0.0f; }
    }

    public virtual Vector2 RightStickDelta
    {
      get { return Vector2.Zero; }
    }

    public virtual bool IsButtonDown(Buttons btn) { return false; }
    public virtual SignedInGamer SignedInGamer
    {
      get { return null; }
    }

    public virtual bool IsQueued(Buttons btn) { return false; }
    public virtual void RemoveButtonFromQueue() { }
    public virtual void ClearButtonQueue() { }

    public virtual bool JustPressedButton(Buttons btn) { return false; }
    /// <summary>
    /// True only on the frame an action goes down: it is down now but was not down in the state
    /// held before the latest Update.
    /// </summary>
    public virtual bool JustPressed(Actions action) 
    {
      return IsDown(action) && !WasDown(action);
    }

    public virtual bool JustReleased(Buttons button) { return false; }
    
    public bool JustReleased(Actions action)
    {
      return !IsDown(action) && WasDown(action);
    }

    public virtual bool IsConnected
    {
      get { return true; }
    }

    public virtual void Clear() { }

    /// <summary>
    /// Returns the first human-controlled actor whose pad-controlled brain state holds this exact
    /// pad instance, compared by reference, or null if none does.
    /// </summary>
    public Actor FindControllingPlayer()
    {
      foreach (Actor actor in ActorManager.AllActors)
      {
        if (actor.IsHumanControlled())
        {
          BrainState.PadControlled bs = (BrainState.PadControlled)actor.Brain.State;
          if (bs.Pad == this)
          {
            return actor;
          }
        }
      }

      return null;
    }
	}
}

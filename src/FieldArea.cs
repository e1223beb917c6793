/*
 * Holds a one-dimensional range on the field; the constructor swaps reversed bounds, so for
 * example (5, 2) gives min 2 and max 5. Depth and Side add Flip, which mirrors the range through
 * zero: (2, 5) becomes min -5, max -2.
 */
using Microsoft.Xna.Framework;

/// <summary>
/// Describes a minmax region of the field.
/// </summary>
public class FieldArea
{
  /// <summary>
  /// Initialize object.
  /// </summary>
  public FieldArea(float Min, float Max)
  {
    if (Max < Min)
    {
      min = Max;
      max = Min;
    }
    else
    {
      min = Min;
      max = Max;
    }
  }
  public float middle { get { return (min + max) / 2.0f; } }
  public float min;
  public float max;
}

public class Depth : FieldArea
{
  public Depth(float min, float max) : base(min,max) { }
  public Depth Flip() { return new Depth(-min,-max); }
}
public class Side : FieldArea
{
  public Side(float min, float max) : base(min,max) { }
  public Side Flip() { return new Side(-min,-max); }
}

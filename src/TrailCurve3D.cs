/*
 * Stores a 3D path as three XNA Curves, one per axis, filled by AddPoint and sampled by
 * GetPointOnCurve. SetTangents should follow the adds to smooth the path. Keys come from a static
 * pool that Init must build first: each whole time from 0 to 49 has a ring of 10 reusable CurveKey
 * objects, so points do not allocate.
 */
using System;
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
  class TrailCurve3D {
    const int MAX_NUM_CURVES = 10;
    const int MAX_NUM_POSITIONS = 50;
    
    static CurveKey[][] m_CurveKeyPool;
    static int[] m_CurrentCurveKeyPoolIndex;
    public static void Init() {
        m_CurveKeyPool = new CurveKey[MAX_NUM_POSITIONS][];
        m_CurrentCurveKeyPoolIndex = new int[MAX_NUM_POSITIONS];
        for(int i = 0; i < m_CurveKeyPool.Length; ++i) {
            m_CurveKeyPool[i] = new CurveKey[MAX_NUM_CURVES] ;
            for(int j = 0; j < m_CurveKeyPool[i].Length; ++j) {
                m_CurveKeyPool[i][j] = new CurveKey(i, 0);
            }
        }
    }

    static CurveKey newCurveKey(float position, float value) {
        int pos = (int)position;
        // The time is truncated to pick the pool row, and the key keeps that row's position: time
        // 3.7 yields a key at position 3. Times outside 0 to 49 have no row.
        CurveKey k = m_CurveKeyPool[pos][m_CurrentCurveKeyPoolIndex[pos]];
        k.Value = value;
        m_CurrentCurveKeyPoolIndex[pos]++;
        // The eleventh request for one whole time wraps to the first key object. Its new Value
        // then appears in every curve that still holds that key.
        m_CurrentCurveKeyPoolIndex[pos] %= MAX_NUM_CURVES;
        return k;
    }
   

    public Curve curveX = new Curve();
    public Curve curveY = new Curve();
    public Curve curveZ = new Curve();
    Curve directionCurve = new Curve();

    public TrailCurve3D() {
      // Linear post-loop extrapolates past the last key, while oscillate pre-loop mirrors the
      // curve before the first key.
      curveX.PostLoop = CurveLoopType.Linear;
      curveY.PostLoop = CurveLoopType.Linear;
      curveZ.PostLoop = CurveLoopType.Linear;

      curveX.PreLoop = CurveLoopType.Oscillate;
      curveY.PreLoop = CurveLoopType.Oscillate;
      curveZ.PreLoop = CurveLoopType.Oscillate;
    }

    /// <summary>
    /// Only the curves are emptied; the pool ring positions carry on.
    /// </summary>
    public void Clear() {
      curveX.Keys.Clear();
      curveY.Keys.Clear();
      curveZ.Keys.Clear();
    }
   

    public void AddPoint(Vector3 point, float time) {
        curveX.Keys.Add(newCurveKey(time, point.X));
        curveY.Keys.Add(newCurveKey(time, point.Y));
        curveZ.Keys.Add(newCurveKey(time, point.Z));
    }

    public Vector3 GetPointOnCurve(float time) {
      return new Vector3 {
        X = curveX.Evaluate(time),
        Y = curveY.Evaluate(time),
        Z = curveZ.Evaluate(time)
      };
    }

    public void SetTangents() {
    
      curveX.ComputeTangents(CurveTangent.Smooth);
      curveY.ComputeTangents(CurveTangent.Smooth);
      curveZ.ComputeTangents(CurveTangent.Smooth);
    }

    /// <summary>
    /// Splits the slope across prev..next by each side's time span. For prev (0,0), cur at 1 and
    /// next (3,6): dt 3, dv 6, TangentIn 2, TangentOut 4. Flat neighbours give zero tangents.
    /// </summary>
    static void SetCurveKeyTangent(ref CurveKey prev, ref CurveKey cur, ref CurveKey next) {
      float dt = next.Position - prev.Position;
      float dv = next.Value - prev.Value;

      if(Math.Abs(dv) < float.Epsilon) {
        cur.TangentIn = 0;
        cur.TangentOut = 0;
        return;
      }

      cur.TangentIn = dv * (cur.Position - prev.Position) / dt;
      cur.TangentOut = dv * (next.Position - cur.Position) / dt;
    }
  }
}

/*
 * Keeps a static registry of shader parameters named mViewProjection or mView, collected from
 * models or single effects, so UpdateCommonVariables can push the main camera's matrices into all
 * of them at once. Both names must be registered before the first update, because the update
 * indexes the map by each name.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PRIRATIX.Debug;

namespace PRIRATIX {
  class EffectPool {
    static Dictionary<string, List<EffectParameter>> m_Map
      = new Dictionary<string, List<EffectParameter>>();

    static string[] m_CommonVars = new string[] {
      "mViewProjection",
      "mView"
    };

    public static int RegisterCommonVariables(Model m) {
      int found = 0;
      foreach(ModelMesh mm in m.Meshes) {
        foreach(Effect e in mm.Effects) {
          found += RegisterCommonVariables(e);
        }
      }
      // A model must contribute at least two matches, for example one of each name.
      ErrorHandler.Assert(found >= 2);
      return found;
    }

    public static int RegisterCommonVariables(Effect e) {
      int n = 0;
      foreach(EffectParameter par in e.Parameters) {
        foreach(string var in m_CommonVars) {
          if(par.Name == var) {
            if(!m_Map.ContainsKey(var)) {
              m_Map.Add(var, new List<EffectParameter>());
            }

            // Matches are not deduplicated, so registering the same effect twice stores its
            // parameters twice.
            m_Map[var].Add(par);
            n++;
          }
        }
      }
      return n;
    }

    public static void UpdateCommonVariables() {
      // XNA multiplies in row-vector order, so view comes before projection.
      Matrix vp = GamePlay.MainCamera.ViewMatrix * GamePlay.MainCamera.ProjectionMatrix;
      foreach(EffectParameter ep in m_Map[m_CommonVars[0]]) {
        ep.SetValue(vp);
      }

      vp = GamePlay.MainCamera.ViewMatrix;
      foreach(EffectParameter ep in m_Map[m_CommonVars[1]]) {
        ep.SetValue(vp);
      }
    }

  }
}

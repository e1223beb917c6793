/*
 * Holds match and camera settings as static fields, so all readers share one process-wide copy.
 * The defaults are Normal difficulty with line changes, fatigue and fighting on.
 */
using System;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
namespace PRIRATIX
{
    public class Options
    {

        public enum DifficultyType{
          Easy=0,
          Normal=1,
          Hard=2
        }

        public static DifficultyType Difficulty = DifficultyType.Normal;
        public static int QuarterLength = 2;
        public static bool AutoLineChange = true;
        public static bool Fatigue = true;
        public static bool Fighting = true;

        public static Type CameraType = typeof(BaselineCloseCamera);
        /// <summary>
        /// The default CameraType is the first entry of this list.
        /// </summary>
        public static Type[] CameraTypeOptions = new Type[]{typeof(BaselineCloseCamera),typeof(BaselineCamera),typeof(SidelineCamera)};
    }
}

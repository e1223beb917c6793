/*
 * Keeps a process-wide store in m_Map of named tweakable values and loaded settings objects, with
 * m_Keys recording names in the order they were first registered. The UpdateValue overloads and
 * Value register a name with its default on first use and afterwards return whatever is stored.
 * Changes made through AdjustValue therefore show up on the next read. NextVar and PreviousVar
 * move a cursor through m_Keys, which AdjustValue changes and CurrentVariableString reports.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace PRIRATIX
{
    /// <summary>
    /// A tweaking class that will allow the user to change variables in-game.
    /// 
    /// Valid types for tweaking:
    /// bool
    /// float
    /// Vector3
    /// Color
    /// </summary>
    class Tweaker
    {
        static Dictionary<string, Object> m_Map = new Dictionary<string, Object>();

        static bool showString = true;

        /// <summary>
        /// Cursor into m_Keys, kept in range by NextVar and PreviousVar.
        /// </summary>
        static int m_CurrentIndex = 0;
        static List<string> m_Keys = new List<string>();

        /// <summary>
        /// LoadSettings loads a settings object of the given type from its XML file, creating a default instance if none could be loaded.
        /// </summary>
        /// <returns>The cached settings object for the given type and name.</returns>
        /// 
        public static Object LoadSettings(string name, System.Type classType)
        {
            // Strips '+' and '.' from the type name, e.g. PRIRATIX.ScenarioSettings with name
            // ballShot gives PRIRATIXScenarioSettingsballShot.xml, which serves both as the cache
            // key and as the file name under SettingsPath.
            string key = classType.ToString().Replace("+", "").Replace(".", "") + name + ".xml";

            if (!m_Keys.Contains(key))
            {
                m_Keys.Add(key);
                // Only the first request loads from disk; a null load falls back to a
                // default-constructed instance, and later calls return that same cached object.
                Object obj = Filer.LoadFromXML(classType, SettingsPath + key);
                if (obj == null)
                    obj = Activator.CreateInstance(classType);
                m_Map[key] = obj;

            }
            return m_Map[key];
        }

        public static Dictionary<string, Object> Map
        {
            get { return m_Map; }
        }

        public static bool UpdateValue(String pageName, String var, bool toggle)
        {
            if (!m_Keys.Contains(var))
            {
                m_Keys.Add(var);
                m_Map[var] = toggle;
            }

            // The passed toggle only seeds the first registration; after that the stored value
            // wins.
            toggle = (bool)m_Map[var];



            return toggle;
        }

        public static Vector3 UpdateValue(String pageName, String var, ref Vector3 vec)
        {
            if (!m_Keys.Contains(var))
            {
                m_Keys.Add(var);
                m_Map[var] = vec;
            }

            vec = (Vector3)m_Map[var];

            return vec;
        }

        public static Vector3 UpdateValue(String pageName, String var, Vector3 value)
        {
            return UpdateValue(pageName, var, value, 0.1f);
        }

        public static Vector3 UpdateValue(String pageName, String var, Vector3 value, float increment)
        {
            if (!m_Keys.Contains(var))
            {
                m_Keys.Add(var);
                m_Map[var] = value;
            }

            return (Vector3)m_Map[var];
        }

        public static Color UpdateValue(String pageName, String var, Color value)
        {
            return UpdateValue(pageName, var, value, 0.1f);
        }

        public static Color UpdateValue(String pageName, String var, Color value, float increment)
        {
            if (!m_Keys.Contains(var))
            {
                m_Keys.Add(var);
                m_Map[var] = value;
            }

            return (Color)m_Map[var];
        }

        public static void UpdateValue(String pageName, String var, ref float value)
        {
            if (!m_Map.ContainsKey(var))
            {
                m_Keys.Add(var);
                m_Map[var] = value;
            }

            value = (float)m_Map[var];
        }

        public static void AddEffectParameter(String pageName, String var, Effect effect)
        {
        }

        public static float UpdateValue(String pageName, String var, float value)
        {
            return UpdateValue(pageName, var, value, 0.02f);
        }

        public static float UpdateValue(String pageName, String var, float value, float increment)
        {
            if (!m_Map.ContainsKey(var))
            {
                m_Keys.Add(var);
                m_Map[var] = value;
            }
            value = (float)m_Map[var];
            return value;
        }

        public static float Value(string tweakvar)
        {
            if (!m_Map.ContainsKey(tweakvar))
            {
                m_Keys.Add(tweakvar);
                // Unknown names start at 1.
                m_Map[tweakvar] = 1f;
            }
            return (float)m_Map[tweakvar];
        }

        public static void AdjustValue(float delta)
        {
            // Only float entries change; vectors, colours, bools and settings objects at the
            // cursor are left as they are.
            if (m_Map[m_Keys[m_CurrentIndex]] is float)
                m_Map[m_Keys[m_CurrentIndex]] = (float)m_Map[m_Keys[m_CurrentIndex]] + delta;        
        }


        public static void NextVar()
        {
            if (m_Keys.Count < 1)
                return;
            m_CurrentIndex++;
            // Wraps forward: with 3 keys, index 2 becomes 0.
            m_CurrentIndex %= m_Keys.Count;
            showString = true;
        }

        public static void PreviousVar()
        {
            
            m_CurrentIndex--;
            // Wraps backward: with 3 keys, index 0 becomes 2.
            if (m_CurrentIndex < 0)
                m_CurrentIndex += m_Keys.Count;
            showString = true;
        }

        public static void Init()
        {
        }


        public static string CurrentVariableString()
        {
            if (m_Keys.Count < 1 || showString == false)
                return "";

            // Formats as the name, a space, then the stored value's ToString.
            return m_Keys[m_CurrentIndex] + " " + m_Map[m_Keys[m_CurrentIndex]];
        }

        public static string SettingsPath = "Content/TweakerSettings/";
    }
}

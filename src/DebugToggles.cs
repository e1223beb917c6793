/*
 * Global debug switches. Init loads one shared instance from the "Default" tweak settings and Get
 * returns it; Get returns null until Init has run. CurrentBillboard is a static selector kept
 * apart from the loaded settings.
 */
namespace PRIRATIX
{
    public class DebugToggles
    {
        public static BillboardType CurrentBillboard = BillboardType.NONE;
        public enum BillboardType { NONE, CNS, ANIMATION, BRAIN, PHYSICS, COUNT };

        public bool DebugDrawPhysics;
        public bool DrawBones;
        public bool DrawPlayers = true;
        public bool DrawScene = true;
        public bool DummyAI;
        public bool FreezeAnimation;
        public bool ScreenShotMode;

        private static DebugToggles m_Instance;
        public static DebugToggles Get()
        {
            return m_Instance;
        }

        public static void Init()
        {
            m_Instance = (DebugToggles)PRIRATIX.Tweaker.LoadSettings("Default", typeof(DebugToggles));
        }
    }
}

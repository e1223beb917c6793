/*
 * Lists the three game modes: quick league, quick tournament and career.
 */
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    public enum GameType
    {
        QUICK_LEAGUE,
        QUICK_TOURNAMENT,
        CAREER
    }
}

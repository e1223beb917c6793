/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    public delegate void SimpleCallBackFunction();
}

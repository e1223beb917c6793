/*
 * Void callback type taking one object; menu handlers like OnSave match it.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace PRIRATIX
{
    public delegate void CallBackFunction(object param);
}

// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net, which MonoGame does not have; the game only
// names NetworkGamer as a parameter type.
namespace Microsoft.Xna.Framework.Net
{
    public class NetworkGamer
    {
    }
}

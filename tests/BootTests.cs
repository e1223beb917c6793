/*
 * Checks, through the shared game fixture, that booting leaves a StartMenu as the first screen and
 * that pad 0, read as an XBoxPad, counts as connected.
 */
using Microsoft.Xna.Framework.Input;
using PRIRATIX;
using Xunit;

namespace GameTests
{
    [Collection("Game")]
    public class BootTests
    {
        readonly GameFixture game;

        public BootTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void BootLoadsEverythingAndShowsTheStartMenuWithPadOneConnected()
        {
            Assert.IsType<StartMenu>(game.FirstScreen);
            Assert.True(((XBoxPad)PadManager.GetPad(0)).IsConnected);
        }
    }
}

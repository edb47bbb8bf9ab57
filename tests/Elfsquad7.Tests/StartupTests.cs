using DraroNix;
using Xunit;

namespace Elfsquad7.Tests
{
    /// <summary>
    /// Tests in this collection share one running game and never run in parallel.
    /// </summary>
    [Collection("Game")]
    public class StartupTests
    {
        readonly GameFixture m_game;

        public StartupTests(GameFixture game) { m_game = game; }

        // The game selects storage through the stand-in, shows the company bumper, then the title screen
        [Fact]
        public void StartsThroughTheBumperToTheTitleScreen()
        {
            Assert.True(m_game.WaitUntil(() => LWFileManager.StorageDevice != null, 60));
            // The bumper plays first, hence the much longer wait.
            Assert.True(m_game.WaitUntil(() => LWUIManager.GetActiveWindowName() == "TitleScreen", 2000));
            Assert.Equal("Press Start!", m_game.Get(() => LWUIManager.FindUIObjectInScreen("TitleScreen", "TitleWnd_PressStart").Text));
        }
    }
}

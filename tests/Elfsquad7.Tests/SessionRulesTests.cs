using DraroNix;
using Xunit;

namespace Elfsquad7.Tests
{
    // The score and rank rules that the post-game stats screen shows
    [Collection("Game")]
    public class SessionRulesTests
    {
        [Fact]
        public void ScoreWeighsGiftsEnemiesAndSundialsAndRankCountsOnlyReadyPlayersAhead()
        {
            LWGameplaySession.Init();
            for (int i = 0; i < 3; i++)
            {
                LWPlayer player = new LWPlayer(LWGameplaySession.NextPlayerID);
                player.IsReadyToPlay = true;
                LWGameplaySession.AddPlayer(player);
            }

            LWGameplaySession.GetPlayer(0).AddToInventory("Gift", 3);
            LWGameplaySession.GetPlayer(0).AddToInventory("EnemiesKilled", 1);
            LWGameplaySession.GetPlayer(0).AddToInventory("SundialsGrabbed", 1);
            LWGameplaySession.GetPlayer(1).AddToInventory("Gift", 10);
            LWGameplaySession.GetPlayer(2).AddToInventory("Gift", 20);
            LWGameplaySession.GetPlayer(2).IsReadyToPlay = false;

            Assert.Equal(3 * 2 + 1 * 4 + 1 * 6, LWGameplaySession.CalcPlayerScore(0));
            Assert.Equal(2, LWGameplaySession.CalcPlayerRank(0));
            Assert.Equal(1, LWGameplaySession.CalcPlayerRank(1));
            Assert.Equal(0, LWGameplaySession.CalcPlayerScore(7));
        }
    }
}

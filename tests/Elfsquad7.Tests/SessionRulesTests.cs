/*
 * Checks the session's score and rank rules on four players. Each player's gift, enemy and sundial
 * counts are zeroed and marked ready, three players get different totals, and score and ranks are
 * read. Everything is reset before asserting, so a failing assertion leaves no state for other
 * tests in the "Game" collection.
 */
using DraroNix;
using Xunit;

namespace Elfsquad7.Tests
{
    // The score and rank rules that the post-game stats screen shows, on the game's own four players
    [Collection("Game")]
    public class SessionRulesTests
    {
        readonly GameFixture m_game;

        public SessionRulesTests(GameFixture game) { m_game = game; }

        [Fact]
        public void ScoreWeighsGiftsEnemiesAndSundialsAndRankCountsOnlyReadyPlayersAhead()
        {
            m_game.Do(() =>
            {
                for (int i = 0; i < 4; i++)
                {
                    LWGameplaySession.GetPlayer(i).SetInventory("Gift", 0);
                    LWGameplaySession.GetPlayer(i).SetInventory("EnemiesKilled", 0);
                    LWGameplaySession.GetPlayer(i).SetInventory("SundialsGrabbed", 0);
                    LWGameplaySession.GetPlayer(i).IsReadyToPlay = true;
                }
                LWGameplaySession.GetPlayer(0).AddToInventory("Gift", 3);
                LWGameplaySession.GetPlayer(0).AddToInventory("EnemiesKilled", 1);
                LWGameplaySession.GetPlayer(0).AddToInventory("SundialsGrabbed", 1);
                LWGameplaySession.GetPlayer(1).AddToInventory("Gift", 10);
                LWGameplaySession.GetPlayer(2).AddToInventory("Gift", 20);
                // Player 2 holds the most gifts but is not ready, so ranks must skip them.
                LWGameplaySession.GetPlayer(2).IsReadyToPlay = false;

                int intScore = LWGameplaySession.CalcPlayerScore(0);
                int intRank0 = LWGameplaySession.CalcPlayerRank(0);
                int intRank1 = LWGameplaySession.CalcPlayerRank(1);

                for (int i = 0; i < 4; i++)
                {
                    LWGameplaySession.GetPlayer(i).SetInventory("Gift", 0);
                    LWGameplaySession.GetPlayer(i).SetInventory("EnemiesKilled", 0);
                    LWGameplaySession.GetPlayer(i).SetInventory("SundialsGrabbed", 0);
                    LWGameplaySession.GetPlayer(i).IsReadyToPlay = false;
                }

                // The weights are 2 per gift, 4 per enemy and 6 per sundial, giving 16 here.
                Assert.Equal(3 * 2 + 1 * 4 + 1 * 6, intScore);
                // Player 1 scores 20 (10 gifts × 2), ahead of player 0's 16, and unready player
                // 2's 40 is not counted, so player 0 ranks second.
                Assert.Equal(2, intRank0);
                Assert.Equal(1, intRank1);
                // Index 7 is past the four players and must score 0.
                Assert.Equal(0, LWGameplaySession.CalcPlayerScore(7));
            });
        }
    }
}

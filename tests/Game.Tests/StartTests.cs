using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        // From the host start the launch runs to the main screen; play reacts only once the game root (_game.prefab)
        // and the levels have loaded (GameLogicMgr.isInitOk), by opening the waiting screen for the login.
        [Fact]
        public void TheGameStartsOnTheMainScreenWithItsLevelsLoaded()
        {
            using (var game = new GameProcess())
            {
                game.Run("wait 120");
                var screen = game.Screen();
                Assert.Contains("== canvas_main", screen);
                Assert.Contains("@BtnPlay (click)", screen);
                Assert.Contains("@BtnFb (click)", screen);
                Assert.DoesNotContain("[Exception]", game.Log);

                game.Run("key Escape");
                screen = game.Screen();
                Assert.Contains("message \"Do you want to quit the game?\"", screen);
                Assert.Contains("text \"Quit\"", screen);
                Assert.Contains("text \"Cancel\"", screen);
                // Escape on the open box closes it; the quit prompt does not come back.
                game.Run("key Escape");
                game.Run("wait 60");
                Assert.DoesNotContain("@dlg1", game.Screen());

                game.Run("click @BtnPlay");
                Assert.Contains("== Canvas_Waiting", game.Screen());
            }
        }
    }
}

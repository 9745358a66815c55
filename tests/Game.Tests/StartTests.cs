using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheLoginScreenWithItsProgressFull()
        {
            var run = new GameRun();
            var screen = run.RunUntil("_btnLoginGuest");
            Assert.Contains("StartUI/_objLogin/_btnLoginGuest [tap]", screen);
            Assert.DoesNotContain("_sldLoading", screen);
        }

        [Fact]
        public void GuestLoginOpensTheMainScreen()
        {
            var screen = GameRun.LoggedIn().Show();
            Assert.Contains("MainUIs/_imdBuyBtn [tap]", screen);
            Assert.DoesNotContain("MainUIs/_itemPanel/", screen);
            Assert.Matches("MainUserInfo/_txtUserCoins \"[0-9.]+[A-Za-z]*\"", screen);
        }

        [Fact]
        public void SecondStartLogsTheSameUserInByItself()
        {
            var first = GameRun.LoggedIn();
            var screen = new GameRun(first.Profile).RunUntil("MainUIs/");
            Assert.Contains("MainUIs/_imdBuyBtn [tap]", screen);
            Assert.DoesNotContain("_btnLoginGuest", screen);
        }
    }
}

/*
 * Drives the game through GameRun from a fresh start and checks the screen text it shows: guest
 * login appears after loading, dropping the network during start hides it until reachability
 * returns, guest login opens the main screen, and reusing a profile skips login.
 */
using System;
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

            // Offline when the resources are in: the start waits for the network, then goes on without its overlay.
            run = new GameRun();
            // The reachability property is read and written through reflection, and the value read
            // at 20 is restored at 28.
            var reachability = run.Engine("UnityEngine.Application").GetProperty("internetReachability");
            object online = reachability.GetValue(null);
            // Polls in steps of 0.05, at most 600 times, until some log line ends with
            // user/activity.
            for (int i = 0; i < 600 && !run.Log.Exists(l => l.EndsWith("user/activity")); i++)
            {
                run.Run(0.05f);
            }
            // Enum value 0 is NetworkReachability.NotReachable.
            reachability.SetValue(null, Enum.ToObject(reachability.PropertyType, 0));
            run.Run(3);
            Assert.DoesNotContain("_btnLoginGuest", run.Show());
            reachability.SetValue(null, online);
            Assert.Contains("StartUI/_objLogin/_btnLoginGuest [tap]", run.RunUntil("_btnLoginGuest"));
            Assert.Null(run.Find("loading(Clone)"));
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
            // The second run starts from the profile the first run left behind.
            var screen = new GameRun(first.Profile).RunUntil("MainUIs/");
            Assert.Contains("MainUIs/_imdBuyBtn [tap]", screen);
            Assert.DoesNotContain("_btnLoginGuest", screen);
        }
    }
}

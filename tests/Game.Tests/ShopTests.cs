/*
 * Checks shop purchases in two ways. ShopTests drives a separate game process with click and wait
 * commands and matches its printed screen. ShopPurchaseTests runs the same UI commands on an
 * InProcessGame map in this process and reads item counts from the PlayerData singleton inside Do.
 * Item 1002 is counted as diamonds here, and each purchase test compares a count taken just before
 * the click with the count after it.
 */
using System.Linq;
using GameCore;
using GameLogic;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        // From the host: the map's shop button opens the shop on its offers, the coin button on its packs; the first
        // pack costs 20 diamonds and gives 500 coins, shown in the result popup and on the map.
        [Fact]
        public void TheMapOpensTheShopWhereAPackIsBoughtWithDiamonds()
        {
            using (var game = new GameProcess())
            {
                // Polls up to 20 times, 30 frames each, and stops as soon as the play button
                // shows, so a slow start doesn't make the click miss.
                for (int i = 0; i < 20 && !game.Screen().Contains("@BtnPlay (click)"); i++) game.Run("wait 30");
                game.Run("click @BtnPlay");
                // The same polling for the map's shop button, which marks the map as ready for the
                // shop clicks.
                for (int i = 0; i < 20 && !game.Screen().Contains("@BtnShop (click)"); i++) game.Run("wait 30");
                var map = game.Screen();
                // These starting balances are the base for the purchase check: paying 20 diamonds
                // for 500 coins turns 100 coins and 50 diamonds into 600 and 30.
                Assert.Contains("@Coin_Text \"100\"", map);
                Assert.Contains("@Diamond_Text \"50\"", map);

                game.Run("click @BtnShop");
                game.Run("wait 30");
                var offers = game.Screen();
                Assert.Contains("@tab_offers [on]", offers);
                Assert.Contains("title \"Starter Pack\"", offers);
                Assert.Contains("title \"Booster Pack\"", offers);
                Assert.Contains("title \"Free Diamonds\"", offers);
                Assert.Contains("title \"No Ads\"", offers);
                Assert.DoesNotContain("@CoinTable", offers);

                game.Run("click @btnClose");
                game.Run("click @Coin");
                game.Run("wait 30");
                var coins = game.Screen();
                Assert.Contains("@tab_coins [on]", coins);
                Assert.DoesNotContain("@OffersTable", coins);
                // Carriage returns are stripped so the price line and the amount line below it
                // match on either line ending, which ties price 20 to amount X500 in one pack.
                Assert.Contains("price \"20\"\n        amount \"X500\"", coins.Replace("\r", ""));
                Assert.Contains("amount \"X1200\"", coins);

                // The later 600 coins and 30 diamonds show that this click bought the 20-diamond
                // pack.
                game.Run("click @tpl_coins(Clone)");
                game.Run("wait 60");
                var bought = game.Screen();
                Assert.Contains("message \"Purchase successful!\"", bought);
                Assert.Contains("@Coin_Text \"600\"", bought);
                Assert.Contains("@Diamond_Text \"30\"", bought);
                Assert.DoesNotContain("[Exception]", game.Log);
            }
        }
    }

    // Purchases checked on the game in this process, so that the test itself can make the billing stand-in pay
    // (GooglePlayBilling.GoogleSdk.PayNextPurchase), which no player command can do.
    public class ShopPurchaseTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every Fact gets the map from its own
        /// InProcessGame.Map() call.
        /// </summary>
        readonly InProcessGame game = InProcessGame.Map();

        [Fact]
        public void APaidGooglePlayPurchaseGrantsThePackThroughTheRecharge()
        {
            game.Run("click @Coin");
            game.Frames(30);
            // The count is taken after the coin tab opens, right before the purchase, so the
            // comparison below measures only this purchase.
            int diamonds = game.Do(() => Count(1002));

            // The payment has to be set up before the click that starts the purchase; without it
            // the purchase ends as in the unpaid test below.
            game.Do(() => GooglePlayBilling.GoogleSdk.PayNextPurchase());
            game.Run("click @tpl_coins(Clone) | X100");
            game.Frames(120);

            Assert.Equal(diamonds + 100, game.Do(() => Count(1002)));
            var screen = game.Screen();
            Assert.Contains("message \"Purchase successful!\"", screen);
            Assert.DoesNotContain("== Canvas_Waiting", screen);
        }

        [Fact]
        public void AnUnpaidGooglePlayPurchaseShowsTheFailureAndGrantsNothing()
        {
            game.Run("click @Coin");
            game.Frames(30);
            int diamonds = game.Do(() => Count(1002));

            game.Run("click @tpl_coins(Clone) | X550");
            // The waiting screen is up right after the click while the purchase is pending; the
            // 120 frames that follow let it end.
            Assert.Contains("== Canvas_Waiting", game.Screen());
            game.Frames(120);

            Assert.Equal(diamonds, game.Do(() => Count(1002)));
            var screen = game.Screen();
            Assert.Contains("message \"Purchase failed.\"", screen);
            Assert.DoesNotContain("== Canvas_Waiting", screen);
        }

        [Fact]
        public void AnOfferBoughtWithDiamondsGrantsItsItems()
        {
            // Tops diamonds up to at least the 60 the offer costs, so the purchase can't fail when
            // an earlier test in this process spent them.
            game.Do(() => { if (Count(1002) < 60) CSingleton<PlayerData>.Instance.AddItemNum(1002, 60); });
            game.Run("click @BtnShop");
            game.Frames(30);
            int diamonds = game.Do(() => Count(1002));
            int[] boosters = game.Do(() => new[] { 2001, 2002, 2003, 2004 }.Select(Count).ToArray());

            game.Run("click @tpl_offers(Clone) | Booster Pack");
            game.Frames(60);

            Assert.Equal(diamonds - 60, game.Do(() => Count(1002)));
            // Each booster 2001 to 2004 goes up by exactly one; Assert.Equal compares the two
            // sequences element by element.
            Assert.Equal(boosters.Select(n => n + 1), game.Do(() => new[] { 2001, 2002, 2003, 2004 }.Select(Count).ToArray()));
            Assert.Contains("message \"Purchase successful!\"", game.Screen());
        }

        /// <summary>
        /// Touches the game's singleton, so it is only called inside game.Do.
        /// </summary>
        static int Count(int item) { return CSingleton<PlayerData>.Instance.GetItemById(item).num; }
    }
}

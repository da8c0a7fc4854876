// J28 shop, J32 store purchase (iOS), J33 Android payments; the exchange count rule and the substitute categories.
using Example;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Harness;

namespace Game.Tests
{
    /// <summary>
    /// Every test starts from its own harness built by Shop and released by using. Each test reads
    /// results both from the shown UI tree and from the server's save values, and calls NoErrors
    /// after its assertions.
    /// </summary>
    public class ShopTests
    {
        // Plays from the title with the server changed by set into the poet's room, and opens its shop.
        static Harness Shop(Action<StandIn.GameServer> set = null, string platform = null)
        {
            // set and platform go straight to MainScreen. The platform string decides which
            // purchase rows and panels the later tests see, as the iOS and Android tests show.
            var h = Harness.MainScreen(set, platform);
            h.Do("click ui_main/ui_mainbt4");
            h.Do("click ui_blankbt/ui_listbt0");
            h.Do("click ui_sys/Button1");
            // Failing here points at the walk to the shop rather than at a later shop assertion.
            Assert.NotNull(Player.Find("ui_shop"));
            return h;
        }

        /// <summary>
        /// Reads a text by key from the server's CHZ table, so assertions compare against the same
        /// text the game was given instead of a copied string.
        /// </summary>
        static string Af(Harness h, string key) => h.Server.Af["CHZ"][key];
        /// <summary>
        /// Single throws unless exactly one request to that file was posted, so every Data call
        /// also checks that the request went out once. The value returned is the form field named
        /// data.
        /// </summary>
        static string Data(Harness h, string file) => h.Posted(file).Single().Form["data"];

        [Fact]
        public void BooksAndItemsAreBoughtWithTheirChecks()
        {
            using var h = Shop();
            // With the default save, book row 1 is not listed while row 2 is, so row 2 is the one
            // bought.
            Assert.Null(Player.Find("ui_shop/Image/scrollrect/content/ui_itembt1"));
            h.Do("click ui_shop/Image/scrollrect/content/ui_itembt2");
            // The book request carries only the row number, 2.
            Assert.Equal("2", Data(h, "buybook.php"));
            // The bought row leaves the list, and the server save records the book under item2_2
            // with money down to 400.
            Assert.Null(Player.Find("ui_shop/Image/scrollrect/content/ui_itembt2"));
            Assert.Equal("400", h.Server.Save["money"]);
            Assert.Equal("1", h.Server.Save["item2_2"]);

            // bt2 switches to the item list, where row numbering starts again, so ui_itembt1 now
            // names an item rather than a book.
            h.Do("click ui_shop/bt2");
            h.Do("click ui_shop/Image/scrollrect/content/ui_itembt1");
            // Items ask for confirmation first, and the dialog states a price of five fish.
            Assert.Contains("要用5條魚買一個糖果嗎？", h.Tree());
            h.Do("click ui_yesorno/bg/Button1");
            Assert.Equal("1", Data(h, "buyitem.php"));
            Assert.Equal("X3", Text("ui_shop/Image/scrollrect/content/ui_itembt1/Text3"));
            // The default save holds 30 fish, the amount the failed store purchases below leave
            // untouched. This 5-fish item therefore leaves 25, and the row's count reads X3.
            Assert.Equal("25", h.Server.Save["fish"]);
            Assert.Null(Player.Find("ui_itembt1/Image"));
            h.NoErrors();
        }

        [Fact]
        public void WithoutMoneyOrFishThePurchaseIsRefused()
        {
            // Only money is lowered, to 50; the fish refusal further down happens with the default
            // fish.
            using var h = Shop(s => s.Save["money"] = "50");
            h.Do("click ui_shop/Image/scrollrect/content/ui_itembt2");
            Assert.Contains(Af(h, "nomoney"), h.Tree());
            h.Do("click ui_alert/button");
            h.Do("click ui_shop/bt2");
            h.Do("click ui_shop/Image/scrollrect/content/ui_itembt12");
            h.Do("click ui_yesorno/bg/Button1");
            Assert.Contains(Af(h, "nofish"), h.Tree());
            // Neither refusal posts anything, so both checks happen in the game before any request
            // is sent, and the book row stays listed.
            Assert.Empty(h.Posted("buybook.php"));
            Assert.Empty(h.Posted("buyitem.php"));
            Assert.NotNull(Player.Find("ui_shop/Image/scrollrect/content/ui_itembt2"));
            h.NoErrors();
        }

        [Fact]
        public void KeptCharactersAndCoinsAreSold()
        {
            using var h = Shop();
            // ui_shopsys/bt2 switches the shop to selling, and the first row then lists a kept
            // character by name.
            h.Do("click ui_shopsys/bt2");
            Assert.Equal(Af(h, "ui_shopbt2"), Text("ui_shopsys/bt1/Text"));
            Assert.Equal("小雪", Text("ui_shop/Image/scrollrect/content/ui_itembt1/Button/Text"));
            // Rows are numbered by keep slot: with the default save, row 5 is listed and row 3 is
            // not.
            Assert.NotNull(Player.Find("ui_shop/Image/scrollrect/content/ui_itembt5"));
            Assert.Null(Player.Find("ui_shop/Image/scrollrect/content/ui_itembt3"));
            h.Do("click ui_shop/Image/scrollrect/content/ui_itembt1");
            Assert.Contains("要把小雪（冠軍）賣掉嗎？", h.Tree());
            h.Do("click ui_yesorno/bg/Button1");
            // The sale posts slot 1. Money rises to 580, and item1_1 becomes -1 while its row
            // leaves the list.
            Assert.Equal("1", Data(h, "salekeep.php"));
            Assert.Equal("580", h.Server.Save["money"]);
            Assert.Equal("-1", h.Server.Save["item1_1"]);
            Assert.Null(Player.Find("ui_shop/Image/scrollrect/content/ui_itembt1"));

            h.Do("click ui_shop/bt2");
            // Coin row 1 starts at X12, and Button1 sells ten of them, leaving X2.
            Assert.Equal("X12", Text("ui_shop/Image/scrollrect/content/ui_itembt1/Text3"));
            h.Do("click ui_shop/Image/scrollrect/content/ui_itembt1");
            h.Do("click ui_shoptip/Button1");
            Assert.Equal("X2", Text("ui_shop/Image/scrollrect/content/ui_itembt1/Text3"));
            h.Do("click ui_shop/Image/scrollrect/content/ui_itembt1");
            h.Do("click ui_shoptip/Button2");
            // The two posts carry n as 10 and then 1000. Afterwards coin1 is 0, the row is gone,
            // and money has gone from 580 to 700.
            Assert.Equal(new[] { "{\"b\":1,\"n\":10}", "{\"b\":1,\"n\":1000}" }, h.Posted("salecoins.php").Select(r => r.Form["data"]));
            Assert.Null(Player.Find("ui_shop/Image/scrollrect/content/ui_itembt1"));
            Assert.Equal("0", h.Server.Save["coin1"]);
            Assert.Equal("700", h.Server.Save["money"]);
            h.NoErrors();
        }

        [Fact]
        public void PrizesAndTrophiesAreExchanged()
        {
            using var h = Shop();
            // bt3 opens the exchange list of prizes (ui_pribt) and trophies (ui_trobt).
            h.Do("click ui_shopsys/bt3");
            const string list = "ui_shop/Image/scrollrect/content/";
            Assert.Equal(Af(h, "pri1"), Text(list + "ui_pribt1/Text1"));
            // Trophies 1 and 2 show Image2 or Image3 and are not buttons, so they cannot be
            // clicked, while trophy 3 still can.
            Assert.NotNull(Player.Find(list + "ui_trobt1/Image2"));
            Assert.NotNull(Player.Find(list + "ui_trobt2/Image3"));
            Assert.DoesNotContain("ui_trobt1 [button]", h.Tree());
            Assert.DoesNotContain("ui_trobt2 [button]", h.Tree());
            h.Do("click " + list + "ui_trobt3");
            // Exchanging trophy 3 posts its number, 3, and raises fish from the default 30 to 80.
            // Afterwards its row shows Image2 like trophy 1.
            Assert.Equal("3", Data(h, "exchangefish.php"));
            Assert.Contains(Af(h, "exchangectext"), h.Tree());
            Assert.Equal("80", h.Server.Save["fish"]);
            Assert.NotNull(Player.Find(list + "ui_trobt3/Image2"));
            h.Do("click ui_alert/button");

            // A prize opens the keep chooser, where slots 5 and 4 are picked.
            h.Do("click " + list + "ui_pribt1");
            h.Do("click ui_keep/Image/scrollrect/content/ui_keepbt5");
            h.Do("click ui_keep/Image/scrollrect/content/ui_keepbt4");
            h.Do("click ui_keep/enterbt");
            // The request lists the chosen slots as n0 and n1, item 0 since no substitute was
            // used, and the language folder last. Both slots then become -1 and the chooser
            // closes.
            Assert.Equal("{\"b\":1,\"n0\":5,\"n1\":4,\"item\":0,\"la\":\"CHZ/\"}", Data(h, "exchangekeep.php"));
            Assert.Contains(Af(h, "pri1rewardt"), h.Tree());
            Assert.Null(Player.Find("ui_keep"));
            Assert.Equal("-1", h.Server.Save["item1_4"]);
            Assert.Equal("-1", h.Server.Save["item1_5"]);
            h.NoErrors();
        }

        [Fact]
        public void ExactlyTheNeededCountCanBeConfirmed()
        {
            using var h = Shop();
            h.Do("click ui_shopsys/bt3");
            h.Do("click ui_shop/Image/scrollrect/content/ui_pribt1");
            const string list = "ui_keep/Image/scrollrect/content/";
            // Reads whether the chooser's confirm button can be pressed.
            bool Enter() => Player.Find("ui_keep/enterbt").GetComponent<Button>().interactable;
            // Prize 1 needs two, the number shown after the slash.
            Assert.Equal("0/2", Text("ui_keep/Image/Text"));
            h.Do("click " + list + "ui_keepbt4");
            Assert.Equal("1/2", Text("ui_keep/Image/Text"));
            // One of two is not enough, so confirm stays off.
            Assert.False(Enter());
            // The substitute row fills the missing place and turns confirm on.
            h.Do("click " + list + "ui_subsbt0");
            Assert.True(Enter());
            // Row 4 and the substitute already fill both places, so the click on row 5 is not
            // taken: the counter reads 2/2 and row 5 gets no Image.
            h.Do("click " + list + "ui_keepbt5");
            Assert.Equal("2/2", Text("ui_keep/Image/Text"));
            Assert.Null(Player.Find(list + "ui_keepbt5/Image"));
            // Clicking row 4 again drops it, leaving 1/2 with confirm off, so the next click on
            // row 5 can take the free place.
            h.Do("click " + list + "ui_keepbt4");
            Assert.Equal("1/2", Text("ui_keep/Image/Text"));
            Assert.False(Enter());
            h.Do("click " + list + "ui_keepbt5");
            h.Do("click ui_keep/enterbt");
            // Only n0 is sent, with item 1 standing for the second place, and the substitute count
            // item3_9 falls to 0.
            Assert.Equal("{\"b\":1,\"n0\":5,\"item\":1,\"la\":\"CHZ/\"}", Data(h, "exchangekeep.php"));
            Assert.Equal("0", h.Server.Save["item3_9"]);
            h.NoErrors();
        }

        [Fact]
        public void SubstitutesMatchTheirPrizeCategory()
        {
            // Two more substitute kinds are written to the save, item3_10 at 2 and item3_11 at 0,
            // before the shop opens.
            using var h = Shop(s => { s.Save["item3_10"] = "2"; s.Save["item3_11"] = "0"; });
            h.Do("click ui_shopsys/bt3");
            // Opens the chooser for one prize and records each row's name with its Text0. It then
            // closes the chooser with backbt, so the next prize starts with no chooser open.
            string[] Rows(int prize)
            {
                h.Do("click ui_shop/Image/scrollrect/content/ui_pribt" + prize);
                var rows = Player.Find("ui_keep/Image/scrollrect/content").transform.Cast<Transform>().Select(t => t.name + ":" + t.Find("Text0").GetComponent<Text>().text).ToArray();
                h.Do("click ui_keep/backbt");
                Assert.Null(Player.Find("ui_keep"));
                return rows;
            }
            // Prize 1 offers two kept characters with one substitute after them, prize 2 offers
            // only substitutes, and prize 3 offers nothing.
            Assert.Equal(new[] { "ui_keepbt5:棋會冠軍", "ui_keepbt4:棋會冠軍", "ui_subsbt0:茶葉" }, Rows(1));
            Assert.Equal(new[] { "ui_subsbt0:貝殼", "ui_subsbt1:貝殼" }, Rows(2));
            Assert.Empty(Rows(3));
            h.NoErrors();
        }

        [Fact]
        public void BackLeavesTheShopForTheRoom()
        {
            using var h = Shop();
            // backbt closes both shop panels and returns to the room's menu, whose first button
            // shows the ui_sysbt11 text again.
            h.Do("click ui_shop/backbt");
            Assert.Null(Player.Find("ui_shop"));
            Assert.Null(Player.Find("ui_shopsys"));
            Assert.Equal(Af(h, "ui_sysbt11"), Text("ui_sys/Button1/Text"));
            h.NoErrors();
        }

        [Fact]
        public void StorePurchaseIsUnpaidUnlessATestLetsItThrough()
        {
            // On IPhonePlayer the item list carries store rows such as p60, whose price text is a
            // currency amount.
            using var h = Shop(platform: "IPhonePlayer");
            h.Do("click ui_shop/bt2");
            const string row = "ui_shop/Image/scrollrect/content/p60";
            Assert.Equal("¥6.00", Text(row + "/Text2"));
            h.Do("click " + row);
            // With no completion set, the purchase fails: the failure alert shows and nothing is
            // posted for checking.
            Assert.Contains(Af(h, "ui_failbuy"), h.Tree());
            Assert.Null(Player.Find(row + "/Image"));
            Assert.Empty(h.Posted("mycheck_ios.php"));
            h.Do("click ui_alert/button");

            // The server accepts receipt-1 as a receipt for the p60 product.
            h.Server.Receipts["receipt-1"] = "com.example.mm.p60";
            // The completion is set by a static call, so it is cleared right after the click to
            // keep it from reaching later purchases.
            StandInStore.CompleteNextPurchaseForTest("receipt-1");
            h.Do("click " + row);
            StandInStore.CompleteNextPurchaseForTest(null);
            // The receipt is posted to mycheck_ios.php and fish goes from 30 to 90, both in the
            // save and in the top bar.
            Assert.Equal("receipt-1", Data(h, "mycheck_ios.php"));
            Assert.Equal("90", h.Server.Save["fish"]);
            Assert.Equal("90", Text("ui_top/bg/Image1/Text"));
            Assert.Null(Player.Find(row + "/Image"));
            h.NoErrors();
        }

        [Fact]
        public void AReceiptTheStoreDidNotIssueIsRefused()
        {
            using var h = Shop(platform: "IPhonePlayer");
            h.Do("click ui_shop/bt2");
            // A receipt the server has no record of is still posted, but the purchase is refused:
            // buyposterror shows and fish stays at 30.
            StandInStore.CompleteNextPurchaseForTest("forged");
            h.Do("click ui_shop/Image/scrollrect/content/p10");
            StandInStore.CompleteNextPurchaseForTest(null);
            Assert.Equal("forged", Data(h, "mycheck_ios.php"));
            Assert.Contains(Af(h, "buyposterror"), h.Tree());
            Assert.Equal("30", h.Server.Save["fish"]);
            h.NoErrors();
        }

        [Fact]
        public void AndroidPanelOffersTheWaysThatAreOn()
        {
            // The platform is Android, and b_androidbuy2 is switched off in the text table.
            using var h = Shop(s => s.Af["CHZ"]["b_androidbuy2"] = "0", "Android");
            h.Do("click ui_shop/bt2");
            // On Android the price text comes from the table key p60c.
            Assert.Equal(Af(h, "p60c"), Text("ui_shop/Image/scrollrect/content/p60/Text2"));
            h.Do("click ui_shop/Image/scrollrect/content/p60");
            // The payment panel offers Button1 but not Button2, which the table switch hid.
            Assert.NotNull(Player.Find("ui_androidbuy/Button1"));
            Assert.Null(Player.Find("ui_androidbuy/Button2"));
            // Button0 shows the failure text and closes the panel.
            h.Do("click ui_androidbuy/Button0");
            Assert.Contains(Af(h, "ui_failbuy"), h.Tree());
            Assert.Null(Player.Find("ui_androidbuy"));
            h.NoErrors();
        }

        [Fact]
        public void AndroidOrdersOpenTheirPaymentAndAreReportedNotPaid()
        {
            using var h = Shop(platform: "Android");
            h.Do("click ui_shop/bt2");
            // Each pass opens the payment panel for p60, picks one way and confirms the check. It
            // expects one post to that way's check file, followed by the not-paid message.
            foreach (var (way, check) in new[] { ("Button1", "verifyorder.php"), ("Button2", "checkorder.php") })
            {
                h.Do("click ui_shop/Image/scrollrect/content/p60");
                h.Do("click ui_androidbuy/" + way);
                Assert.Contains(Af(h, "ui_androidbuy2check"), h.Tree());
                h.Do("click ui_yesorno/bg/Button1");
                Assert.Single(h.Posted(check));
                Assert.Contains(Af(h, "ui_androidbuy2check2"), h.Tree());
                h.Do("click ui_alert/button");
            }
            // Both ways send the product id: createorder.php in its gooddata field, orderinfo.php
            // as its data.
            Assert.Equal("com.example.mm.p60", h.Posted("createorder.php").Single().Form["gooddata"]);
            // Button1's check carries the payment id PAY-1, and a log line ends with the auth
            // address holding it. Button2's check sends order WAL-2 and the product in one data
            // string.
            Assert.Equal("PAY-1", h.Posted("verifyorder.php").Single().Form["paymentID"]);
            Assert.Contains(Engine.Logs, l => l.EndsWith("paypal/auth.php?paymentID=PAY-1"));
            Assert.Equal("com.example.mm.p60", Data(h, "orderinfo.php"));
            Assert.Equal("order=WAL-2&product=com.example.mm.p60", Data(h, "checkorder.php"));
            Assert.Contains(Engine.Logs, l => l.Contains("Alipayact.payuniv2"));
            // Neither way paid, so fish stays at 30.
            Assert.Equal("30", h.Server.Save["fish"]);
            h.NoErrors();
        }
    }
}

// Stand-in for the game server: the shop (buy, sell, exchange), the store receipt check and the
// payment orders, which are never paid.
using System.Globalization;
using Newtonsoft.Json;

namespace StandIn {

public sealed partial class GameServer {
	// Receipts the app store issued (payload -> product id): none, as the stand-in store takes no payment; only a test adds the one it let through.
	public Dictionary<string, string> Receipts { get; } = new();
	// Payment orders made; nothing ever pays them.
	int orders;

	double ShopAf(Dictionary<string, string> form, string key) => double.TryParse(Af[La(form)].GetValueOrDefault(key, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0;

	// buybook posts the book number: the price (bookc) is paid and the book owned (item2_<n> "1").
	[Endpoint("buybook.php")]
	string BuyBook(Dictionary<string, string> form) {
		double cost = ShopAf(form, "bookc");
		if (Val("money") < cost) return Json(new Dictionary<string, string>());
		return Change(new() { ["money"] = F(Val("money") - cost), ["item2_" + Get(form, "data")] = "1" });
	}

	// buyitem posts the item number: its price in fish (item<n>c) is paid and one more is owned.
	[Endpoint("buyitem.php")]
	string BuyItem(Dictionary<string, string> form) {
		string n = Get(form, "data");
		double cost = ShopAf(form, "item" + n + "c");
		if (Val("fish") < cost) return Json(new Dictionary<string, string>());
		return Change(new() { ["fish"] = F(Val("fish") - cost), ["item3_" + n] = F(Val("item3_" + n) + 1) });
	}

	// salekeep posts the keep slot: the kept character leaves the box ("-1") for its category's price (keep<c>c).
	[Endpoint("salekeep.php")]
	string SaleKeep(Dictionary<string, string> form) {
		string slot = "item1_" + Get(form, "data");
		if (Save.GetValueOrDefault(slot, "-1") is "-1" or "") return Json(new Dictionary<string, string>());
		return Change(new() { [slot] = "-1", ["money"] = F(Val("money") + ShopAf(form, "keep" + Save.GetValueOrDefault(slot + "c") + "c")) });
	}

	// salecoin posts {"b":coin,"n":count}: up to count of the coin (as many as owned) are sold at coin<b>c each.
	[Endpoint("salecoins.php")]
	string SaleCoins(Dictionary<string, string> form) {
		var d = JsonConvert.DeserializeObject<Dictionary<string, int>>(Get(form, "data"));
		string coin = "coin" + d["b"];
		double n = Math.Min(d["n"], Val(coin));
		return Change(new() { [coin] = F(Val(coin) - n), ["money"] = F(Val("money") + n * ShopAf(form, coin + "c")) });
	}

	// enterexchangekeep posts {"b":prize,"n0":slot,...,"item":substitutes,"la":...}: the chosen kept characters leave
	// the box and the substitutes of the prize's category (10-12 tea item3_9, 20-22 shell item3_10, 30-32 feather item3_11) are used up.
	[Endpoint("exchangekeep.php")]
	string ExchangeKeep(Dictionary<string, string> form) {
		var d = JsonConvert.DeserializeObject<Dictionary<string, object>>(Get(form, "data"));
		var t = new Dictionary<string, string>();
		for (int i = 0; d.TryGetValue("n" + i, out var slot); i++) t["item1_" + slot] = "-1";
		int subs = Convert.ToInt32(d["item"]);
		if (subs > 0) {
			string item = "item3_" + ((int)ShopAf(form, "pri" + d["b"] + "t") / 10 + 8);
			t[item] = F(Math.Max(0, Val(item) - subs));
		}
		return Change(t);
	}

	// exchangefish posts the trophy number: a won trophy ("1") is exchanged ("2") for its fish (tro<n>c).
	[Endpoint("exchangefish.php")]
	string ExchangeFish(Dictionary<string, string> form) {
		string tro = "tro" + Get(form, "data");
		if (Save.GetValueOrDefault(tro) != "1") return Json(new Dictionary<string, string>());
		return Change(new() { [tro] = "2", ["fish"] = F(Val("fish") + ShopAf(form, tro + "c")) });
	}

	// The store receipt (its payload) is checked: one the store issued credits its product's fish once (temp 113).
	[Endpoint("mycheck_ios.php"), Endpoint("mycheck_google.php")]
	string MyCheck(Dictionary<string, string> form) {
		if (!Receipts.Remove(Get(form, "data"), out var product)) return Json(new Dictionary<string, string> { ["temp"] = "0" });
		return Change(new() { ["temp"] = "113", ["fish"] = F(Val("fish") + ProductFish(product)) });
	}

	// Fish a product id buys: the number after its last "p" ("com.example.mm.p60" is 60).
	static int ProductFish(string product) => int.TryParse(product[(product.LastIndexOf('p') + 1)..], out var n) ? n : 0;

	// The web payment (getandroidbuy1): an order for the product posted as gooddata; its id is the reply.
	[Endpoint("createorder.php")]
	string CreateOrder(Dictionary<string, string> form) => NewOrder("PAY-");

	// The wallet app payment (getandroidbuy2): the order text the app is handed.
	[Endpoint("orderinfo.php")]
	string OrderInfo(Dictionary<string, string> form) => "order=" + NewOrder("WAL-") + "&product=" + Get(form, "data");

	string NewOrder(string kind) => kind + ++orders;

	// The order checks: nothing pays here, so every order is reported not paid (geta 0, no fish).
	[Endpoint("verifyorder.php"), Endpoint("checkorder.php")]
	string CheckOrder(Dictionary<string, string> form) => Json(new Dictionary<string, string> { ["geta"] = "0" });
}
}

// Stand-in for the game server: the endings (the love choice, the ending's settlement, keeping
// characters for the next run).
using System.Globalization;
using Newtonsoft.Json;

namespace StandIn {

public sealed partial class GameServer {
	static readonly string[] EndKeys = { "event_end", "event_end1", "event_endlove", "event_endlove1", "event_endlove2", "event_end2", "event_love", "event_lovenum", "event_getkeep", "event_reco" };

	static string EndData(Dictionary<string, string> form) => JsonConvert.DeserializeObject<Dictionary<string, string>>(Get(form, "data"))["d"];

	// Kept characters: item1_<i> up to the first empty one, "-1" being a slot given up.
	int Kept() {
		int j = 0;
		for (int i = 1; Save.GetValueOrDefault("item1_" + i, "") is var v && v != ""; i++) if (v != "-1") j++;
		return j;
	}

	// Character n goes into the next keep slot, its fields recorded as c<id>_... (for usekeep and its card).
	void Keep(Dictionary<string, string> t, string n) {
		int slot = 1;
		while (Save.GetValueOrDefault("item1_" + slot, "") != "") slot++;
		string id = (500 + slot).ToString(), pre = "cha" + n + "_";
		foreach (var kv in Save.Where(kv => kv.Key.StartsWith(pre)).ToArray()) Recorded["c" + id + "_" + kv.Key[pre.Length..]] = kv.Value;
		t["item1_" + slot + "name"] = Save.GetValueOrDefault(pre + "name", "");
		t["item1_" + slot + "c"] = Save.GetValueOrDefault(pre + "end", "");
		Save["item1_" + slot] = t["item1_" + slot] = id;
	}

	// The end of the term (addtime on its last day, with the slot's changes day): each character in play placed by fame, commu and
	// knowledge (cha<n>_end, _endr its slot among those sharing the place), those in love (_heart "2") to choose from, the ending's scripts.
	Dictionary<string, string> TermEnd(Dictionary<string, string> day) {
		string S(string k) => day.TryGetValue(k, out var v) ? v : Save.GetValueOrDefault(k, "");
		double Score(int i) => new[] { "_fame", "_commu", "_knowledge" }.Sum(f => double.TryParse(S("cha" + i + f), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0);
		var t = new Dictionary<string, string> { ["event_love"] = "" };
		foreach (var (k, f) in new[] { ("event_end", "ending"), ("event_end1", "ending1"), ("event_endlove1", "endlove1"), ("event_end2", "ending2") }) t[k] = ReadScript("scripts/" + f + ".ks");
		var n = new[] { 1, 2, 3 }.Where(i => S("cha" + i + "_equit") != "2").ToList();
		foreach (var i in n) {
			t["cha" + i + "_end"] = (1 + n.Count(j => Score(j) > Score(i))).ToString();
			t["cha" + i + "_endr"] = (1 + n.Count(j => j < i && Score(j) == Score(i))).ToString();
			if (S("cha" + i + "_heart") == "2") t["event_love"] += i + "、";
		}
		t["event_endlove"] = t["event_love"] == "" ? "" : ReadScript("scripts/endlove.ks");
		return t;
	}

	// endcha01 posts {"d":n,"la":...}: the player stays with character n (0: nobody). A partner's ending follows
	// (event_endlove2, then event_end2 posting end2), and while the keep box has room the partner is kept (event_getkeep).
	[Endpoint("endlove.php")]
	string EndLove(Dictionary<string, string> form) {
		string d = EndData(form);
		var t = new Dictionary<string, string> { ["event_lovenum"] = "", ["event_endlove2"] = "", ["event_getkeep"] = "" };
		if (d != "0") {
			t["event_lovenum"] = d;
			t["event_endlove2"] = ReadScript("scripts/endlove2.ks");
			t["event_end2"] = ReadScript("scripts/ending2p.ks");
			if (Kept() < Val("keepbox")) { Keep(t, d); t["event_getkeep"] = "1"; }
		}
		return Change(t);
	}

	// An ending pays what showsettle counted (each character still in play: its enyi, when above 0 times 50, 10 or 5
	// by its ending and twice for the partner), and the save stands at the keep step (endstart 3, which calsf resumes at recokeep).
	[Endpoint("end1.php"), Endpoint("end2.php"), Endpoint("endzk1.php"), Endpoint("endzk2.php"), Endpoint("endpoet1.php"), Endpoint("endpoet2.php")]
	string End(Dictionary<string, string> form) {
		if (Save.GetValueOrDefault("endstart") == "3") return Json(new Dictionary<string, string>());
		double sum = 0;
		for (int i = 1; i <= 3; i++) {
			string c = "cha" + i + "_";
			if (Save.GetValueOrDefault(c + "equit") == "2") continue;
			double e = Val(c + "enyi"), x = Save.GetValueOrDefault(c + "end") switch { "1" => 50, "2" => 10, "3" => 5, _ => 1 };
			sum += e > 0 ? e * x * (Save.GetValueOrDefault("event_lovenum") == i.ToString() ? 2 : 1) : e;
		}
		return Change(new() { ["money"] = F(Val("money") + sum), ["endstart"] = "3", ["time"] = "2", ["mon"] = "4", ["day"] = "12" });
	}

	// enterrecokeep posts {"d":"1、3、0"} (disrecokeep {"d":0}): each pick is kept for one keep ticket (item3_3) while the
	// box has room; then a new run begins (endstart 0 at the first day of the main script) without the ending's keys.
	[Endpoint("recokeep.php")]
	string RecoKeep(Dictionary<string, string> form) {
		var t = new Dictionary<string, string>();
		foreach (var n in EndData(form).Split('、').Where(n => n is "1" or "2" or "3")) {
			if (Val("item3_3") < 1 || Kept() >= Val("keepbox")) break;
			Keep(t, n);
			Save["item3_3"] = t["item3_3"] = F(Val("item3_3") - 1);
		}
		foreach (var k in EndKeys.Concat(new[] { 1, 2, 3 }.SelectMany(i => new[] { "_end", "_endr", "_enyi", "_heart" }.Select(s => "cha" + i + s)))) t[k] = "";
		foreach (var kv in new Dictionary<string, string> { ["endstart"] = "0", ["usekeep"] = "0", ["time"] = "1", ["day"] = "1", ["mon"] = "3", ["event"] = ReadScript("scripts/main.ks") }) t[kv.Key] = kv.Value;
		return Change(t);
	}
}
}

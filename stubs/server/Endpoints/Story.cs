// Stand-in for the game server: starting the game and its story (new characters, kept characters,
// script flags, trophies).
using Newtonsoft.Json;

namespace StandIn {

public sealed partial class GameServer {
	static readonly string[] Surnames = { "陳", "沈", "周", "韓", "葉" }, Given = { "少游", "逸之", "明遠", "子瞻", "文若", "安道" }, Jobs = { "書生", "琴師", "畫師" };
	int made;

	// A character in slot n from its fields by field name (Looks or Own).
	static Dictionary<string, string> Character(int n, Dictionary<string, string> fields) {
		var c = fields.ToDictionary(kv => "cha" + n + "_" + kv.Key, kv => kv.Value);
		c["cha" + n + "friende1"] = "1";
		return c;
	}

	// A new character's fields by field name: every field creatcha, getcha and calsf read, varied by seed
	// (height below the item-4 limit for two seeds in three).
	static Dictionary<string, string> Looks(int seed, string name = null) {
		string l = name?[..1] ?? Surnames[seed % Surnames.Length], f = name?[1..] ?? Given[seed % Given.Length], s = (seed % 3 + 1).ToString();
		var t = new Dictionary<string, string> {
			["name"] = l + f, ["namel"] = l, ["namef"] = f, ["namen"] = "小" + f[^1..], ["is1pic"] = "0", ["pic"] = "", ["chara"] = new[] { "1", "2", "12" }[seed % 3],
			["type"] = (seed % 2).ToString(), ["height"] = new[] { "-2.2", "-1.6", "-1.2" }[seed % 3], ["cloth"] = "1", ["clothlayernum"] = "2", ["clothpat0"] = s, ["clothpat1"] = "1",
			["clothval0"] = "1", ["clothsat0"] = "1", ["clothhue0"] = "0." + s, ["clothval1"] = "1", ["clothsat1"] = "1", ["clothhue1"] = "0",
			["bval"] = "1", ["bsat"] = "1", ["hair"] = new[] { "1", "2", "7" }[seed % 3], ["hval"] = "1", ["hsat"] = "1", ["hhue"] = "0." + s, ["fw"] = "1",
			["mou"] = s, ["bow"] = "1", ["eye"] = s, ["ec"] = "0." + s, ["ah1"] = (seed % 3).ToString(), ["ah2"] = "0", ["opn"] = Jobs[seed % 3],
			["story"] = f + "剛來到書院。", ["meet"] = "0", ["fame"] = "0", ["commu"] = "0", ["knowledge"] = "0", ["money"] = "0", ["tired"] = "0", ["feel"] = "3", ["equit"] = "1", ["enyi"] = "0",
		};
		return t;
	}

	// A kept or recorded character's own fields by field name: a made one under the name the keep box gives it,
	// with the fields the records (recha.json) and the save carry for it (c<id>_<field>) over it.
	Dictionary<string, string> Own(string id) {
		var slot = Save.FirstOrDefault(kv => kv.Key.StartsWith("item1_") && kv.Value == id).Key;
		var t = Looks(id.Length, slot == null ? null : Save.GetValueOrDefault(slot + "name"));
		foreach (var kv in Recorded.Concat(Save).Where(kv => kv.Key.StartsWith("c" + id + "_"))) t[kv.Key[(id.Length + 2)..]] = kv.Value;
		return t;
	}

	// creat4cha2 posts {"heroine_name":...,"la":...}: the slots after those filled from the keep box
	// (usekeep) get new characters, the name is kept and play stands at the day (endstart 2).
	[Endpoint("creatcha.php")]
	string CreatCha(Dictionary<string, string> form) {
		var d = JsonConvert.DeserializeObject<Dictionary<string, string>>(Get(form, "data"));
		var t = new Dictionary<string, string> { ["heroine_name"] = d["heroine_name"], ["endstart"] = "2", ["usekeep"] = "0" };
		for (int n = int.TryParse(Save.GetValueOrDefault("usekeep"), out var k) ? k + 1 : 1; n <= 3; n++)
			foreach (var kv in Character(n, Looks(++made))) t[kv.Key] = kv.Value;
		return Change(t);
	}

	// enterusekeep posts {"n0":i,"n1":j,...,"la":...}: kept character item1_<i> comes back as cha1, the next as cha2, ...
	// (its own fields over a made one), and leaves the box ("-1").
	[Endpoint("usekeep.php")]
	string UseKeep(Dictionary<string, string> form) {
		var d = JsonConvert.DeserializeObject<Dictionary<string, string>>(Get(form, "data"));
		var t = new Dictionary<string, string>();
		int n = 0;
		for (; d.TryGetValue("n" + n, out var i); n++) {
			var id = Save.GetValueOrDefault("item1_" + i, "");
			foreach (var kv in Character(n + 1, Own(id))) t[kv.Key] = kv.Value;
			t["item1_" + i] = "-1";
		}
		t["usekeep"] = n.ToString();
		return Change(t);
	}

	// upsf marks the flag posted as data done ("2"); desf clears the event posted as data.
	[Endpoint("upsf.php")]
	string UpSf(Dictionary<string, string> form) => Change(new() { [Get(form, "data")] = "2" });

	[Endpoint("desf.php")]
	string DeSf(Dictionary<string, string> form) => Change(new() { [Get(form, "data")] = "" });

	// gettro posts {"b":num,"la":...}: the trophy is won ("1"; exchanged later in the shop makes it "2").
	[Endpoint("gettro.php")]
	string GetTro(Dictionary<string, string> form) =>
		Change(new() { ["tro" + JsonConvert.DeserializeObject<Dictionary<string, string>>(Get(form, "data"))["b"]] = "1" });
}
}

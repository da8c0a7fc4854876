// Stand-in for the game server: the main screen's endpoints (rest, items, restart, recorded
// characters, entering a room).
using System.Globalization;
using Newtonsoft.Json;

namespace StandIn {

public sealed partial class GameServer {
	// Characters of the records that the save does not carry (c<id>_<field>), from data/recha.json.
	public Dictionary<string, string> Recorded { get; } = ReadFlat("recha.json");
	const int RestMoney = 200;

	static string F(double v) => Math.Round(v, 2).ToString(CultureInfo.InvariantCulture);
	double Val(string key) => double.TryParse(Save.GetValueOrDefault(key, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0;

	// Sets the changed keys in the save and answers them, as the client merges them into its own.
	string Change(Dictionary<string, string> t) {
		foreach (var kv in t) Save[kv.Key] = kv.Value;
		return Json(t);
	}

	// Rest: a half day helping at the shop earns RestMoney; event1 is the rest script, which ends in showrest3.
	[Endpoint("showrest.php")]
	string ShowRest(Dictionary<string, string> form) => Change(new() {
		["event1"] = ReadData("scripts/rest.ks"), ["tempmoney"] = RestMoney.ToString(), ["money"] = F(Val("money") + RestMoney) });

	// useitem1 posts {"fgnum":n,"itemnum":i}: 4 makes the character a step taller, 5 and 6 lighten
	// and darken the skin (bval); one of the item is used up. Without one nothing changes.
	[Endpoint("useitem.php")]
	string UseItem(Dictionary<string, string> form) {
		var d = JsonConvert.DeserializeObject<Dictionary<string, int>>(Get(form, "data"));
		string cha = "cha" + d["fgnum"], item = "item3_" + d["itemnum"];
		var t = new Dictionary<string, string>();
		if (Val(item) < 1) return Json(t);
		t[item] = F(Val(item) - 1);
		if (d["itemnum"] == 4) t[cha + "_height"] = F(Val(cha + "_height") + 0.1);
		if (d["itemnum"] is 5 or 6) t[cha + "_bval"] = F(Val(cha + "_bval") + (d["itemnum"] == 5 ? 0.04 : -0.04));
		return Change(t);
	}

	// Item 12 ends the run: one is used up and the save stands at the keep step (endstart 3, which calsf resumes at recokeep).
	[Endpoint("restart.php")]
	string Restart(Dictionary<string, string> form) => Change(new() { ["item3_12"] = F(Math.Max(0, Val("item3_12") - 1)), ["endstart"] = "3" });

	// A kept or recorded character's fields (c<id>_...), posted as data by showrecha1.
	[Endpoint("getrecha.php")]
	string GetRecha(Dictionary<string, string> form) {
		var id = Get(form, "data");
		return Json(Own(id).ToDictionary(kv => "c" + id + "_" + kv.Key, kv => kv.Value));
	}

	[Endpoint("intoroom.php")]
	string IntoRoom(Dictionary<string, string> form) => Change(RoomEntry(Get(form, "data")));

	// Entering character n's room: the player is in it, and event1 is the room's event (readevent1 runs it).
	Dictionary<string, string> RoomEntry(string n) => new() { ["inroom"] = "1", ["tempnum"] = n, ["event1"] = RoomEvent(n) };
}
}

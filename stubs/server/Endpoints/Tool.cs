// Stand-in for the game server: the test event (a developer's tool).
using Newtonsoft.Json;

namespace StandIn {

public sealed partial class GameServer {
	// testevent0 posts {"chara":..,"type":..,"num":..,...}: the test character cha<num> with every field creatcha reads,
	// of the posted chara and type, and its script as text.
	[Endpoint("testevent.php")]
	string TestEvent(Dictionary<string, string> form) {
		var d = JsonConvert.DeserializeObject<Dictionary<string, string>>(Get(form, "data"));
		var cha = "cha" + d["num"];
		var t = Character(int.Parse(d["num"]), Looks(1));
		t[cha + "_chara"] = d["chara"];
		t[cha + "_type"] = d["type"];
		t["text"] = ReadData("scripts/testevent.ks");
		return Json(t);
	}
}
}

// Stand-in for the game server: a room's endpoints (talk, gifts of money and books, teaching the games).
using Newtonsoft.Json;

namespace StandIn {

public sealed partial class GameServer {
	// A room's event is the main script's entry label (the same one the day flow goes back to while in a room).
	string RoomEvent(string n) => "[jump target=*intoroom" + (n != "4" ? "" : Save.GetValueOrDefault("poetend1") == "2" ? "_poet1" : "_poet") + "]\n" + Save["event"];

	static Dictionary<string, string> RoomData(Dictionary<string, string> form) => JsonConvert.DeserializeObject<Dictionary<string, string>>(Get(form, "data"));

	[Endpoint("gotalk.php")]
	string GoTalk(Dictionary<string, string> form) => Change(new() { ["event1"] = ReadScript("scripts/talk.ks") });

	[Endpoint("gopoettalk.php")]
	string GoPoetTalk(Dictionary<string, string> form) => Change(new() { ["event1"] = ReadScript("scripts/poettalk.ks") });

	// gosendmoney2 posts {"tempmoney":m,"tempnum":n}: m leaves the player's money for the child's, once a day.
	[Endpoint("sendmoney.php")]
	string SendMoney(Dictionary<string, string> form) {
		var d = RoomData(form);
		double m = double.Parse(d["tempmoney"]);
		string cha = "cha" + d["tempnum"];
		if (Val("money") < m) return Change(new() { ["event1"] = "[endevent func=intoroom3]" });
		return Change(new() { ["money"] = F(Val("money") - m), [cha + "_money"] = F(Val(cha + "_money") + m), [cha + "_daymoney"] = "1", ["event1"] = ReadScript("scripts/sendmoney.ks") });
	}

	// sendbook posts {"tempbook":b,"tempnum":n}: the owned book b (item2_b "1") leaves the bag for the child, once a day.
	[Endpoint("sendbook.php")]
	string SendBook(Dictionary<string, string> form) {
		var d = RoomData(form);
		string cha = "cha" + d["tempnum"], book = "item2_" + d["tempbook"];
		if (Save.GetValueOrDefault(book) != "1") return Change(new() { ["event1"] = "[endevent func=intoroom3]" });
		return Change(new() { [book] = "0", [cha + "_daybook"] = "1", ["event1"] = ReadScript("scripts/sendbook.ks") });
	}

	// pregame1c/pregame2c post {"tempnum":n,"tempn":"k"}: way k (1 to 3) is what the child is taught for that game.
	[Endpoint("gopregame1.php")]
	string GoPregame1(Dictionary<string, string> form) => Teach(form, 1);

	[Endpoint("gopregame2.php")]
	string GoPregame2(Dictionary<string, string> form) => Teach(form, 2);

	string Teach(Dictionary<string, string> form, int game) {
		var d = RoomData(form);
		return Change(new() { ["cha" + d["tempnum"] + "_game" + game + "mag1"] = d["tempn"], ["event1"] = ReadScript("scripts/pregame.ks") });
	}
}
}

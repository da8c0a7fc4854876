// Stand-in for the game server: the two mini-games (a round's rows, its cost, and the experience its result brings).
using Newtonsoft.Json;

namespace StandIn {

public sealed partial class GameServer {
	// The round being played: game, rank, character (cha<n>).
	(int game, int rank, string cha) round;

	// gogame1/gogame2 post {"temprank":r,"tempnum":n}: the rank's cost is paid, event1 is the game's opening (ending in
	// showgame1/showgame2), and the round has gameln rows with gamel<i> "1" on the game<g>max<r> scoring ones:
	// every 4th row of game 1 is red (so some rows are near none), every 2nd tick of game 2 brings a word.
	[Endpoint("gogame1.php")]
	string GoGame1(Dictionary<string, string> form) => GoGame(form, 1);

	[Endpoint("gogame2.php")]
	string GoGame2(Dictionary<string, string> form) => GoGame(form, 2);

	string GoGame(Dictionary<string, string> form, int g) {
		var d = JsonConvert.DeserializeObject<Dictionary<string, int>>(Get(form, "data"));
		var af = Af[La(form)];
		int rank = d["temprank"], step = g == 1 ? 4 : 2, n = int.Parse(af["game" + g + "max" + rank]) * step;
		round = (g, rank, "cha" + d["tempnum"]);
		var t = new Dictionary<string, string> { ["money"] = F(Val("money") - double.Parse(af["game" + g + "cost" + rank])),
			["event1"] = ReadScript("scripts/game" + g + ".ks"), ["gameln"] = n.ToString() };
		for (int i = 0; i < n; i++) t["gamel" + i] = i % step == 1 ? "1" : "0";
		return Change(t);
	}

	// The round's result, once addtime has kept the touches it posts (temptouch, tempuseitem): the experience the end
	// screen counted (touches x game<g>exp<r> x gamecoe x gamec<grade>, doubled by the item, which is spent) goes to the
	// game's skill (fame, commu), a level for each time it passes the level's need, up to 999.
	Dictionary<string, string> GameResult(string la) {
		var t = new Dictionary<string, string>();
		if (round.cha == null || Save.GetValueOrDefault("temptouch", "") == "") return t;
		var (g, rank, cha) = round;
		round = default;
		var af = Af[la];
		float A(string k) => float.Parse(af[k], System.Globalization.CultureInfo.InvariantCulture);
		int touch = (int)Val("temptouch"), max = int.Parse(af["game" + g + "max" + rank]) * 2, grade = touch < max / 3f ? 0 : touch < max / 3f * 2 ? 1 : touch < max ? 2 : 3;
		bool item = Save.GetValueOrDefault("tempuseitem") == "1";
		string skill = cha + (g == 1 ? "_fame" : "_commu"), exp = cha + "_game" + g + "exp";
		int level = (int)Val(skill), add = (int)(touch * A("game" + g + "exp" + rank) * A("gamecoe") * A("gamec" + grade)) * (item ? 2 : 1), e = (int)Val(exp);
		if (item) t["item3_" + g] = F(Math.Max(0, Val("item3_" + g) - 1));
		if (level < 999 && add > 0) {
			for (e += add; e > Need(level) && level < 999; level++) e -= Need(level);
			if (level >= 999) e = 0;
			t[skill] = level.ToString();
			t[exp] = e.ToString();
		}
		t["temptouch"] = "";
		return t;
	}

	// The experience a level needs, as the client's reexp.
	static int Need(int x) {
		x = Math.Max(1, Math.Abs(x));
		return (int)Math.Floor((1200 * Math.Pow(3, x / 100f - 1.5f) - 100 * Math.Log10(Math.Max(x, 100))) / 10) * 10 / 3;
	}
}
}

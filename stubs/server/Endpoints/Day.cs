// Stand-in for the game server: the day flow (a time slot passing, what the characters' activities
// change, the events waiting at its end) and choosing an activity.
using Newtonsoft.Json;

namespace StandIn {

public sealed partial class GameServer {
	// The stats by the number the summary shows them under (tag<n>, _change<j>name).
	static readonly string[] Stats = { "", "fame", "commu", "knowledge", "tired", "money", "enyi" };
	// What one slot of an activity changes (stat, amount); 0 is a day at the academy, other numbers count as 0.
	static readonly Dictionary<int, (int stat, int d)[]> Acts = new() {
		[0] = new[] { (3, 2), (4, 1) }, [1] = new[] { (5, 30), (2, 1), (4, 3) }, [2] = new[] { (3, 4), (4, 2) },
		[3] = new[] { (1, 2), (4, 1) }, [4] = new[] { (2, 3), (5, -20), (4, -2) }, [5] = new[] { (1, 4), (4, 3) },
		[6] = new[] { (3, 2), (1, 1), (4, 2) }, [7] = new[] { (4, -4) }, [12] = new[] { (3, 3), (4, 2) } };
	// Activities that climb the rank ladder of a game (cha<n>_game<g>rank<i>e1 "2"): rank i is reached once the activity's first stat is 10*(i+1).
	static readonly Dictionary<int, int> Ladder = new() { [3] = 1, [6] = 2, [12] = 3 };
	// The term ends on the morning of the date the settlement shows (showsettle): 4/12.
	const int MonthDays = 30, TiredMax = 10, EnyiHeart = 10, EndMon = 4, EndDay = 12;
	// Outings keep a character out for the rest of the day (the main card shows it busy).
	static bool Outing(string act) => act is "1" or "2" or "4" or "5";
	static string DayEvent(string label) => "[jump target=*" + label + "]\n" + ReadScript("scripts/day.ks");

	// addtime posts the save's changes since the last reply (tempnum, la, a game's result, ...): they are kept,
	// a slot passes for every character in play (a new day gives back its gifts), the clock moves on and the events it brings are set.
	[Endpoint("addtime.php")]
	string AddTime(Dictionary<string, string> form) {
		foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, string>>(Get(form, "data")) ?? new()) Save[kv.Key] = kv.Value;
		int time = (int)Val("time") + 1, day = (int)Val("day"), mon = (int)Val("mon"), n0 = (int)Val("tempnum"), oldDay = day;
		var today = mon + "/" + day;
		bool newDay = time > 3, newMon = newDay && day >= MonthDays;
		if (newDay) { time = 1; day = newMon ? 1 : day + 1; if (newMon) mon = mon % 12 + 1; }
		var t = new Dictionary<string, string> { ["time"] = time.ToString(), ["day"] = day.ToString(), ["mon"] = mon.ToString(), ["day_showsmr"] = "1",
			["inroom"] = n0 is >= 1 and <= 4 && Save.GetValueOrDefault("inroom") == "1" ? "1" : "0" };
		foreach (var kv in GameResult(La(form))) t[kv.Key] = Save[kv.Key] = kv.Value;
		bool charEvent = false;
		for (int n = 1; n <= 3; n++) {
			var c = "cha" + n;
			if (Save.GetValueOrDefault(c + "_equit") == "2") continue;
			var act = Save.GetValueOrDefault(c + "_act", "");
			int a = int.TryParse(act, out var ai) && Acts.ContainsKey(ai) ? ai : 0;
			var v = Enumerable.Range(0, 7).Select(s => s == 0 ? 0 : Val(c + "_" + Stats[s])).ToArray();
			for (int s = 1; s <= 6; s++) t[c + "_last" + Stats[s]] = F(v[s]);
			for (int j = 1; j <= 3; j++) t[c + "_change" + j + "name"] = j <= Acts[a].Length ? Acts[a][j - 1].stat.ToString() : "";
			foreach (var (s, d) in Acts[a]) t[c + "_" + Stats[s]] = F(v[s] = Math.Clamp(v[s] + d, 0, s == 4 ? TiredMax : double.MaxValue));
			t[c + "_lastact"] = a.ToString();
			if (newDay) t[c + "_daymoney"] = t[c + "_daybook"] = "";
			t[c + "_changerank"] = "0";
			if (Ladder.TryGetValue(a, out var g)) {
				int i = Enumerable.Range(0, 10).First(r => r == 9 || Save.GetValueOrDefault(c + "_game" + g + "rank" + r + "e1") != "2");
				if (i <= 8 && v[Acts[a][0].stat] >= 10 * (i + 1)) { t[c + "_game" + g + "rank" + i + "e1"] = "2"; t[c + "_changerank"] = "1"; t[c + "_dayevent2"] = DayEvent("rank"); }
			}
			if (v[4] >= TiredMax && a != 7) { t[c + "_act"] = "7"; t[c + "_dayevent0"] = DayEvent("tired"); charEvent = true; }
			else if (a == 7 && v[4] == 0 || newDay && Outing(act)) t[c + "_act"] = "";
			if (v[6] >= EnyiHeart && Save.GetValueOrDefault(c + "_heart") != "2") { t[c + "_heart"] = "2"; t[c + "_dayevent1"] = DayEvent("heart"); charEvent = true; }
		}
		// Once a day the character whose room the player spent the slot in asks where to go next (changeact answers it).
		var cn = "cha" + n0;
		if (t["inroom"] == "1" && n0 <= 3 && !charEvent && !Outing(Save.GetValueOrDefault(cn + "_act", "")) && Save.GetValueOrDefault(cn + "_sendday") != today) {
			t[cn + "_sendday"] = today;
			t["event_send"] = DayEvent("send");
		}
		if (newDay && oldDay % 7 == 0) t["dayeventp"] = DayEvent("poet");
		if (newDay && mon == EndMon && day == EndDay) foreach (var kv in TermEnd(t)) t[kv.Key] = kv.Value;
		else if (newMon) t["dayevent"] = DayEvent("month");
		return Change(t);
	}

	// changeact posts {"tempnum":n,"act":"N"}: character n takes up activity N, the sending is done, and an outing takes it out of its room.
	[Endpoint("changeact.php")]
	string ChangeAct(Dictionary<string, string> form) {
		var d = JsonConvert.DeserializeObject<Dictionary<string, string>>(Get(form, "data"));
		var t = new Dictionary<string, string> { ["cha" + d["tempnum"] + "_act"] = d["act"], ["event_send"] = "" };
		if (Outing(d["act"])) t["inroom"] = "0";
		return Change(t);
	}
}
}

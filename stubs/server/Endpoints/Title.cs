// Stand-in for the game server: the start-up and title endpoints (texts, rewards, accounts,
// error reports, the save).
using Newtonsoft.Json;

namespace StandIn {

public sealed partial class GameServer {
	// The texts and settings (af) per language folder, from data/<la>/af.json; a test may change them.
	public Dictionary<string, Dictionary<string, string>> Af { get; } = new() { ["CHS"] = ReadFlat("CHS/af.json"), ["CHZ"] = ReadFlat("CHZ/af.json") };
	// Unclaimed rewards per language folder, from data/<la>/reward.json; rows carry title, text, sqlid, type, id_c.
	public Dictionary<string, List<Dictionary<string, string>>> Rewards { get; } = new() { ["CHS"] = ReadRows("CHS/reward.json"), ["CHZ"] = ReadRows("CHZ/reward.json") };
	// Registered users: username -> password hash as the client sends it, from data/users.json.
	public Dictionary<string, string> Users { get; } = ReadFlat("users.json");

	static List<Dictionary<string, string>> ReadRows(string rel) => JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(ReadData(rel));

	[Endpoint("getaf.php")]
	string GetAf(Dictionary<string, string> form) => Json(Af[La(form)]);

	// The reward table the title badge and showreward0 read: num, then r0, r1, ... each row as JSON text.
	[Endpoint("getreward.php")]
	string GetReward(Dictionary<string, string> form) => Json(RewardTable(form));

	Dictionary<string, string> RewardTable(Dictionary<string, string> form) {
		var rows = Rewards[La(form)];
		var t = new Dictionary<string, string> { ["num"] = rows.Count.ToString() };
		for (int i = 0; i < rows.Count; i++) t["r" + i] = Json(rows[i]);
		return t;
	}

	// Claims the reward whose sqlid is posted as data; answers the table without it.
	[Endpoint("getreward0.php")]
	string ClaimReward(Dictionary<string, string> form) {
		foreach (var rows in Rewards.Values) rows.RemoveAll(r => r["sqlid"] == Get(form, "data"));
		return GetReward(form);
	}

	[Endpoint("pickerr.php")]
	string PickErr(Dictionary<string, string> form) => "1";

	[Endpoint("login.php")]
	string Login(Dictionary<string, string> form) => Users.TryGetValue(Get(form, "username"), out var pw) && pw == Get(form, "pw") ? "13" : "0";

	[Endpoint("signin.php")]
	string SignIn(Dictionary<string, string> form) => Users.TryAdd(Get(form, "username"), Get(form, "pw")) ? "13" : "0";

	// The client only needs a reply that is not a failure and not "13" (which would end its session).
	[Endpoint("changepw.php")]
	string ChangePw(Dictionary<string, string> form) => "1";

	// The save, with the reward table in it as well: the title the story returns to (showstart4, showreward) reads it from the save.
	[Endpoint("getsf.php")]
	string GetSf(Dictionary<string, string> form) {
		var t = new Dictionary<string, string>(Save);
		foreach (var kv in RewardTable(form)) t[kv.Key] = kv.Value;
		return Json(t);
	}
}
}

// Test helper: starts the stand-in server and the game as the start does, in fresh settings.
using Example;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public sealed class Harness : IDisposable
    {
        public GameServer Server { get; } = GameServer.Start();
        public Player Player { get; }
        readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>settings: extra environment settings (UNITY_PLATFORM, UNITY_OFFLINE, ...) for this run.</summary>
        public Harness(params (string name, string value)[] settings)
        {
            foreach (var name in new[] { "UNITY_PLATFORM", "UNITY_OFFLINE", "UNITY_VERSION", "UNITY_SCREEN" })
                Environment.SetEnvironmentVariable(name, null);
            Environment.SetEnvironmentVariable("UNITY_SERVER", Server.BaseUrl);
            Environment.SetEnvironmentVariable("UNITY_DATA", data);
            Environment.SetEnvironmentVariable("UNITY_PREFS", null);
            Environment.SetEnvironmentVariable("UNITY_SEED", "7");
            foreach (var (name, value) in settings) Environment.SetEnvironmentVariable(name, value);
            Player = new Player(Server);
            FreshStatics();
        }

        static Dictionary<System.Reflection.FieldInfo, object> initial;

        /// <summary>Each test is a new run of the game: its static fields get back their first values (collections anew).</summary>
        static void FreshStatics()
        {
            const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            var fields = typeof(gamestart).Assembly.GetTypes().SelectMany(t => t.GetFields(all)).Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray();
            initial ??= fields.ToDictionary(f => f, f => f.GetValue(null));
            foreach (var f in fields)
                f.SetValue(null, (initial[f] is System.Collections.ICollection && !(initial[f] is Array)) || initial[f] is mydic ? Activator.CreateInstance(f.FieldType) : initial[f]);
        }

        /// <summary>Starts the game and runs it to the title.</summary>
        public Harness Boot() { Player.Boot(); return this; }

        /// <summary>Starts the game with the server changed by set (after endstart "2") and plays from the title to the main screen.</summary>
        public static Harness MainScreen(Action<GameServer> set = null, string platform = null)
        {
            var h = platform == null ? new Harness() : new Harness(("UNITY_PLATFORM", platform));
            h.Server.Save["endstart"] = "2";
            set?.Invoke(h.Server);
            h.Boot();
            // On the Android setting the signature check stops the start; go on as if it had let it through.
            if (platform == "Android") h.Do("send afset");
            h.Do("click ui_opg1/opbt0/Button");
            Assert.NotNull(Player.Find("ui_main"));
            return h;
        }

        /// <summary>The text shown at a path (null when nothing is there).</summary>
        public static string Text(string path) { return Player.Find(path)?.GetComponent<UnityEngine.UI.Text>().text; }

        public string Do(string command) { return Player.Command(command); }
        public string Tree() { return Player.Command("tree"); }
        public StandIn.Received[] Posted(string file) { return Server.Snapshot().Where(r => r.FileName == file).ToArray(); }

        /// <summary>Fails on any error or exception the engine logged.</summary>
        public void NoErrors() { Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors)); }

        public void Dispose()
        {
            Server.Stop();
            try { Directory.Delete(data, true); } catch (IOException) { }
        }
    }
}

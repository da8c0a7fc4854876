// The start: does the host's part. It starts the stand-in server, builds the objects Unity's scene
// would hold, runs frames and takes the console commands (see the README).
using System.Text;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    public sealed class Player
    {
        public GameServer Server { get; }
        public gamestart Game { get; private set; }
        string lastTree = string.Empty;

        public Player(GameServer server) { Server = server; }

        public static int Main()
        {
            var server = GameServer.Start();
            Environment.SetEnvironmentVariable("UNITY_SERVER", server.BaseUrl);
            var player = new Player(server);
            player.Boot();
            Console.WriteLine(player.Changes());
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                Console.WriteLine(player.Command(line));
            }
            server.Stop();
            return 0;
        }

        /// <summary>Builds the game scene, as the scene file would, and runs its first frames.</summary>
        public void Boot()
        {
            Engine.Reset();
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.localPosition = new Vector3(0, 0, -10);
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var myui = Canvas("myui");
            var myalert = Canvas("myalert");
            new GameObject("bgm").AddComponent<AudioSource>().loop = true;
            new GameObject("se1").AddComponent<AudioSource>();
            new GameObject("touchp").AddComponent<ParticleSystem>();
            var root = new GameObject("root");
            Game = root.AddComponent<gamestart>();
            Game.myui = myui;
            Game.myalert = myalert;
            Game.font2 = new Font { name = "font2" };
            root.AddComponent<mybuy>();
            Tools();
            // The opening alone takes about 4.4 s of game time, and cold first requests add their real time.
            Settle(10f);
        }

        /// <summary>The tool scene: objects for the components the game scene does not hold.</summary>
        void Tools()
        {
            var swapper = new GameObject("faceswapper");
            // Away from the game's view, as its own scene would be: a touch on a room's figure must not land on the tool's box.
            swapper.transform.localPosition = new Vector3(100, 0, 0);
            var figure = Resources.Load("fg/fg_myy", typeof(GameObject));
            if (figure != null)
            {
                var fg = (GameObject)Object.Instantiate(figure);
                fg.name = "fg_myy";
                fg.transform.SetParent(swapper.transform);
            }
            swapper.AddComponent<FaceSwapper>();
            var temp1 = new GameObject("temp1");
            temp1.AddComponent<SpriteRenderer>();
            var shower = new GameObject("showtest").AddComponent<showtest>();
            shower.mTex = new RenderTexture(1024, 1024, 24);
            new GameObject("obset").AddComponent<obset>();
        }

        static GameObject Canvas(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<RectTransform>();
            return go;
        }

        /// <summary>Runs frames until nothing waits (no request in flight, no coroutine pending) or the game time passes.</summary>
        public void Settle(float seconds = 5f)
        {
            var end = Time.time + seconds;
            do Engine.Step();
            while (Time.time < end && !Engine.QuitRequested && (Engine.WebBusy || Pending()));
        }

        static bool Pending()
        {
            return Engine.SceneRoots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).Any(b => b.Busy);
        }

        public void Wait(float seconds)
        {
            var end = Time.time + seconds;
            while (Time.time < end && !Engine.QuitRequested) Engine.Step();
        }

        /// <summary>Runs one console command and returns what changed on screen.</summary>
        public string Command(string line)
        {
            var parts = line.Trim().Split(' ', 3);
            var arg = parts.Length > 1 ? parts[1] : string.Empty;
            switch (parts[0])
            {
                case "tree": Settle(0); return lastTree = Tree();
                case "click": if (!Click(arg)) return "cannot click " + arg; break;
                case "type": Type(arg, parts.Length > 2 ? parts[2] : string.Empty); break;
                case "tap": if (!Tap(arg)) return "cannot tap " + arg; break;
                case "key": Input.PressKey(Enum.Parse<KeyCode>(arg, true)); break;
                case "wait": Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); return Changes();
                case "send": if (!Send(arg, parts.Length > 2 ? parts[2] : null)) return "no object for " + arg; break;
                case "quit": Application.Quit(); return string.Empty;
                default: return "unknown command " + parts[0];
            }
            Settle();
            return Changes();
        }

        /// <summary>Finds an active object by path: the first name anywhere in the scene ("(Clone)" may be left out), the rest below it.</summary>
        public static GameObject Find(string path)
        {
            var names = path.Split('/');
            foreach (var root in Engine.SceneRoots)
                foreach (var t in root.GetComponentsInChildren<Transform>())
                {
                    if (t.name != names[0] && t.name != names[0] + "(Clone)") continue;
                    var hit = t;
                    for (int i = 1; i < names.Length && hit != null; i++)
                        hit = hit.Cast<Transform>().FirstOrDefault(c => c.gameObject.activeSelf && (c.name == names[i] || c.name == names[i] + "(Clone)"));
                    if (hit != null && hit.gameObject.activeInHierarchy) return hit.gameObject;
                }
            return null;
        }

        public bool Click(string path)
        {
            var button = Find(path)?.GetComponent<Button>();
            if (button == null) return false;
            EventSystem.pointerOverUI = true;
            try { return button.Click(); }
            finally { EventSystem.pointerOverUI = false; }
        }

        public void Type(string path, string text)
        {
            var field = Find(path)?.GetComponent<InputField>();
            if (field == null) Console.WriteLine("no input field " + path);
            else field.text = text;
        }

        /// <summary>Touches a world object at the middle of its 2D collider (or its position) for one frame.</summary>
        public bool Tap(string path)
        {
            var go = Find(path);
            if (go == null || Camera.main == null) return false;
            var box = go.GetComponent<BoxCollider2D>();
            var at = box != null ? new Vector3(box.WorldRect.x + box.WorldRect.width / 2, box.WorldRect.y + box.WorldRect.height / 2, 0) : go.transform.position;
            Input.Tap(Camera.main.WorldToScreenPoint(at));
            Engine.Step();
            return true;
        }

        /// <summary>SendMessage to root, or to the named object of the tool scene ("obset.deleteself").</summary>
        public bool Send(string method, string arg)
        {
            var target = GameObject.Find("root");
            var dot = method.IndexOf('.');
            if (dot > 0) { target = Find(method.Substring(0, dot)); method = method.Substring(dot + 1); }
            if (target == null) return false;
            Engine.Run(() => { if (arg == null) target.SendMessage(method); else target.SendMessage(method, arg); });
            return true;
        }

        /// <summary>Active objects under myui, myalert and root with their texts and clickable buttons.</summary>
        public static string Tree()
        {
            var sb = new StringBuilder();
            foreach (var name in new[] { "myui", "myalert", "root" })
            {
                var go = GameObject.Find(name);
                if (go != null) Write(sb, go.transform, 0);
            }
            foreach (var root in Engine.SceneRoots)
                if (root.activeSelf && (root.GetComponent<SpriteRenderer>() != null || root.transform.childCount > 0) && !new[] { "myui", "myalert", "root", "faceswapper" }.Contains(root.name))
                    Write(sb, root.transform, 0);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, Transform t, int depth)
        {
            if (!t.gameObject.activeSelf) return;
            sb.Append(new string(' ', depth * 2)).Append(t.name);
            var text = t.gameObject.GetComponent<Text>();
            if (text != null && text.text.Length > 0) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            if (text != null && text.text.Length > 0 && text.color != Color.white) sb.Append(" #").Append(Hex(text.color));
            var field = t.gameObject.GetComponent<InputField>();
            if (field != null) sb.Append(" [input \"").Append(field.text).Append("\"]");
            var button = t.gameObject.GetComponent<Button>();
            if (button != null && button.Clickable) sb.Append(" [button]");
            var group = t.gameObject.GetComponent<CanvasGroup>();
            if (group != null && group.alpha < 1) sb.Append(" alpha=" + group.alpha.ToString("0.##"));
            sb.Append('\n');
            foreach (Transform c in t) Write(sb, c, depth + 1);
        }

        static string Hex(Color c)
        {
            Color32 c32 = c;
            return c32.r.ToString("X2") + c32.g.ToString("X2") + c32.b.ToString("X2");
        }

        /// <summary>The lines of the tree that appeared (+) or went (-) since the last look.</summary>
        public string Changes()
        {
            var now = Tree();
            var before = lastTree.Split('\n').Where(l => l.Length > 0).ToList();
            var after = now.Split('\n').Where(l => l.Length > 0).ToList();
            var sb = new StringBuilder();
            foreach (var l in before.Except(after)) sb.Append("- ").Append(l).Append('\n');
            foreach (var l in after.Except(before)) sb.Append("+ ").Append(l).Append('\n');
            lastTree = now;
            return sb.ToString().TrimEnd();
        }
    }
}

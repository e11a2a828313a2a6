// The start: does the engine's part. It loads the login scene with the scripts that scene held, points the
// game at the server stand-in, runs frames, delivers typed lines as the engine's input would, and prints the log.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        // The login scene's objects, each named after its script, in the order they wake: the build settings
        // first, the coroutine runner before LoginClient, which starts fetching the master config in its Awake.
        static readonly string[] LoginScene =
        {
            "DevelopmentSettings", "GoogleAnalytics", "FlurryController", "MonoBehaviourInstance", "GameController", "SoundController", "DLC", "BuildingsPoolManager", "VersionController", "LoginClient"
        };
        const string GlobalsName = "Assets.Scripts.AstroLords.Config.AppGlobalVariables";

        internal static string MasterConfigUrl = "http://127.0.0.1:8080/config/master/configMaster.json";
        internal static Type Globals;
        static readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();

        public static int Main(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                if (args[i] == "--master" && value != null) { MasterConfigUrl = value; i++; }
                else if (args[i] == "--data" && value != null)
                {
                    Directory.CreateDirectory(value);
                    StandInEngine.PlayerPrefsPath = Path.Combine(value, "playerprefs.txt");
                    StandInEngine.PersistentDataPath = Path.Combine(value, "persistent");
                    i++;
                }
                else
                {
                    Console.Error.WriteLine("usage: Host.exe [--master URL] [--data DIR]");
                    return 1;
                }
            }

            // As the engine's scene file does, the scene names its scripts; they are looked up in the game's assembly.
            Assembly game = Assembly.Load("Assembly-CSharp");
            Type[] scripts = LoginScene.Select(name => game.GetType(name, false)).ToArray();
            Globals = game.GetType(GlobalsName, false);
            string[] missing = LoginScene.Where((name, i) => scripts[i] == null)
                .Concat(Globals == null ? new[] { GlobalsName } : new string[0]).ToArray();
            if (missing.Length > 0)
            {
                Console.Error.WriteLine("host: can't load the login scene: Assembly-CSharp has no " + string.Join(", ", missing) + " (not built yet).");
                return 2;
            }

            StandInEngine.LogToConsole = true;
            StandInEngine.RegisterScene("login", () =>
            {
                foreach (Type script in scripts)
                {
                    if (script.Name == "LoginClient") Screens.PlaceLoginScene();
                    Component component = StandInEngine.Place(script, script.Name);
                    if (script.Name != "DevelopmentSettings") continue;
                    // The inspector's choice of server: the local one, for which the build names no address.
                    object settings = script.GetField("_buildSettingsFromLoginScene").GetValue(component);
                    FieldInfo server = settings.GetType().GetField("Server");
                    server.SetValue(settings, Enum.Parse(server.FieldType, "Localhost"));
                    // The build's number, which the build fills in.
                    settings.GetType().GetField("VersionNumber").SetValue(settings, "1.0.0");
                    // No quality override: the field's default (2) names no entry of the game's two resource qualities.
                    settings.GetType().GetField("OverridenQualityLevel").SetValue(settings, -1);
                    // The inspector's layout: the phone's when HOST_MOBILE_UI is 1, else the desktop's.
                    script.GetField("MobileUI").SetValue(component, Environment.GetEnvironmentVariable("HOST_MOBILE_UI") == "1");
                    StandInEngine.Place<HostSettings>(script.Name);
                }
            });
            Screens.Register(game);
            Application.LoadLevel("login");

            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) Lines.Enqueue(line);
            }) { IsBackground = true };
            reader.Start();

            // About 50 frames a second of real time; at most one typed line per frame, so typed text reaches
            // the input selected for it before the next line changes the selection.
            var clock = Stopwatch.StartNew();
            double last = 0;
            bool quit = false;
            while (!quit && !StandInEngine.QuitRequested)
            {
                string line;
                if (Lines.TryDequeue(out line)) quit = Deliver(line.Trim());
                double now = clock.Elapsed.TotalSeconds;
                StandInEngine.Frame((float)(now - last));
                last = now;
                int rest = 20 - (int)((clock.Elapsed.TotalSeconds - now) * 1000);
                if (rest > 0) Thread.Sleep(rest);
            }
            return 0;
        }

        static bool Deliver(string line)
        {
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1);
            if (verb == "quit") return true;
            if (verb == "click")
            {
                GameObject go = StandInEngine.Find(rest);
                if (go == null) { Console.WriteLine("[host] no active object at " + rest); return false; }
                // As NGUI's UICamera does for a press and release over the object: press, select, release, click.
                go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                UICamera.selectedObject = go;
                go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }
            else if (verb == "type")
            {
                // The path ends at the first space after which an object with a UIInput is found.
                UIInput input = null;
                for (int i = rest.IndexOf(' '); i >= 0 && input == null; i = rest.IndexOf(' ', i + 1))
                {
                    GameObject go = StandInEngine.Find(rest.Substring(0, i));
                    if (go != null) { input = go.GetComponent<UIInput>(); space = i; }
                }
                if (input == null) { Console.WriteLine("[host] no active UIInput in: " + rest); return false; }
                // Selected as a click would, then its text erased and the new text typed, read on the next frame.
                UICamera.selectedObject = input.gameObject;
                StandInEngine.TypeText(new string('\b', input.text.Length) + rest.Substring(space + 1));
            }
            else if (verb == "send")
            {
                // What a button of the missing art does when clicked: its UIButtonMessage sends its function to the target.
                int last = rest.LastIndexOf(' ');
                GameObject go = last < 0 ? null : StandInEngine.Find(rest.Substring(0, last));
                if (go == null) { Console.WriteLine("[host] no active object in: " + rest); return false; }
                go.SendMessage(rest.Substring(last + 1), SendMessageOptions.RequireReceiver);
            }
            else if (verb == "drag")
            {
                // The two paths part at the first space after which both objects are found.
                GameObject from = null, to = null;
                for (int i = rest.IndexOf(' '); i >= 0 && to == null; i = rest.IndexOf(' ', i + 1))
                {
                    from = StandInEngine.Find(rest.Substring(0, i));
                    to = from == null ? null : StandInEngine.Find(rest.Substring(i + 1));
                }
                if (to == null) { Console.WriteLine("[host] no two active objects in: " + rest); return false; }
                Drag(from, to);
            }
            else if (verb == "mouse") return Mouse(rest);
            else if (verb.Length > 0) Console.WriteLine("[host] lines: click <object path> | type <object path> <text> | send <object path> <method> | drag <from path> <to path> | mouse down|move|up [<object path> | X Y] | quit");
            return false;
        }

        // As NGUI's UICamera does for a press on the first object, a drag, and a release over the second:
        // press, drag, the pointer over the second, release, then the drop on the object under the pointer.
        public static void Drag(GameObject from, GameObject to)
        {
            from.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            UICamera.selectedObject = from;
            from.SendMessage("OnDrag", new Vector2(1f, 1f), SendMessageOptions.DontRequireReceiver);
            UICamera.hoveredObject = to;
            from.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            to.SendMessage("OnDrop", from, SendMessageOptions.DontRequireReceiver);
        }

        // The left mouse button as the engine reports it and NGUI's UICamera takes it. "down"/"move" put the cursor on the active
        // object at PATH (at its screen point, hovered as the collider NGUI's raycast hits there) or on the screen point X Y (over no
        // interface); "down" presses over it (OnPress, selected), "up" releases (OnPress false; OnClick when still over the pressed object).
        static GameObject pressed;
        static bool Mouse(string rest)
        {
            int space = rest.IndexOf(' ');
            string action = space < 0 ? rest : rest.Substring(0, space), target = space < 0 ? "" : rest.Substring(space + 1);
            if (target.Length > 0)
            {
                GameObject go = null;
                string[] xy = target.Split(' ');
                float x, y;
                if (xy.Length == 2 && float.TryParse(xy[0], out x) && float.TryParse(xy[1], out y)) StandInEngine.SetMousePosition(new Vector3(x, y, 0f));
                else if ((go = StandInEngine.Find(target)) == null) { Console.WriteLine("[host] no active object at " + target); return false; }
                else
                {
                    // Drawn by the UI camera of its root (an NGUI root holds its camera), else by the main camera.
                    UICamera ui = go.transform.root.GetComponentInChildren<UICamera>();
                    Camera camera = ui != null ? ui.cachedCamera : Camera.main;
                    StandInEngine.SetMousePosition(camera != null ? camera.WorldToScreenPoint(go.transform.position) : Vector3.zero);
                }
                if (UICamera.hoveredObject != go)
                {
                    if (UICamera.hoveredObject != null) UICamera.hoveredObject.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver);
                    UICamera.hoveredObject = go;
                    UICamera.lastHit = new RaycastHit { collider = go != null ? go.GetComponent<Collider>() : null };
                    if (go != null) go.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
                }
            }
            if (action == "down")
            {
                StandInEngine.SetMouseButton(0, true);
                pressed = UICamera.hoveredObject;
                if (pressed != null) { pressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver); UICamera.selectedObject = pressed; }
            }
            else if (action == "up")
            {
                StandInEngine.SetMouseButton(0, false);
                if (pressed != null)
                {
                    pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                    if (pressed == UICamera.hoveredObject) pressed.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                }
                pressed = null;
            }
            else if (action != "move") Console.WriteLine("[host] mouse down|move|up [<object path> | X Y]");
            return false;
        }
    }

    // Wakes right after DevelopmentSettings publishes the build settings and before LoginClient fetches the master
    // config: gives the server stand-in's master config address, and plain TCP, which is what the stand-in speaks.
    public sealed class HostSettings : MonoBehaviour
    {
        void Awake()
        {
            Program.Globals.GetField("MasterConfigAdresses").SetValue(null, new List<string> { Program.MasterConfigUrl });
            Program.Globals.GetField("SSL_CONNECTION").SetValue(null, false);
        }
    }
}

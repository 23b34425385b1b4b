// Stand-in for the Unity engine: the part a host uses to run the game without Unity. It steps
// frames, moves the pointer, taps and drags objects, and reads typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        public const float Frame = 1 / 60f;

        public static bool HasQuit => Application.quit;

        /// <summary>A fresh engine: no objects (not even kept ones), no scene pending, default screen and pointer.</summary>
        public static void Reset()
        {
            foreach (var go in Engine.objects.Where(o => o.transform.parent == null).ToList()) Engine.DestroyObject(go);
            Engine.pendingScene = null;
            Application.quit = false;
            Screen.SetResolution(1920, 1080, true);
            Input.mousePosition = Vector3.zero;
            Input.down = Input.up = false;
        }

        /// <summary>Loads the first scene of the scene list.</summary>
        public static void Start() => SceneManagement.SceneManager.LoadScene(SceneManagement.SceneManager.buildScenes[0].name);

        public static void Step(float deltaTime = Frame) => Engine.Frame(deltaTime);

        public static void Wait(float seconds)
        {
            for (int i = 0, frames = (int)Math.Round(seconds / Frame); i < frames && !HasQuit; i++) Step();
        }

        public static void Press(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); Input.down = true; Step(); }
        public static void Move(float x, float y) { Input.mousePosition = new Vector3(x, y, 0); Step(); }
        public static void Release() { Input.up = true; Step(); }

        static Button[] Buttons() => Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Button>())
            .Where(b => b != null && b.enabled).ToArray();

        /// <summary>In one frame, the EventSystem selects the named button and its listeners run. False if no such button can be tapped now.</summary>
        public static bool Tap(string name)
        {
            var button = Buttons().FirstOrDefault(b => b.name == name);
            if (button == null) return false;
            Engine.Frame(Frame, () =>
            {
                EventSystem.current?.SetSelectedGameObject(button.gameObject);
                button.onClick.Invoke();
            });
            return true;
        }

        /// <summary>Drags the object by dx pixels over a few frames through its drag handlers.</summary>
        public static void Drag(GameObject target, float dx)
        {
            const int frames = 5;
            var data = new PointerEventData(EventSystem.current) { delta = new Vector2(dx / frames, 0) };
            void Send<T>(Action<T> call) => target.components.OfType<T>().ToList().ForEach(call);
            Engine.Frame(Frame, () => Send<IBeginDragHandler>(h => h.OnBeginDrag(data)));
            for (int i = 0; i < frames; i++) Engine.Frame(Frame, () => Send<IDragHandler>(h => h.OnDrag(data)));
            Engine.Frame(Frame, () => Send<IEndDragHandler>(h => h.OnEndDrag(data)));
        }

        /// <summary>Where the object shows on screen: UI objects lie in pixels about the screen's centre, others through the main camera.</summary>
        public static Vector3 ScreenPoint(GameObject go)
        {
            var p = go.transform.position;
            return go.transform is RectTransform || Camera.main == null
                ? new Vector3(p.x + Screen.width / 2f, p.y + Screen.height / 2f, 0) : Camera.main.WorldToScreenPoint(p);
        }

        static string Describe(GameObject go)
        {
            var text = go.GetComponent<TMPro.TextMeshProUGUI>() ?? Engine.objects.Where(o => IsBelow(o.transform, go.transform))
                .Select(o => o.GetComponent<TMPro.TextMeshProUGUI>()).FirstOrDefault(t => t != null);
            var sprite = go.GetComponent<Image>()?.sprite ?? go.GetComponent<SpriteRenderer>()?.sprite;
            var s = ScreenPoint(go);
            return $"{go.name}: active {go.activeInHierarchy}, position {go.transform.position}, screen ({s.x:0}, {s.y:0}), scale {go.transform.localScale}"
                + (text != null ? $", text \"{text.text}\"" : sprite != null ? $", sprite {sprite.name}" : "");
        }

        static bool IsBelow(Transform t, Transform ancestor)
        {
            for (t = t.parent; t != null; t = t.parent) if (t == ancestor) return true;
            return false;
        }

        /// <summary>
        /// Reads commands until the input ends or the game quits: tap NAME, press X Y, move X Y, release,
        /// swipe DX, wait SECONDS, show NAME, show.
        /// </summary>
        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            while (!HasQuit && (line = input.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                string arg = words.Length > 1 ? words[1].Trim() : "";
                float[] n = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                    .Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : float.NaN).ToArray();
                if (n.Any(float.IsNaN)) n = new float[0];
                switch (words[0])
                {
                    case "tap": if (!Tap(arg)) output.WriteLine("no button to tap: " + arg); break;
                    case "press" when n.Length == 2: Press(n[0], n[1]); break;
                    case "move" when n.Length == 2: Move(n[0], n[1]); break;
                    case "release": Release(); break;
                    case "swipe" when n.Length == 1:
                        var scroll = Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.GetComponent<ScrollRect>() != null);
                        if (scroll == null) output.WriteLine("nothing to swipe"); else Drag(scroll, n[0]);
                        break;
                    case "wait" when n.Length == 1: Wait(n[0]); break;
                    case "show" when arg == "":
                        output.WriteLine("buttons: " + string.Join(", ", Buttons().Select(b => b.name)));
                        break;
                    case "show":
                        var go = GameObject.Find(arg) ?? Engine.objects.FirstOrDefault(o => o.name == arg);
                        output.WriteLine(go == null ? "no object: " + arg : Describe(go));
                        break;
                    default: output.WriteLine("commands: tap NAME, press X Y, move X Y, release, swipe DX, wait SECONDS, show NAME, show"); break;
                }
            }
        }
    }
}

/*
 * Builds each scene by hand: Register puts the two builder methods into SceneManager's build list
 * under their scene names. Every object goes through Make, which parents it while keeping its
 * local values. Ui adds a RectTransform placed by anchored position, and Button adds an Image and
 * a Button with one click listener. Script fields are filled in after the objects exist. Both this
 * file and callParentalLock reach objects by child index, so the order in which siblings are
 * created is part of what the scripts rely on.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// The game's two scenes, built in code as Unity builds them from the editor: the objects, their
/// components and the references the scripts read, with blank placeholder art. UI objects lie in
/// pixels about the screen's centre.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Clearing first keeps the list at two entries if Register runs again. List order is build
        // order, so Menu is index 0, the scene Host.Start loads.
        SceneManager.buildScenes.Clear();
        SceneManager.buildScenes.Add(("Menu", Menu));
        SceneManager.buildScenes.Add(("hra", Hra));
    }

    static GameObject Make(string name, Transform parent, params Type[] types)
    {
        var go = new GameObject(name, types);
        // False keeps the new object's local values instead of its world ones, so positions set
        // afterwards are relative to the parent; a null parent leaves the object at the root.
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, params Type[] types)
    {
        // The RectTransform is put ahead of the other types, and the cast on the next line depends
        // on the object having one.
        var go = Make(name, parent, [typeof(RectTransform), .. types]);
        ((RectTransform)go.transform).anchoredPosition = new Vector2(x, y);
        return go;
    }

    static GameObject Button(string name, Transform parent, float x, float y, UnityAction click)
    {
        var go = Ui(name, parent, x, y, typeof(Image), typeof(Button));
        // These listeners are exactly what Host.Tap runs when the button is tapped by name.
        go.GetComponent<Button>().onClick.AddListener(click);
        return go;
    }

    static TextMeshProUGUI Text(string name, Transform parent) => Ui(name, parent, 0, 0, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();

    static Sprite Art(string name, int width, int height, float pixelsPerUnit = 100)
    {
        // A blank texture of the given size with its pivot at the centre. Its size in world units
        // is pixels over pixelsPerUnit, so a 1200 x 840 picture at 120 is 10 x 7 units.
        var sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
        // Host's show command prints this name as the sprite.
        sprite.name = name;
        return sprite;
    }

    static void Menu()
    {
        Make("EventSystem", null, typeof(EventSystem));
        Make("GameDataManager", null, typeof(GameDataManager));
        var sound = Make("SoundManager", null, typeof(SoundManagerScript)).GetComponent<SoundManagerScript>();
        // Every public field of type AudioClip gets its own empty clip named after the field, so a
        // clip field added to SoundManagerScript later is filled without a change here.
        foreach (var field in typeof(SoundManagerScript).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            field.SetValue(sound, new AudioClip { name = field.Name });
        sound.music = Make("Music", sound.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        sound.sfx = Make("Sfx", sound.transform, typeof(AudioSource)).GetComponent<AudioSource>();
        var game = Make("CallGame", null, typeof(CallGameScript)).GetComponent<CallGameScript>();

        var canvas = Make("Canvas", null, typeof(RectTransform), typeof(Canvas));
        var screens = canvas.AddComponent<ScreenManagerScript>();
        var texts = canvas.AddComponent<TextManagerMenu>();
        // Two shared sprites: every on and off icon set below is one of these two objects.
        Sprite on = Art("ic_on", 100, 100), off = Art("ic_off", 100, 100);
        screens.ic_on = screens.ic_snd_on = on;
        screens.ic_off = screens.ic_snd_off = off;

        // Main menu: the buttons start where hideMenu leaves them, so Start slides them in.
        var menu = screens.screenMainMenu = Ui("ScreenMainMenu", canvas.transform);
        screens.buttonQuit = Button("Button_quit", menu.transform, 320, 320, screens.callParentalLock);
        screens.buttonOptions = Button("Button_settings", menu.transform, -320, 320, screens.executeButtonLeft);
        screens.buttonPuzzle = Button("Button_play", menu.transform, 0, -880, game.callGame);
        Button("Button_options", menu.transform, 0, 320, screens.callOptions);

        var modes = Ui("Modes", menu.transform, 0, -300, typeof(ButtonsScript)).GetComponent<ButtonsScript>();
        modes.buttonSprite1 = modes.star1 = on;
        modes.buttonSprite2 = modes.star2 = off;
        // Method groups bound to this ButtonsScript. The loop below names each button after its
        // method, so the buttons are mode3x2, mode4x3 and mode6x3.
        UnityAction[] modeCalls = { modes.mode3x2, modes.mode4x3, modes.mode6x3 };
        for (int i = 0; i < 3; i++)
        {
            // x = (i - 1) * 300 puts the three modes at -300, 0 and 300.
            var mode = Ui("Mode" + i, modes.transform, (i - 1) * 300, 0);
            Button(modeCalls[i].Method.Name, mode.transform, 0, 0, modeCalls[i]);
            Ui("Marker" + i, mode.transform, 0, -80, typeof(Image));
        }

        // The carousel: the view's left edge at the screen's centre line, the pages side by side in its content.
        var view = Ui("Carousel", menu.transform, 0, 60, typeof(ScrollRect), typeof(HorizontalScrollSnap));
        var viewRect = (RectTransform)view.transform;
        viewRect.sizeDelta = new Vector2(1920, 600);
        viewRect.pivot = new Vector2(0, 0.5f);
        var content = (RectTransform)Ui("Pages", view.transform).transform;
        content.pivot = new Vector2(0, 0.5f);
        var scroll = view.GetComponent<ScrollRect>();
        scroll.content = content;
        scroll.decelerationRate = 0.4f;
        var snap = view.GetComponent<HorizontalScrollSnap>();
        snap.UseFastSwipe = true;
        snap.canvas = canvas.GetComponent<Canvas>();
        // Child 0 of each Mode is its button, made before the marker, so btn1 to btn3 get the mode
        // buttons' own Images. Creating the marker first would hand the snap the markers instead.
        snap.btn1 = modes.transform.GetChild(0).GetChild(0).GetComponent<Image>();
        snap.btn2 = modes.transform.GetChild(1).GetChild(0).GetComponent<Image>();
        snap.btn3 = modes.transform.GetChild(2).GetChild(0).GetComponent<Image>();
        snap.sprActive = on;
        snap.sprPassive = off;
        snap.tableShadows = Ui("TableShadows", menu.transform, 0, -300);
        var shadow = Art("shadow", 400, 60);
        for (int i = 0; i < 12; i++)
        {
            // A per-iteration copy. If the lambda captured the loop variable instead, every page
            // button would call click(12).
            int page = i;
            var image = Ui("image" + i, Button("page" + i, content, 0, 0, () => snap.click(page)).transform, 0, 0, typeof(Image));
            Ui("picture" + i, image.transform, 0, 0, typeof(Image)).GetComponent<Image>().sprite = Art("picture" + i, 1200, 840, 120);
            Ui("shadow" + i, snap.tableShadows.transform, 0, 0, typeof(Image)).GetComponent<Image>().sprite = shadow;
        }

        var shadowHolder = Ui("ShadowHolder", canvas.transform);
        screens.globalShadow = Ui("Shadow", shadowHolder.transform, 0, 0, typeof(Image));
        screens.globalShadow.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);

        // Windows start off screen, above it, and their buttons below it.
        var options = screens.screenOptions = Ui("ScreenOptions", canvas.transform);
        // A 1080-pixel-high screen has its edge 540 pixels from the centre, so y 1200 lies well
        // above it; the back button at -1200 lies as far below.
        var window = screens.windowOption = Ui("WindowOptions", options.transform, 0, 1200);
        texts.headOptions = Text("HeadOptions", window.transform);
        screens.buttonMusic = Button("Button_music", window.transform, -200, 200, screens.switchMusic);
        Ui("MusicIcon", screens.buttonMusic.transform, 0, 0, typeof(Image));
        screens.buttonSounds = Button("Button_sounds", window.transform, 200, 200, screens.switchSfx);
        Ui("SoundsIcon", screens.buttonSounds.transform, 0, 0, typeof(Image));
        texts.buttonOptions = Text("InstructionsLabel", Button("Button_instructions", window.transform, 0, 0, screens.callInstructions).transform);
        texts.buttonAbout = Text("AboutLabel", Button("Button_about", window.transform, 0, -150, screens.callAbout).transform);
        string[] languages = { "English", "German", "French", "Spanish", "Portuguese", "Italian" };
        for (int i = 0; i < languages.Length; i++)
        {
            string language = languages[i];
            // x = (i - 2.5) * 150 spaces the six buttons 150 apart, from -375 to 375. Each button
            // is named by its language and passes that name on.
            Button(language, window.transform, (i - 2.5f) * 150, -300, () => texts.ChangeLangueage(language));
        }
        screens.buttonOption = Button("Button_options_back", options.transform, 0, -1200, screens.callMenu);

        var quit = screens.screenQuit = Ui("ScreenQuit", canvas.transform);
        screens.windowQuit = Ui("WindowQuit", quit.transform, 0, 1200);
        texts.quitText = Text("QuitText", screens.windowQuit.transform);
        texts.buttonYes = Text("YesLabel", Button("Button_yes", screens.windowQuit.transform, -200, -200, screens.QuitApp).transform);
        texts.buttonNo = Text("NoLabel", Button("Button_no", screens.windowQuit.transform, 200, -200, screens.callMenuFromQuit).transform);

        // The parental lock as callParentalLock reads it: the question at child 1/1/0, the answers at child 1/1/1/i/0.
        var parent = screens.screenParent = Ui("ScreenParent", canvas.transform);
        // Creation order fixes the indices that callParentalLock reads. The background is child 0,
        // so WindowParent is child 1, and the heading is made before Sum, which makes Sum child 1
        // of the window.
        Ui("ParentBackground", parent.transform, 0, 0, typeof(Image));
        screens.windowParent = Ui("WindowParent", parent.transform, 0, 1200);
        texts.headParentalLock = Text("HeadParent", screens.windowParent.transform);
        var sum = Ui("Sum", screens.windowParent.transform);
        Text("Question", sum.transform);
        var answers = Ui("Answers", sum.transform);
        // The three answer buttons sit at x -250, 0 and 250 and share one listener that gets no
        // argument. The EventSystem's selected object, which Host.Tap sets before invoking, is
        // what differs between their calls.
        for (int i = 1; i <= 3; i++) Text("b" + i + "_text", Button("b" + i, answers.transform, (i - 2) * 250, -150, screens.executeParentalLock).transform);
        screens.buttonQuit2 = Button("Button_parent_close", parent.transform, 0, -1200, screens.clicOnQuitParental);
        // Host lists only buttons that are active in the hierarchy, so no button on this screen
        // can be tapped until it is activated. Options and quit stay active, with their windows
        // off screen.
        parent.SetActive(false);

        var instructions = screens.screenInstructions = Ui("ScreenInstructions", canvas.transform);
        screens.windowInstructions = Ui("WindowInstructions", instructions.transform, 0, 1200);
        texts.headInstructions = Text("HeadInstructions", screens.windowInstructions.transform);
        texts.instructionText = Text("InstructionText", screens.windowInstructions.transform);
        screens.buttonInstructionsQuit = Button("Button_instructions_back", instructions.transform, 0, -1200, screens.callOptionFromIns);
        instructions.SetActive(false);

        var about = screens.screenAbout = Ui("ScreenAbout", canvas.transform);
        screens.windowAbout = Ui("WindowAbout", about.transform, 0, 1200);
        texts.headAbout = Text("HeadAbout", screens.windowAbout.transform);
        screens.buttonAboutQuit = Button("Button_about_back", about.transform, 0, -1200, screens.callOptionFromAbout);
        about.SetActive(false);
    }

    static void Hra()
    {
        Make("EventSystem", null, typeof(EventSystem));
        var camera = Make("Main Camera", null, typeof(Camera), typeof(ResizeCameraSize), typeof(ScreenShake));
        camera.transform.position = new Vector3(0, 0, -10);

        var board = Make("Board", null);
        // Board and Puzzle share x 2.4, so the puzzle's local origin coincides with the board's.
        board.transform.position = new Vector3(2.4f, 0, 0);
        Make("Frame", board.transform, typeof(SpriteRenderer));
        Make("BoardPicture", board.transform, typeof(SpriteRenderer));

        var puzzleObject = Make("Puzzle", null, typeof(PuzzleScript));
        puzzleObject.transform.position = new Vector3(2.4f, 0, 0);
        var puzzle = puzzleObject.GetComponent<PuzzleScript>();
        puzzle._camera = camera.GetComponent<Camera>();
        puzzle.ss = camera.GetComponent<ScreenShake>();
        puzzle.goMainBoard = board;
        Make("Hand", puzzleObject.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = Art("hand", 120, 120);
        // Hand was the first child made under Puzzle, so child 0 is the hand, and it starts
        // hidden.
        puzzleObject.transform.GetChild(0).gameObject.SetActive(false);

        // The piece prefab lies under an inactive holder, out of play, as a prefab asset would.
        var prefabs = Make("Prefabs", null);
        prefabs.SetActive(false);
        // Its children, in order, are Mask, Picture and Outline.
        puzzle._piecePrefab = Make("Piece", prefabs.transform, typeof(IndexScript), typeof(BoxCollider2D));
        Make("Mask", puzzle._piecePrefab.transform, typeof(SpriteMask));
        Make("Picture", puzzle._piecePrefab.transform, typeof(SpriteRenderer));
        Make("Outline", puzzle._piecePrefab.transform, typeof(SpriteRenderer));
        // Four 460-pixel tiles, each 4.6 units wide at the default 100 pixels per unit.
        puzzle.tiles = Enumerable.Range(0, 4).Select(i => Art("tile" + i, 460, 460)).ToArray();

        // Each public ParticleSystem field gets a root object of its own, named after the field.
        foreach (var field in typeof(PuzzleScript).GetFields().Where(f => f.FieldType == typeof(ParticleSystem)))
            field.SetValue(puzzle, Make(field.Name, null, typeof(ParticleSystem), typeof(ParticleSystemRenderer)).GetComponent<ParticleSystem>());
        puzzle.matBubble = new Material { name = "matBubble" };
        puzzle.matBallon = new Material { name = "matBallon" };
        puzzle.ac = AnimationCurve.Linear(0, 0, 1, 1);

        // The menu button's place is guarded, so that a piece under it cannot be picked.
        var guard = Make("Collider", null, typeof(BoxCollider2D));
        // z -9 puts the guard one unit in front of the camera at z -10.
        guard.transform.position = new Vector3(-8.15f, 4.26f, -9);
        guard.GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);

        var canvas = Make("Canvas", null, typeof(RectTransform), typeof(Canvas));
        // On a 1920 x 1080 screen the menu button sits 80 pixels from the left edge (960 - 880)
        // and 80 from the top (540 - 460). Solve and reset sit along the bottom left, 180 pixels
        // apart.
        Button("Button_menu", canvas.transform, -880, 460, puzzle.callMenu);
        Button("Button_solve", canvas.transform, -880, -460, puzzle.solve);
        Button("Button_reset", canvas.transform, -700, -460, puzzle.resetPuzzle);
    }
}

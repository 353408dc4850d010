// The host's part: builds the three scenes as their scene files would, adds them in build order,
// runs the frame loop and reads typed commands from standard input (see README.md).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.XR.ARFoundation;
using Microsoft.Azure.SpatialAnchors.Unity;
using Microsoft.Azure.SpatialAnchors.Unity.Examples;
using Microsoft.Azure.SpatialAnchors.Unity.Examples.Controllers;
using Assets.Scripts.Scenes.Common;
using Object = UnityEngine.Object;

public static class Example
{
    /// <summary>
    /// Execute advances every frame by this many seconds. "wait" divides its argument by it, so
    /// "wait 1.5" runs 15 frames.
    /// </summary>
    public const float FrameSeconds = 0.1f;
    /// <summary>
    /// The same three strings name the first three scenery prefabs in BuildCommon and fill the card
    /// scene's warning dropdown, in this order.
    /// </summary>
    public static readonly string[] WarningTypes = { "Caution", "Warning", "Danger" };
    /// <summary>
    /// The fixed seed makes "points" scatter the same offsets on each run that gets the same
    /// commands.
    /// </summary>
    static readonly System.Random random = new System.Random(1);
    /// <summary>
    /// Holds the output message as of the previous command, so Execute prints a message only when
    /// it differs. It starts empty, so a first non-empty message prints.
    /// </summary>
    static string lastMessage = "";

    /// <summary>
    /// This runs before Main's first Execute, so the scenes are registered before "load Basic
    /// Demo". Both anchor scenes share one builder and differ only in its flag.
    /// </summary>
    static Example()
    {
        Engine.AddScene("Basic Demo", BuildBasicDemo);
        Engine.AddScene("AR Assistant", () => BuildAnchorScene(true));
        Engine.AddScene("Area Target", () => BuildAnchorScene(false));
    }

    public static void Main()
    {
        // Each later line goes through Execute until input ends or a line trims to "quit".
        Execute("load Basic Demo");
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit") Execute(line);
    }

    /// <summary>Runs one typed command, then two frames, or as many as "wait" asks.</summary>
    public static void Execute(string line)
    {
        // At most two parts: the command word and everything after it. "type Title Field = Hello
        // world" keeps the spaces in rest, and an empty line gives the word "" that the empty case
        // takes.
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        // "Form/Warning Dropdown = Danger" gives pair[0] "Form/Warning Dropdown" and pair[1]
        // "Danger". Without " = " there is no pair[1], and "type" or "pick" throws into the catch
        // below.
        string[] pair = rest.Split(" = ", 2);
        // Every space-separated word is parsed, and unparseable words become 0, so "move 1 x 2"
        // moves by (1, 0, 2). Too few numbers throw IndexOutOfRangeException, which the catch
        // prints.
        float[] numbers = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => float.TryParse(w, out float n) ? n : 0).ToArray();
        // This is null while no object tagged MainCamera exists; "move", "turn" and "points" then
        // throw and are reported by the catch.
        Transform camera = Camera.main?.transform;
        // Without "wait", each command gets two frames; handlers that chain several cloud calls
        // may need a "wait" to finish.
        int frames = 2;
        try
        {
            switch (words[0])
            {
                // A whole number loads by build index, anything else by name: "load 2" or "load
                // Area Target".
                case "load": if (int.TryParse(rest, out int index)) SceneManager.LoadScene(index); else SceneManager.LoadScene(rest); break;
                // GameObject.Find only sees active objects, so clicking a button that the UI state
                // has hidden reports "no active object". Clicking calls the listener added by the
                // Button helper.
                case "click": Find(rest).GetComponent<Button>().onClick.Invoke(); break;
                case "type": Find(pair[0]).GetComponent<Text>().text = pair[1]; break;
                case "pick":
                    Dropdown dropdown = Find(pair[0]).GetComponent<Dropdown>();
                    // Matching is on exact option text: "… = Danger" picks index 2 in the card
                    // scene's dropdown.
                    dropdown.value = dropdown.options.FindIndex(o => o.text == pair[1]);
                    if (dropdown.value < 0) throw new ArgumentException("no option " + pair[1]);
                    break;
                // The offset is in world axes, not relative to the view. SpatialAnchorManager adds
                // up the distance between frames, so moves count toward anchor readiness.
                case "move": camera.position = camera.position + new Vector3(numbers[0], numbers[1], numbers[2]); break;
                // The angle is in degrees about world up. Multiplying on the left applies the turn
                // in world space on top of the current rotation.
                case "turn": camera.rotation = Quaternion.AngleAxis(numbers[0], new Vector3(0, 1, 0)) * camera.rotation; break;
                case "points":
                    // Adds numbers[0] points around a spot 2 m ahead of the camera, each offset by
                    // -0.5 to 0.5 on every axis. Fifty points fill the point half of
                    // RecommendedForCreateProgress.
                    for (int i = 0; i < numbers[0]; i++)
                        Object.FindObjectOfType<ARPointCloud>().positions.Add(camera.position + camera.forward * 2 + new Vector3((float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f));
                    break;
                case "tap": Engine.Tap(new Vector2(numbers[0], numbers[1])); break;
                // Rounds seconds over frame length: "wait 0.04" gives Math.Round(0.4) = 0 frames,
                // so nothing runs.
                case "wait": frames = (int)Math.Round(numbers[0] / FrameSeconds); break;
                case "show": Show(); break;
                case "": break;
                default: Console.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e) { Console.WriteLine(e.GetType().Name + ": " + e.Message); }
        for (int i = 0; i < frames; i++) Engine.Tick(FrameSeconds);
        // Read after the frames, so messages set by handlers during those frames are caught.
        // FindObjectOfType gives null when the scene has no AppStateManager.
        string message = Object.FindObjectOfType<AppStateManager>()?.currentOutputMessage;
        // A message equal to the last printed one is not repeated.
        if (!string.IsNullOrEmpty(message) && message != lastMessage) Console.WriteLine("> " + message);
        // A null message is stored as "", matching the initial value.
        lastMessage = message ?? "";
    }

    /// <summary>
    /// GameObject.Find accepts a name or a slash path and finds only active objects. The throw
    /// turns a miss into a readable error instead of a later NullReferenceException.
    /// </summary>
    static GameObject Find(string path) => GameObject.Find(path) ?? throw new ArgumentException("no active object " + path);

    static void Show()
    {
        Scene scene = SceneManager.GetActiveScene();
        AppStateManager state = Object.FindObjectOfType<AppStateManager>();
        // Throws when the scene has no AppStateManager; "show" runs inside Execute's try, so that
        // is printed.
        Console.WriteLine($"scene {scene.buildIndex} '{scene.name}', state {state.currentUIState}, message '{state.currentOutputMessage}'");
        foreach (GameObject root in scene.GetRootGameObjects()) Show(root.transform, "");
    }

    static void Show(Transform node, string indent)
    {
        // Uses activeSelf, so an inactive node is skipped together with its whole subtree.
        if (!node.gameObject.activeSelf) return;
        // The default tag is left out, so a line reads e.g. "Main Camera [MainCamera]".
        string line = indent + node.name + (node.gameObject.tag != "Untagged" ? " [" + node.gameObject.tag + "]" : "");
        if (node.GetComponent<Text>() is Text text) line += " \"" + text.text + "\"";
        if (node.GetComponent<Slider>() is Slider slider) line += " value " + slider.value;
        if (node.GetComponent<Image>()?.sprite is Sprite sprite) line += " sprite " + sprite.name;
        if (node.GetComponent<Dropdown>() is Dropdown dropdown) line += " [" + string.Join(", ", dropdown.options.Select(o => o.text)) + "] picked " + dropdown.options[dropdown.value].text;
        // Colliders are on scenery items only, and each of BuildCommon's prefabs also has an
        // Animator, whose state is printed.
        if (node.GetComponent<Collider>() != null) line += " at " + node.position + " animator " + node.GetComponent<Animator>().state;
        if (node.GetComponent<Camera>() != null) line += " at " + node.position + " looking " + node.forward;
        Console.WriteLine(line);
        // Each level of depth adds two spaces of indent.
        foreach (Transform child in node) Show(child, indent + "  ");
    }

    /// <summary>
    /// A null parent leaves the object at the scene root. With active false, the object starts
    /// hidden.
    /// </summary>
    static GameObject Add(GameObject parent, string name, bool active = true)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent?.transform);
        gameObject.SetActive(active);
        return gameObject;
    }

    /// <summary>
    /// Unlike Add and Button, labels start hidden by default, so step texts stay off until shown;
    /// callers pass true for texts always visible.
    /// </summary>
    static GameObject Label(GameObject parent, string name, string text, bool active = false)
    {
        GameObject gameObject = Add(parent, name, active);
        gameObject.AddComponent<Text>().text = text;
        return gameObject;
    }

    /// <summary>
    /// The action becomes the onClick listener that "click" invokes.
    /// </summary>
    static GameObject Button(GameObject parent, string name, Action onClick, bool active = true)
    {
        GameObject gameObject = Add(parent, name, active);
        gameObject.AddComponent<Button>().onClick.AddListener(onClick);
        return gameObject;
    }

    /// <summary>What every scene has: camera, AR point cloud, the managers, the anchored container and the prefabs.</summary>
    static UIManagerDemo BuildCommon()
    {
        GameObject camera = Add(null, "Main Camera");
        // This tag makes it Camera.main for Execute, CloudAnchorSessionManager, UIManagerDemo and
        // SpatialAnchorManager.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        GameObject pointCloud = Add(null, "AR Point Cloud");
        pointCloud.AddComponent<ARPointCloud>();
        pointCloud.AddComponent<ARPointCloudParticleVisualizerCustom>();

        GameObject managers = Add(null, "Managers");
        // The container is its own root, not under Managers. Placed scenery becomes its children,
        // and saved poses are local to it.
        managers.AddComponent<AppStateManager>().anchoredContainer = Add(null, "Anchored Container");
        managers.AddComponent<SpatialAnchorManager>();
        managers.AddComponent<CloudAnchorSessionManager>();
        managers.AddComponent<SpawingCardDetails>();
        GeneralConfiguration configuration = managers.AddComponent<GeneralConfiguration>();

        // The inactive root keeps the templates from showing; their copies are made under the
        // anchored container.
        GameObject prefabs = Add(null, "Prefabs", false);
        // Makes four prefabs: the three warning types, then "Environmet Scanner".
        // sceneryPrefabs[0], "Caution", is the fallback of GetSceneryPrefab.
        foreach (string name in WarningTypes.Append("Environmet Scanner"))
        {
            GameObject item = Add(prefabs, name);
            item.AddComponent<Animator>();
            item.AddComponent<SphereCollider>().radius = 0.25f;
            item.AddComponent<SceneryItemPrefabDetails>();
            configuration.sceneryPrefabs.Add(item);
        }
        // The card hierarchy Panel/Title UI/Title and Panel/Description UI/Description is the
        // exact path that SpawnScenery and UIButton_SaveScenery_Click look up; renaming any level
        // breaks both.
        configuration.arCardPrefab = Add(prefabs, "AR Card");
        Label(Add(Add(configuration.arCardPrefab, "Panel"), "Title UI"), "Title", "", true);
        // Reuses the Panel made on the previous line by finding it by name.
        Label(Add(configuration.arCardPrefab.transform.Find("Panel").gameObject, "Description UI"), "Description", "", true);
        return managers.AddComponent<UIManagerDemo>();
    }

    static void BuildBasicDemo()
    {
        UIManagerDemo demo = BuildCommon();
        GameObject canvas = Add(null, "Canvas");
        var controller = Add(null, "Basic Controller").AddComponent<BasicController>();
        controller.instructionPanel1 = Add(canvas, "Instruction Panel 1");
        Label(controller.instructionPanel1, "Step1", "Step 1: press Start Session.");
        Label(controller.instructionPanel1, "Step3", "Step 3: press Save Anchor to save it to the cloud.");
        Label(controller.instructionPanel1, "Step3Restore", "Anchor found: press Restore Scenery or place new scenery.");
        Label(controller.instructionPanel1, "Step4", "Step 4: move around the room until the bar is full.");
        Label(controller.instructionPanel1, "ScanDone", "Scan done!");
        Label(controller.instructionPanel1, "SceneSaved", "Scene saved!");
        controller.instructionPanel2 = Add(canvas, "Instruction Panel 2");
        Label(controller.instructionPanel2, "Step2", "Step 2: press Set Anchor, or Restore Anchor to find the saved one.");
        Label(controller.instructionPanel2, "Step5", "Step 5: press Place Scenery, then Save Scenery.");
        Button(controller.instructionPanel2, "Close Button", controller.ClosePanel2);
        controller.progressBar = Add(canvas, "Progress Bar");
        controller.progressBar.AddComponent<Slider>();
        Label(controller.progressBar, "ProgressValue", "0%", true);
        controller.backButton = Button(canvas, "Back Button", controller.BackToMenu);
        // The same panel serves both objects. UIManagerDemo.Update shows only the children whose
        // names match its lists, so these names must stay as they are.
        controller.buttonPanel = demo.buttonPanel = Add(canvas, "Button Panel");
        Button(demo.buttonPanel, "Start Session Button", demo.UIButton_StartSession_Click);
        Button(demo.buttonPanel, "Set Anchor Button", demo.UIButton_SetAnchor_Click);
        // Runs the demo's save first, which arms anchor polling, then the controller's handler.
        Button(demo.buttonPanel, "Save Anchor Button", () => { demo.UIButton_SaveAnchor_Click(); controller.SaveAnchorClick(); });
        Button(demo.buttonPanel, "Restore Anchor Button", demo.UIButton_RestoreAnchor_Click);
        Button(demo.buttonPanel, "Place Scenery Button", demo.UIButton_PlaceScenery_Click);
        Button(demo.buttonPanel, "Save Scenery Button", demo.UIButton_SaveScenery_Click);
        Button(demo.buttonPanel, "Restore Scenery Button", demo.UIButton_RestoreScenery_Click);
    }

    /// <summary>The card assistant (withCards) and the area-target scene.</summary>
    static void BuildAnchorScene(bool withCards)
    {
        // The returned UIManagerDemo is left without a button panel here, so its Update does
        // nothing in these scenes.
        BuildCommon();
        GameObject ux = Add(null, "UX");
        UIManager uIManager = ux.AddComponent<UIManager>();
        GameObject canvas = Add(ux, "Canvas");
        GameObject controllerObject = Add(null, "Scene Controller");
        // Exactly one controller exists per scene; the other variable stays null, and setState and
        // the back button pick the one present.
        ARAssistantSceneController cards = withCards ? controllerObject.AddComponent<ARAssistantSceneController>() : null;
        AreaTargetSceneController area = withCards ? null : controllerObject.AddComponent<AreaTargetSceneController>();
        Action<string> setState = state => { if (withCards) cards.SetState(state); else area.SetState(state); };

        uIManager.mainPanel = Add(canvas, "Main Panel");
        Button(uIManager.mainPanel, "Create Anchor Button", () => setState("Create Anchor"));
        Button(uIManager.mainPanel, "Restore Anchor Button", () => setState("Restore Anchor"));
        // The starting panel begins hidden, so its buttons can't be clicked until something
        // activates it.
        GameObject startingPanel = uIManager.startingPanel = Add(canvas, "Starting Panel", false);
        Add(Button(startingPanel, "PlaceButton", () => { }, false), "Image").AddComponent<Image>();
        GameObject progressBar = Add(startingPanel, "ProgressBar");
        progressBar.AddComponent<Slider>();
        Label(progressBar, "ProgressValue", "0%", true);
        Label(startingPanel, "ScaningText", "Looking for the saved anchor...");
        // The listener does nothing, so "click SaveButton" only runs frames.
        Button(canvas, "SaveButton", () => { });
        GameObject instructionPanel = Add(canvas, "Instruction Panel");
        Label(instructionPanel, "Step1Panel", "Move the camera slowly around the room.");
        Label(instructionPanel, "ScanDonePanel", "Scan done!");
        // The panel is hidden while its Text child is active, so the text shows once the panel
        // does.
        Label(Add(instructionPanel, "SaveDataPanel", false), "Text", "", true);
        GameObject backButton = Button(canvas, "Back To Menu Button", () => { if (withCards) cards.UIButton_BacktoMenu_Click(); else area.UIButton_BacktoMenu_Click(); }, false);
        GameObject cardSelector = Add(null, "Card Selector");
        cardSelector.AddComponent<CardSelector>();

        if (withCards)
        {
            cards.instructionPanel1 = instructionPanel;
            cards.backtoMenuButton = backButton;
            cards.cardSelector = cardSelector;
            Add(Button(startingPanel, "CreateCardButton", () => { }), "Image").AddComponent<Image>();
            GameObject form = Add(startingPanel, "FormPanel");
            cards.titleField = Label(form, "Title Field", "", true).GetComponent<Text>();
            cards.description = Label(form, "Description Field", "", true).GetComponent<Text>();
            cards.warningSelectionDropdown = Add(form, "Warning Dropdown").AddComponent<Dropdown>();
            cards.warningSelectionDropdown.options.AddRange(WarningTypes.Select(t => new Dropdown.OptionData(t)));
            Button(form, "Submit Button", () => { });
            // Only the card scene has an object with the "Selector" tag.
            Add(null, "Placement Selector").tag = "Selector";
        }
        else
        {
            area.instructionPanel1 = instructionPanel;
            area.backtoMenuButton = backButton;
            area.desciptionPanel = Add(canvas, "Description Panel");
            area.desciption = Label(area.desciptionPanel, "Description Field", "", true).GetComponent<Text>();
            Button(area.desciptionPanel, "Place Card Button", area.PlaceCard);
            Button(startingPanel, "Describe Button", () => area.desciptionPanel.SetActive(true));
        }
    }
}

/*
 * xUnit tests drive the example's scenes by passing text commands to Example.Execute, one after
 * another. Each test then checks which objects GameObject.Find reaches, UI texts, AppStateManager
 * fields and the captured console output. Parallel runs are switched off because the stub engine
 * keeps its scenes, objects, time and touches in static fields that every test shares. Each test
 * gets a fresh ANCHOR_CLOUD_DIR folder name and a fresh console writer. Two helpers bundle the
 * anchor-creation and card-placement sequences that several tests reuse.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test drives the scenes as the example builds them, through its typed commands.
public class SceneTests
{
    /// <summary>
    /// Both prefixes end in a slash, so a child name can be appended directly to form a Find path.
    /// </summary>
    const string Panel = "UX/Canvas/Starting Panel/";
    const string Form = Panel + "FormPanel/";
    readonly StringWriter output = new StringWriter();

    public SceneTests()
    {
        // The Guid makes the folder unique per test instance, so anchors saved by one test can't
        // satisfy a restore in another.
        Environment.SetEnvironmentVariable("ANCHOR_CLOUD_DIR", Path.Combine(Path.GetTempPath(), "anchor-cloud-test-" + Guid.NewGuid()));
        // The stub's Debug.Log writes through Console, so this writer collects logged lines such
        // as "not hited" and "card not found".
        Console.SetOut(output);
    }

    static void Run(params string[] commands) { foreach (string command in commands) Example.Execute(command); }
    /// <summary>
    /// GameObject.Find returns null unless the object and every ancestor are active, so this also
    /// tells hidden panels apart from shown ones.
    /// </summary>
    static bool Shown(string path) => GameObject.Find(path) != null;
    /// <summary>
    /// Throws a NullReferenceException when the path isn't shown, which fails the test.
    /// </summary>
    static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;
    /// <summary>
    /// Returns the first AppStateManager found on an active object, or null.
    /// </summary>
    static AppStateManager App => Object.FindObjectOfType<AppStateManager>();
    /// <summary>
    /// The stub's Transform enumerator copies the child list, so this array is a snapshot in child
    /// order, which the name-order assertion below relies on.
    /// </summary>
    static Transform[] Items => App.anchoredContainer.transform.Cast<Transform>().ToArray();

    /// <summary>
    /// Test 650 expects 60 saved points after this helper, matching its "points 60" command.
    /// </summary>
    static void CreateAnchor(string scene) =>
        Run("load " + scene, "click UX/Canvas/Main Panel/Create Anchor Button", "move 0 0 2", "points 60", "wait 3");

    static void PlaceCard(string title, string description, string warningType) =>
        Run("click " + Panel + "CreateCardButton", "type " + Form + "Title Field = " + title, "type " + Form + "Description Field = " + description,
            "pick " + Form + "Warning Dropdown = " + warningType, "click " + Form + "Submit Button", "click " + Panel + "PlaceButton");

    [Fact]
    public void EachSceneOpensOnItsFirstStep()
    {
        // Scenes load by build index here and by name elsewhere; the stub's SceneManager resolves
        // a name to its index.
        Run("load 0");
        Assert.True(Shown("Canvas/Instruction Panel 1/Step1") && Shown("Canvas/Button Panel/Start Session Button"));
        // Scenes 1 and 2 share the UX canvas layout, so the same checks apply to both.
        foreach (string scene in new[] { "1", "2" })
        {
            Run("load " + scene);
            Assert.True(Shown("UX/Canvas/Main Panel/Create Anchor Button"));
            Assert.False(Shown("UX/Canvas/SaveButton"));
        }
    }

    [Fact]
    public void BasicDemoSavesTheAnchorAsTheCameraMovesThenGuidesToPlacing()
    {
        Run("load Basic Demo", "click Canvas/Button Panel/Start Session Button", "click Canvas/Button Panel/Set Anchor Button", "wait 1.5");
        Assert.True(Shown("Canvas/Instruction Panel 1/Step3") && Shown("Canvas/Button Panel/Save Anchor Button"));
        Run("click Canvas/Button Panel/Save Anchor Button", "move 0 0 1");
        Assert.Equal("25%", Text("Canvas/Progress Bar/ProgressValue"));
        Assert.True(Shown("Canvas/Instruction Panel 1/Step4"));
        Run("wait 5", "move 0 0 1", "points 50", "wait 1");
        Assert.True(Shown("Canvas/Instruction Panel 1/ScanDone"));
        Assert.False(Shown("Canvas/Progress Bar"));
        Run("wait 3");
        Assert.True(Shown("Canvas/Instruction Panel 2/Step5") && Shown("Canvas/Button Panel/Place Scenery Button"));
    }

    [Fact]
    public void BasicDemoPlacesAndSavesSceneryThenGoesBack()
    {
        // Reuses the earlier test to reach the Step5 state, so that test's assertions run again
        // here.
        BasicDemoSavesTheAnchorAsTheCameraMovesThenGuidesToPlacing();
        Run("click Canvas/Button Panel/Place Scenery Button", "turn 90", "click Canvas/Button Panel/Place Scenery Button", "click Canvas/Button Panel/Save Scenery Button");
        Assert.Equal(2, Items.Length);
        Assert.Equal("Saved Scenery data to cloud OK.", App.currentOutputMessage);
        Assert.True(Shown("Canvas/Instruction Panel 1/SceneSaved"));
        Run("click Canvas/Back Button");
        Assert.True(Shown("Canvas/Instruction Panel 1/Step1"));
        Assert.Empty(Items);
    }

    [Fact]
    public void CardSceneCreatesTheAnchorWithProgressThenShowsSceneryButtons()
    {
        Run("load AR Assistant", "click UX/Canvas/Main Panel/Create Anchor Button", "move 0 0 1");
        Assert.Equal("25%", Text(Panel + "ProgressBar/ProgressValue"));
        Run("move 0 0 1", "points 60", "wait 1");
        Assert.True(Shown(Panel + "PlaceButton") && Shown(Panel + "CreateCardButton") && Shown("UX/Canvas/SaveButton"));
        Assert.False(Shown(Panel + "ProgressBar"));
        // The stub's Resources.Load names the sprite after the file name, so this checks which
        // image file was chosen.
        Assert.Equal("Form", GameObject.Find(Panel + "CreateCardButton/Image").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void CardsAreSavedRestoredAndOpenedByTapping()
    {
        CreateAnchor("AR Assistant");
        PlaceCard("Wet floor", "Mop spill", "Danger");
        Run("turn 90");
        PlaceCard("Hot pipe", "Do not touch", "Caution");
        Run("click UX/Canvas/SaveButton");
        Assert.Equal("Scene Data Saved!", Text("UX/Canvas/Instruction Panel/SaveDataPanel/Text"));
        Run("wait 3", "click UX/Canvas/Back To Menu Button", "click UX/Canvas/Main Panel/Restore Anchor Button", "wait 3");
        Assert.Equal("Restored Scenery data from cloud OK.", App.currentOutputMessage);
        // Clone names are the prefab names plus "(Clone)", listed in placement order.
        Assert.Equal(new[] { "Danger(Clone)", "Caution(Clone)" }, Items.Select(i => i.name));
        Assert.Equal("Do not touch", Items[1].Find("AR Card(Clone)/Panel/Description UI/Description").GetComponent<Text>().text);
        Assert.Null(GameObject.FindWithTag("Selector"));

        // The screen is 1080 x 1920, so (540, 960) maps to local (0, 0, 1): (2·540/1080−1) = 0 and
        // (2·960/1920−1) = 0. The ray therefore runs straight along the camera's forward.
        Run("tap 540 960");
        Assert.True(Items[0].Find("AR Card(Clone)").gameObject.activeSelf);
        Assert.False(Items[1].Find("AR Card(Clone)").gameObject.activeSelf);
        Assert.Equal("Wet floor", SelectedItem.currentSelectedCard.transform.Find("Panel/Title UI/Title").GetComponent<Text>().text);
        // At (10, 10), x = (20/1080−1)·tan 30°·1080/1920 ≈ −0.32 and y = (20/1920−1)·tan 30° ≈
        // −0.57. That ray points well off center, so nothing is hit and the open card stays open.
        Run("tap 10 10");
        Assert.True(Items[0].Find("AR Card(Clone)").gameObject.activeSelf);
        Assert.Contains("not hited", output.ToString());
        // After the move and the turn, the centre ray meets the second item instead of the first.
        Run("move 0 0 2", "turn 90", "tap 540 960");
        Assert.False(Items[0].Find("AR Card(Clone)").gameObject.activeSelf);
        Assert.True(Items[1].Find("AR Card(Clone)").gameObject.activeSelf);
        // A second tap on the same item hides its card again.
        Run("tap 540 960");
        Assert.False(Items[1].Find("AR Card(Clone)").gameObject.activeSelf);
    }

    [Fact]
    public void SubmittingAnEmptyFormPlacesACardOfTheFirstTypeWithEmptyTexts()
    {
        CreateAnchor("AR Assistant");
        // The form is submitted without typing or picking anything first.
        Run("click " + Panel + "CreateCardButton", "click " + Form + "Submit Button", "click " + Panel + "PlaceButton");
        Assert.Equal("Caution(Clone)", Items.Single().name);
        Assert.Equal("", Items[0].Find("AR Card(Clone)/Panel/Title UI/Title").GetComponent<Text>().text);
    }

    [Fact]
    public void RestoringWithAnEmptyCloudSaysSoAndChangesNothing()
    {
        Run("load AR Assistant", "click UX/Canvas/Main Panel/Restore Anchor Button", "wait 3");
        Assert.Equal("No saved anchor found in the cloud.", App.currentOutputMessage);
        // A failed restore leaves the UI in its starting state.
        Assert.Equal(Assets.Scripts.Utility.Enum.UIStateEnum.StartSessionButtonOnly, App.currentUIState);
        Assert.True(Shown(Panel + "ScaningText"));
        Assert.False(Shown(Panel + "PlaceButton"));
    }

    [Fact]
    public void AreaSceneSavesThePointCloudAndWritesDescriptionsIntoTheSelectedCard()
    {
        CreateAnchor("Area Target");
        Run("click " + Panel + "PlaceButton", "click UX/Canvas/SaveButton");
        Assert.False(Shown(Panel + "PlaceButton") || Shown("UX/Canvas/SaveButton"));
        Run("wait 3");
        string folder = Environment.GetEnvironmentVariable("ANCHOR_CLOUD_DIR");
        // Splitting on the "x" key yields one more piece than the number of occurrences, hence the
        // minus one. 60 matches the 60 points fed by CreateAnchor.
        Assert.Equal(60, File.ReadAllText(Directory.GetFiles(folder, "pointcloud-*").Single()).Split("\"x\"").Length - 1);
        Assert.True(Shown("UX/Canvas/Back To Menu Button"));

        Run("click UX/Canvas/Back To Menu Button", "click UX/Canvas/Main Panel/Restore Anchor Button", "wait 3", "move 0 0 2", "tap 540 960",
            "click " + Panel + "Describe Button", "type UX/Canvas/Description Panel/Description Field = North wall", "click UX/Canvas/Description Panel/Place Card Button");
        Assert.Equal("North wall", Items.Single().Find("AR Card(Clone)/Panel/Description UI/Description").GetComponent<Text>().text);
        Assert.False(Shown("UX/Canvas/Description Panel"));

        // Points the selection at the item itself rather than its AR Card(Clone) child. The
        // expected "card not found" log and the closed panel check that path.
        SelectedItem.currentSelectedCard = Items[0].gameObject;
        Run("click " + Panel + "Describe Button", "click UX/Canvas/Description Panel/Place Card Button");
        Assert.Contains("card not found", output.ToString());
        Assert.False(Shown("UX/Canvas/Description Panel"));
    }
}

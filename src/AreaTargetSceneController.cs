/*
 * Runs the area-scanning scene, built the same way as the card assistant but without the card
 * form. SetState either creates an anchor, with a progress bar fed from createProgress, or waits
 * two seconds and then restores one. Update reacts to AppStateManager's UI state and exact output
 * messages. Place always spawns the "Environmet Scanner" prefab, Save calls CreateJson on the
 * point-cloud visualizer, and PlaceCard copies typed text into the currently selected card.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Microsoft.Azure.SpatialAnchors.Unity.Examples;
using Microsoft.Azure.SpatialAnchors.Unity.Examples.Controllers;
using UnityEngine.SceneManagement;
using UnityEngine.XR.ARFoundation;
using Assets.Scripts.Scenes.Common;
using Assets.Scripts.Utility.Enum;

public class AreaTargetSceneController : MonoBehaviour
{
    private UIManager uIManager;
    private AppStateManager appStateManager;
    private CloudAnchorSessionManager cloudManager;
    private Microsoft.Azure.SpatialAnchors.Unity.SpatialAnchorManager spatialAnchorManager;
    private UIManagerDemo uIManagerDemo;
    private GeneralConfiguration generalConfiguration;
    /// <summary>
    /// The Save click goes through this visualizer rather than through UIManagerDemo's scenery
    /// save.
    /// </summary>
    private ARPointCloudParticleVisualizerCustom pointcloudVisualizer;

    private GameObject startingPanel;
    private GameObject uIButtonPlace;
    private GameObject uIButtonSave;
    private GameObject progressBar;
    private Text progressBarText;
    private GameObject scaningText;

    public Text desciption;
    public GameObject desciptionPanel;
    //Basic Panels
    public GameObject instructionPanel1;
    public GameObject backtoMenuButton;

    /// <summary>
    /// One-shot guards for the scan-done coroutine, the automatic restore and the saved-panel
    /// coroutine.
    /// </summary>
    private bool showScanDonePanel;
    private bool restoreSceneClicked;
    private bool showSavedPanel;

    #region unity
    // Start is called before the first frame update
    void Start()
    {
        uIManager = FindObjectOfType<UIManager>();
        uIManagerDemo = FindObjectOfType<UIManagerDemo>();
        cloudManager = FindObjectOfType<CloudAnchorSessionManager>();
        // Like the other lookups, this must find an active ARPointCloudParticleVisualizerCustom,
        // or the Save click throws.
        pointcloudVisualizer = FindObjectOfType<ARPointCloudParticleVisualizerCustom>();
        generalConfiguration = FindObjectOfType<GeneralConfiguration>();
        spatialAnchorManager = FindObjectOfType<Microsoft.Azure.SpatialAnchors.Unity.SpatialAnchorManager>();
        appStateManager = FindObjectOfType<AppStateManager>();

        //Open Menu
        uIManager.MainPanelVisible(true);

        //Gameobject variable
        startingPanel = uIManager.startingPanel;
        uIButtonPlace = startingPanel.transform.Find("PlaceButton").gameObject;
        progressBar = startingPanel.transform.Find("ProgressBar").gameObject;
        progressBarText = progressBar.transform.Find("ProgressValue").GetComponent<Text>();
        scaningText = startingPanel.transform.Find("ScaningText").gameObject;
        //In Spatial Anchor Manager
        uIButtonSave = GameObject.Find("UX/Canvas/SaveButton").gameObject;

        //Event listener
        uIButtonPlace.GetComponent<Button>().onClick.AddListener(() => { UIButton_Place_Click(); });
        uIButtonSave.GetComponent<Button>().onClick.AddListener(() => { UIButton_Save_Click(); });

        //UI state according to panel visiblity
        progressBar.SetActive(false);
        scaningText.SetActive(false);
        // The description panel starts hidden; PlaceCard hides it again after copying its text.
        desciptionPanel.SetActive(false);
        uIButtonSave.SetActive(false);

        
    }

    // Update is called once per frame
    void Update()
    {
        // Only the scan-done panel is limited to one showing. The button and sprite settings after
        // it are applied again on every frame while this state holds; Save leaves this state.
        if(appStateManager.currentUIState == UIStateEnum.SceneryButtonsOnly_CreateScenery_SaveSceneryOnly)
        {
            if(!showScanDonePanel)
            {
                StartCoroutine(ShowScaningDonePanel());
                showScanDonePanel = true;
            }
            uIButtonPlace.SetActive(true);
            uIButtonPlace.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/Dummy");

            uIButtonSave.SetActive(true);
            progressBar.SetActive(false);
            
        }

        if (progressBar.activeSelf)
        {
            // Rounded whole percent, for example createProgress 0.731 gives a slider value of 73
            // and the label "73%".
            progressBar.GetComponent<Slider>().value = Mathf.RoundToInt(cloudManager.createProgress * 100);
            progressBarText.text = progressBar.GetComponent<Slider>().value.ToString() + "%";
        }


        //UI instruction management
        if (appStateManager.currentOutputMessage == "Retrieving last used anchor ID from cloud...")
        {
            scaningText.SetActive(true);
        }
        else if(appStateManager.currentOutputMessage == "Found cloud anchor OK.  Press 'Place' to add new scenery, or press 'Restore' to get previously saved scenery..")
        {
            // Scenery restore is requested automatically and only once, when the cloud anchor is
            // found.
            if(!restoreSceneClicked)
            {
                uIManagerDemo.UIButton_RestoreScenery_Click();
                scaningText.SetActive(false);
                restoreSceneClicked = true;
            }
            
        }

        else if (appStateManager.currentOutputMessage == "Saving Scenery data to cloud...")
        {
            instructionPanel1.transform.Find("SaveDataPanel/Text").GetComponent<Text>().text = "Scene Data is Saving..";
            instructionPanel1.transform.Find("SaveDataPanel").gameObject.SetActive(true);
        }
        else if (appStateManager.currentOutputMessage == "Saved Scenery data to cloud OK.")
        {
            instructionPanel1.transform.Find("SaveDataPanel/Text").GetComponent<Text>().text = "Scene Data Saved!";
            // The text is refreshed on every frame, but the hide-and-show-back-button coroutine
            // starts once.
            if (!showSavedPanel)
            {
                StartCoroutine(ShowSaveDataPanel());
                showSavedPanel = true;
            }

        }

    }
    #endregion

    #region Event listener
    private void UIButton_Place_Click()
    {
        // A fixed prefab name is used here, so every placement in this scene spawns the same item,
        // whatever the form or selection.
        generalConfiguration.SetCurrentSpawnPrefabName("Environmet Scanner");
        uIManagerDemo.UIButton_PlaceScenery_Click();
    }

    public void UIButton_BacktoMenu_Click()
    {
        // Reloads the current scene by build index, which resets all fields and flags.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    private void UIButton_Save_Click()
    {
        // CreateJson is called before the buttons are hidden, and the instruction panel is then
        // shown over the scene. Leaving the scenery state keeps Update from showing them again.
        pointcloudVisualizer.CreateJson();
        appStateManager.currentUIState = UIStateEnum.AllButtonsDisabled;
        uIButtonPlace.SetActive(false);
        uIButtonSave.SetActive(false);
        instructionPanel1.SetActive(true);
    }
    #endregion


    #region Coroutine
    private System.Collections.IEnumerator ShowScaningDonePanel()
    {
        instructionPanel1.transform.Find("ScanDonePanel").gameObject.SetActive(true);

        yield return new WaitForSeconds(2);
        instructionPanel1.transform.Find("ScanDonePanel").gameObject.SetActive(false);
        instructionPanel1.SetActive(false);
    }

    /// <summary>
    /// Step1Panel stays up for 8 seconds in the create flow and for 5 seconds in the restore flow.
    /// </summary>
    private System.Collections.IEnumerator ShowScaningPanel(int seconds)
    {
        instructionPanel1.transform.Find("Step1Panel").gameObject.SetActive(true);

        yield return new WaitForSeconds(seconds);
        instructionPanel1.transform.Find("Step1Panel").gameObject.SetActive(false);
    }

    private System.Collections.IEnumerator ShowSaveDataPanel()
    {
        yield return new WaitForSeconds(2);
        instructionPanel1.transform.Find("SaveDataPanel").gameObject.SetActive(false);
        backtoMenuButton.SetActive(true);
    }

    private string state = "Create Anchor";

    private System.Collections.IEnumerator StartfindAnchor()
    {
        
        yield return new WaitForSeconds(2);
        uIManagerDemo.UIButton_RestoreAnchor_Click();
    }

    public async void SetState(string state)
    {

        // Any value other than "Create Anchor" falls through to the restore branch; async void
        // means callers cannot wait for session start.
        if (state == "Create Anchor")
        {
            // The state writes below happen only after the session has started.
            await spatialAnchorManager.StartSessionAsync();

            appStateManager.currentOutputMessage = "Startup OK.  Move camera around to find surfaces, onto which you can place scenery.  Otherwise press 'Restore' to look for previously saved anchor.";
            appStateManager.currentCloudAnchorState = CloudAnchorStateEnum.ReadyToCreateLocalAnchor;
            appStateManager.currentUIState = UIStateEnum.AnchorButtonsOnly_CreateAndRestore;

            this.state = state;

            uIManager.StartingPanelVisible(true);
            uIManager.MainPanelVisible(false);

            appStateManager.currentCloudAnchorState = CloudAnchorStateEnum.ReadyToCreateLocalAnchor;
            uIManagerDemo.UIButton_SetAnchor_Click();
            uIManagerDemo.UIButton_SaveAnchor_Click();
            
            StartCoroutine(ShowScaningPanel(8));
            progressBar.SetActive(true);
        }
        else
        {
            Debug.Log("restore anchor works");
            this.state = state;

            uIManager.StartingPanelVisible(true);
            uIManager.MainPanelVisible(false);

            // Restore does not start a session here; StartfindAnchor triggers the anchor restore
            // after a two-second delay.
            appStateManager.currentCloudAnchorState = CloudAnchorStateEnum.ReadyToLookForCloudAnchor;
            StartCoroutine(StartfindAnchor());
            StartCoroutine(ShowScaningPanel(5));

            scaningText.SetActive(true);
        }


    }

    /// <summary>
    /// SelectedItem.currentSelectedCard must be set before this runs, or the Find call throws; if
    /// the path below it is missing, only a log line is written.
    /// </summary>
    public void PlaceCard()
    {
        if (SelectedItem.currentSelectedCard.transform.Find("Panel/Description UI/Description") != null)
        {
            Debug.Log("card found");
            SelectedItem.currentSelectedCard.transform.Find("Panel/Description UI/Description").GetComponent<Text>().text = desciption.text;
        }
        else
        {
            Debug.Log("card not found");
        }
        
        // The panel is hidden whether or not the description text was found.
        desciptionPanel.SetActive(false);
        
    }
    #endregion

    

}

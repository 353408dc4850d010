/*
 * Runs the card-placing assistant scene by turning cloud-anchor progress into panel and button
 * changes. SetState starts one of two flows: create a new anchor, with a progress bar fed from
 * CloudAnchorSessionManager.createProgress, or look for a saved anchor. Update then watches
 * AppStateManager's UI state and its exact output-message strings and reacts to each, using
 * one-shot flags so that coroutines and the automatic scenery restore start only once. The card
 * form stores its values in SpawingCardDetails, and the Place button later reads the warning type
 * from there as the spawn prefab name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Microsoft.Azure.SpatialAnchors.Unity.Examples;
using Microsoft.Azure.SpatialAnchors.Unity.Examples.Controllers;
using UnityEngine.SceneManagement;
using Assets.Scripts.Scenes.Common;
using Assets.Scripts.Utility.Enum;

public class ARAssistantSceneController : MonoBehaviour
{
    private UIManager uIManager;
    private AppStateManager appStateManager;
    private CloudAnchorSessionManager cloudManager;
    private Microsoft.Azure.SpatialAnchors.Unity.SpatialAnchorManager spatialAnchorManager;
    private UIManagerDemo uIManagerDemo;
    private GeneralConfiguration generalConfiguration;

    private GameObject startingPanel;
    private GameObject uIButtonPlace;
    private GameObject uIButtonCreateCard;
    private GameObject uIformPanel;
    private GameObject uIButtonSave;
    private GameObject progressBar;
    private Text progressBarText;
    private GameObject scaningText;
    /// <summary>
    /// Carries the submitted form values from UIFormPanel_Save_Click to the next Place click.
    /// </summary>
    private SpawingCardDetails spawningCardDetails;

    //panel
    public Text titleField;
    public Text description;
    public Dropdown warningSelectionDropdown;
    public GameObject cardSelector;

    //Basic Panels
    public GameObject instructionPanel1;
    public GameObject backtoMenuButton;

    /// <summary>
    /// Set the first time the scenery state is reached in Update; it makes the switch to the
    /// scenery buttons happen once.
    /// </summary>
    private bool sceneryButtonsShown = false;
    /// <summary>
    /// One-shot guards: each keeps a coroutine or the automatic restore call from being started
    /// again on every later frame in which its condition still holds.
    /// </summary>
    private bool showScanDonePanel;
    private bool restoreSceneClicked;
    private bool showSavedPanel;

    #region unity
    // Start is called before the first frame update
    void Start()
    {
        // FindObjectOfType returns the first active instance, so each of these components must be
        // in the scene; if one is missing, the later calls on it throw NullReferenceException.
        uIManager = FindObjectOfType<UIManager>();
        uIManagerDemo = FindObjectOfType<UIManagerDemo>();
        generalConfiguration = FindObjectOfType<GeneralConfiguration>();

        cloudManager = FindObjectOfType<CloudAnchorSessionManager>();
        spatialAnchorManager = FindObjectOfType<Microsoft.Azure.SpatialAnchors.Unity.SpatialAnchorManager>();
        appStateManager = FindObjectOfType<AppStateManager>();
        spawningCardDetails = FindObjectOfType<SpawingCardDetails>();

        //Open Menu
        uIManager.MainPanelVisible(true);

        //Gameobject variable
        startingPanel = uIManager.startingPanel;
        // transform.Find matches these child names exactly and returns null when one is missing,
        // so the .gameObject access throws during Start.
        uIButtonPlace = startingPanel.transform.Find("PlaceButton").gameObject;
        uIButtonCreateCard = startingPanel.transform.Find("CreateCardButton").gameObject;
        uIformPanel = startingPanel.transform.Find("FormPanel").gameObject;
        progressBar = startingPanel.transform.Find("ProgressBar").gameObject;
        progressBarText = progressBar.transform.Find("ProgressValue").GetComponent<Text>();
        scaningText = startingPanel.transform.Find("ScaningText").gameObject;
        //In Spatial Anchor Manager
        uIButtonSave = GameObject.Find("UX/Canvas/SaveButton").gameObject;

        //Event listener
        uIformPanel.transform.Find("Submit Button").GetComponent<Button>().onClick.AddListener(() => { UIFormPanel_Save_Click(); });
        uIButtonPlace.GetComponent<Button>().onClick.AddListener(() => { UIButton_Place_Click(); });
        uIButtonCreateCard.GetComponent<Button>().onClick.AddListener(() => { UIButton_CreateCard_Click(); });
        uIButtonSave.GetComponent<Button>().onClick.AddListener(() => { UIButton_Save_Click(); });

        //UI state according to panel visiblity
        progressBar.SetActive(false);
        scaningText.SetActive(false);
        uIButtonSave.SetActive(false);
        uIformPanel.SetActive(false);
        uIButtonCreateCard.SetActive(false);
        cardSelector.SetActive(false);

    }

    // Update is called once per frame
    void Update()
    {
        // Scanning has finished and scenery can be created: show the scan-done panel briefly and
        // swap the progress bar for the Create Card, Place and Save buttons, once.
        if(appStateManager.currentUIState == UIStateEnum.SceneryButtonsOnly_CreateScenery_SaveSceneryOnly)
        {
            
            if(!sceneryButtonsShown)
            {
                if(!showScanDonePanel)
                {
                    StartCoroutine(ShowScaningDonePanel());
                    showScanDonePanel = true;
                }
                
                uIButtonCreateCard.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/Form");
                uIButtonCreateCard.SetActive(true);
                uIButtonPlace.SetActive(true);
                uIButtonSave.SetActive(true);
                progressBar.SetActive(false);
                sceneryButtonsShown = true;
            }     
        }

        if (progressBar.activeSelf)
        {
            // The fraction is rounded to a whole percent, for example createProgress 0.456 gives
            // 46 and the label reads "46%".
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
            // When the anchor is found, scenery restore is requested automatically and only once,
            // with no user tap.
            if(!restoreSceneClicked)
            {
                uIManagerDemo.UIButton_RestoreScenery_Click();
                scaningText.SetActive(false);
                restoreSceneClicked = true;
            }
            
        }
        else if(appStateManager.currentOutputMessage == "Restored Scenery data from cloud OK.")
        {
            // This runs on every frame while the restore message stays current; it hides the
            // object tagged "Selector" while an active one is found, and enables cardSelector.
            GameObject selector = GameObject.FindWithTag("Selector");
            if (selector != null) selector.SetActive(false);
            cardSelector.SetActive(true);
        }
        else if (appStateManager.currentOutputMessage == "Saving Scenery data to cloud...")
        {
            instructionPanel1.transform.Find("SaveDataPanel/Text").GetComponent<Text>().text = "Scene Data is Saving..";
            instructionPanel1.transform.Find("SaveDataPanel").gameObject.SetActive(true);
        }
        else if (appStateManager.currentOutputMessage == "Saved Scenery data to cloud OK.")
        {
            instructionPanel1.transform.Find("SaveDataPanel/Text").GetComponent<Text>().text = "Scene Data Saved!";
            // The label is rewritten on every frame, but the coroutine that hides the panel and
            // shows the back button is started once.
            if(!showSavedPanel)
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
        // The warning type chosen in the form is passed on as the prefab name, so the dropdown
        // option text decides which prefab is spawned.
        generalConfiguration.SetCurrentSpawnPrefabName(spawningCardDetails.GetCardWarningType());
        uIManagerDemo.UIButton_PlaceScenery_Click();
        uIButtonCreateCard.SetActive(true);
        uIButtonCreateCard.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/Form");
        uIButtonPlace.SetActive(false);
    }

    public void UIButton_BacktoMenu_Click()
    {
        // Reloading the active scene gives fresh instances of these objects, so every flag and
        // field starts over.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    private void UIFormPanel_Save_Click()
    {
        uIButtonPlace.SetActive(true);
        uIButtonCreateCard.SetActive(false);
        uIButtonSave.SetActive(true);
        spawningCardDetails.SetCurrentCardTitle(titleField.text);
        spawningCardDetails.SetCurrentCardDescription(description.text);
        // The text of the selected option is stored, not its index, because that string later
        // serves as the spawn prefab name.
        spawningCardDetails.SetCurrentCardWarningType(warningSelectionDropdown.options[warningSelectionDropdown.value].text);
        uIformPanel.SetActive(false);
        
    }

    /// <summary>
    /// The Create Card button stays hidden until the form is submitted, so only one form can be
    /// open at a time.
    /// </summary>
    private void UIButton_CreateCard_Click()
    {
        uIformPanel.SetActive(true);
        uIButtonCreateCard.SetActive(false);
    }
    
    private void UIButton_Save_Click()
    {
        // The save request goes out before the buttons are hidden; the status that follows it is
        // shown by Update through the saving and saved messages.
        uIManagerDemo.UIButton_SaveScenery_Click();
        instructionPanel1.SetActive(true);
        uIButtonCreateCard.SetActive(false);
        uIButtonPlace.SetActive(false);
        uIButtonSave.SetActive(false);
    }
    #endregion


    #region Coroutine
    /// <summary>
    /// Shows ScanDonePanel for two seconds, then hides it along with the whole instruction panel.
    /// </summary>
    private System.Collections.IEnumerator ShowScaningDonePanel()
    {
        instructionPanel1.transform.Find("ScanDonePanel").gameObject.SetActive(true);

        yield return new WaitForSeconds(2);
        instructionPanel1.transform.Find("ScanDonePanel").gameObject.SetActive(false);
        instructionPanel1.SetActive(false);
    }

    /// <summary>
    /// The create flow passes 8 and the restore flow passes 5, the number of seconds Step1Panel
    /// stays up.
    /// </summary>
    private System.Collections.IEnumerator ShowScaningPanel(int seconds)
    {
        instructionPanel1.transform.Find("Step1Panel").gameObject.SetActive(true);

        yield return new WaitForSeconds(seconds);
        instructionPanel1.transform.Find("Step1Panel").gameObject.SetActive(false);
    }

    /// <summary>
    /// The save panel stays visible for two more seconds after the saved message appears, and then
    /// the back-to-menu button replaces it.
    /// </summary>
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

    /// <summary>
    /// Any string other than "Create Anchor" takes the restore branch. Because the method is async
    /// void, a caller cannot await it or observe when session start finishes.
    /// </summary>
    public async void SetState(string state)
    {

        if (state == "Create Anchor")
        {
            // Nothing below this line runs until the Spatial Anchors session has started, so the
            // anchor state is set only once a session exists.
            await spatialAnchorManager.StartSessionAsync();

            appStateManager.currentOutputMessage = "Startup OK.  Move camera around to find surfaces, onto which you can place scenery.  Otherwise press 'Restore' to look for previously saved anchor.";
            appStateManager.currentCloudAnchorState = CloudAnchorStateEnum.ReadyToCreateLocalAnchor;
            appStateManager.currentUIState = UIStateEnum.AnchorButtonsOnly_CreateAndRestore;

            this.state = state;

            uIManager.StartingPanelVisible(true);
            uIManager.MainPanelVisible(false);

            appStateManager.currentCloudAnchorState = CloudAnchorStateEnum.ReadyToCreateLocalAnchor;
            uIManagerDemo.UIButton_SetAnchor_Click();
            // The anchor is set and the save is requested straight away; the scan guide and the
            // progress bar then cover the wait while createProgress rises.
            uIManagerDemo.UIButton_SaveAnchor_Click();
            
            StartCoroutine(ShowScaningPanel(8));
            progressBar.SetActive(true);
        }
        else
        {
            this.state = state;

            uIManager.StartingPanelVisible(true);
            uIManager.MainPanelVisible(false);

            // This branch starts no session itself; StartfindAnchor waits two seconds before it
            // triggers the anchor restore.
            appStateManager.currentCloudAnchorState = CloudAnchorStateEnum.ReadyToLookForCloudAnchor;
            StartCoroutine(StartfindAnchor());
            StartCoroutine(ShowScaningPanel(5));

            scaningText.SetActive(true);
        }
             
      
    }

    #endregion

       

}

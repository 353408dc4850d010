/*
 * Guides the user through the basic demo's numbered instruction steps by following
 * AppStateManager's UI state. On every frame, UpdateStepPanelAccordingToState shows the step panel
 * for the current state, with flags so that most transitions happen once. Update also shows the
 * saved and restore panels when their exact output messages appear, and it mirrors createProgress
 * on the progress bar. The public methods handle the Save Anchor step, closing the second panel
 * and returning to the "Basic Demo" scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Assets.Scripts.Scenes.Common;
using Assets.Scripts.Utility.Enum;

public class BasicController : MonoBehaviour
{
    //Basic Panels
    public GameObject instructionPanel1;
    public GameObject instructionPanel2;
    /// <summary>
    /// The step panels are looked up by exact child name in Start, split between instructionPanel1
    /// and instructionPanel2.
    /// </summary>
    private GameObject step1Panel;
    private GameObject step2Panel;
    private GameObject step3Panel;
    private GameObject step3RestorePanel;
    private GameObject step4Panel;
    private GameObject step5Panel;
    private GameObject scanDonePanel;
    private GameObject sceneDataSavePanel;

    public GameObject backButton;

    public GameObject progressBar;
    public GameObject buttonPanel;
    private GameObject saveAnchorButton;
    private Text progressBarText;
    private AppStateManager appStateManager;
    private CloudAnchorSessionManager cloudManager;

    // Start is called before the first frame update
    void Start()
    {
        // These lookups must find active instances, or Update throws on its first frame.
        appStateManager = FindObjectOfType<AppStateManager>();
        cloudManager = FindObjectOfType<CloudAnchorSessionManager>();


        instructionPanel1.SetActive(true);
        instructionPanel2.SetActive(false);
        progressBar.SetActive(false);
        backButton.SetActive(false);
        
        //Panel
        step1Panel = instructionPanel1.transform.Find("Step1").gameObject;
        step2Panel = instructionPanel2.transform.Find("Step2").gameObject;
        step3Panel = instructionPanel1.transform.Find("Step3").gameObject;
        step3RestorePanel = instructionPanel1.transform.Find("Step3Restore").gameObject;
        step4Panel = instructionPanel1.transform.Find("Step4").gameObject;
        step5Panel = instructionPanel2.transform.Find("Step5").gameObject;
        scanDonePanel = instructionPanel1.transform.Find("ScanDone").gameObject;
        sceneDataSavePanel = instructionPanel1.transform.Find("SceneSaved").gameObject;
        progressBarText = progressBar.transform.Find("ProgressValue").GetComponent<Text>();
        saveAnchorButton = buttonPanel.transform.Find("Save Anchor Button").gameObject;





    }

    // Update is called once per frame
    void Update()
    {
        UpdateStepPanelAccordingToState();
        

        // This check runs on every frame while the message holds, so the panel is re-shown and a
        // fresh three-second hide coroutine starts each frame. The panel only stays hidden once
        // the message has changed.
        if(appStateManager.currentOutputMessage == "Saved Scenery data to cloud OK.")
        {
            instructionPanel1.SetActive(true);
            sceneDataSavePanel.SetActive(true);
            backButton.SetActive(true);

            StartCoroutine(DisableSaveDataDoneMessage());
        }

        // These two checks compare the exact message text; the restore panel is shown when the
        // anchor is found and hidden once scenery data has been restored.
        if (appStateManager.currentOutputMessage == "Found cloud anchor OK.  Press 'Place' to add new scenery, or press 'Restore' to get previously saved scenery.."){
            instructionPanel1.SetActive(true);
            step3RestorePanel.SetActive(true);
        }
        else if (appStateManager.currentOutputMessage == "Restored Scenery data from cloud OK.")
        {
            step3RestorePanel.SetActive(false);
        }

        if (progressBar.activeSelf)
        {
            // Whole percent from the fraction, for example 0.5 gives 50 and the label "50%".
            progressBar.GetComponent<Slider>().value = Mathf.RoundToInt(cloudManager.createProgress * 100);
            progressBarText.text = progressBar.GetComponent<Slider>().value.ToString() + "%";
        }
    }

    public void ClosePanel2()
    {
        instructionPanel2.SetActive(false);
    }

    /// <summary>
    /// Swaps step 3 for step 4 and turns on the progress bar; ShowScaningGuide hides step 4 again
    /// after five seconds, while the progress bar stays on.
    /// </summary>
    public void SaveAnchorClick()
    {
        instructionPanel1.SetActive(true);
        step3Panel.SetActive(false);
        saveAnchorButton.SetActive(false);
        progressBar.SetActive(true);
        step4Panel.SetActive(true);

        StartCoroutine(ShowScaningGuide());
    }

    public void BackToMenu()
    {
        // Loads the scene by name, so a scene called "Basic Demo" must be in the build settings.
        SceneManager.LoadScene("Basic Demo");
    }
    private IEnumerator DisableSaveDataDoneMessage()
    {
        yield return new WaitForSeconds(3);

        sceneDataSavePanel.SetActive(false);

    }
    IEnumerator ShowScaningGuide()
    {
        yield return new WaitForSeconds(5);
        instructionPanel1.SetActive(true);
        step4Panel.SetActive(false);
    }

    IEnumerator ShowStep3Panel()
    {
        yield return new WaitForSeconds(1);
        step3Panel.SetActive(true);
    }

    /// <summary>
    /// After three seconds of the scan-done panel, the guide moves to the second panel and shows
    /// step 5.
    /// </summary>
    IEnumerator PlaceObjectGuide()
    {
        yield return new WaitForSeconds(3);
        scanDonePanel.SetActive(false);
        instructionPanel1.SetActive(false);
        instructionPanel2.SetActive(true);
        step5Panel.SetActive(true);
    }



    public void UpdateStepPanelAccordingToState()
    {
        // This is called on every frame. States without a flag, StartSessionButtonOnly and
        // AllButtonsDisabled, reapply their panel changes on every frame.
        switch (appStateManager.currentUIState)
        {
            case UIStateEnum.StartSessionButtonOnly:
                instructionPanel1.SetActive(true);
                step1Panel.SetActive(true);
                break;
            case UIStateEnum.AnchorButtonsOnly_CreateAndRestore:
                // The first frame in this state moves from panel 1 to panel 2 and from step 1 to
                // step 2.
                if(!case2Opened)
                {
                    instructionPanel2.SetActive(true);
                    instructionPanel1.SetActive(false);
                    step1Panel.SetActive(false);
                    step2Panel.SetActive(true);
                    case2Opened = true;
                }
                
                break;

            case UIStateEnum.AnchorButtonsOnly_SaveAnchorOnly:
                if (!case3Opened)
                {
                    instructionPanel1.SetActive(true);
                    step2Panel.SetActive(false);
                    // Step 3 appears one second after the state is entered.
                    StartCoroutine(ShowStep3Panel());
                    case3Opened = true;

                }
                
                break;

            case UIStateEnum.AllButtonsDisabled:
                saveAnchorButton.SetActive(false);
                break;

            // Reached when scanning is done: the progress bar is hidden and PlaceObjectGuide takes
            // over.
            case UIStateEnum.SceneryButtonsOnly_CreateScenery_SaveSceneryOnly:
                if(!case4Opened)
                {
                    instructionPanel1.SetActive(true);
                    progressBar.SetActive(false);
                    scanDonePanel.SetActive(true);
                    StartCoroutine(PlaceObjectGuide());
                    case4Opened = true;
                }
                
                break;

            default:
                // Any other UI state writes this log line on every frame.
                print("nothing to doing");
                break;
        }


        

    }

    /// <summary>
    /// These flags are never reset, so each guarded transition runs once per scene load.
    /// </summary>
    private bool case1Opened, case2Opened, case3Opened, case4Opened;
}

/*
 * The button handlers of the anchor and scenery flow. Each moves AppStateManager to the next UI
 * state and sets the output message that the scene controllers compare. Placed scenery is an item
 * from GeneralConfiguration under the anchored container with an "AR Card" child that shows the
 * card texts from SpawingCardDetails; saving writes the items' prefab names, poses relative to the
 * anchor and card texts to the cloud under the anchor's identifier, and restoring re-creates them.
 * In the basic demo, the button panel shows the buttons that the UI state names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Scenes.Common;
using Assets.Scripts.Utility.Enum;

namespace Microsoft.Azure.SpatialAnchors.Unity.Examples
{
    public class UIManagerDemo : MonoBehaviour
    {
        /// <summary>Only the basic demo has a button panel.</summary>
        public GameObject buttonPanel;

        /// <summary>
        /// These are filled in Start by FindObjectOfType, so the handlers rely on Start having run
        /// and on BuildCommon having added each component.
        /// </summary>
        private AppStateManager appStateManager;
        private CloudAnchorSessionManager cloudManager;
        private SpatialAnchorManager spatialAnchorManager;
        private GeneralConfiguration generalConfiguration;
        private SpawingCardDetails spawningCardDetails;

        /// <summary>
        /// JsonUtility writes only public fields of [Serializable] classes. Position and rotation
        /// are local to the anchored container.
        /// </summary>
        [System.Serializable]
        public class SceneryItemData
        {
            public string prefabName;
            public Vector3 position;
            public Quaternion rotation;
            public string title;
            public string description;
        }

        /// <summary>
        /// JsonUtility can't serialize a bare list at top level, so the items are wrapped. With no
        /// items, the saved JSON holds an empty list.
        /// </summary>
        [System.Serializable]
        public class SceneryData
        {
            public List<SceneryItemData> items = new List<SceneryItemData>();
        }

        void Start()
        {
            appStateManager = FindObjectOfType<AppStateManager>();
            cloudManager = FindObjectOfType<CloudAnchorSessionManager>();
            spatialAnchorManager = FindObjectOfType<SpatialAnchorManager>();
            generalConfiguration = FindObjectOfType<GeneralConfiguration>();
            spawningCardDetails = FindObjectOfType<SpawingCardDetails>();
        }

        void Update()
        {
            // Null in the anchor scenes, so only the basic demo's buttons are managed here.
            if (buttonPanel == null) return;
            string[] shown;
            switch (appStateManager.currentUIState)
            {
                case UIStateEnum.StartSessionButtonOnly:
                    shown = new[] { "Start Session Button" };
                    break;
                case UIStateEnum.AnchorButtonsOnly_CreateAndRestore:
                    shown = new[] { "Set Anchor Button", "Restore Anchor Button" };
                    break;
                case UIStateEnum.AnchorButtonsOnly_SaveAnchorOnly:
                    shown = new[] { "Save Anchor Button" };
                    break;
                case UIStateEnum.SceneryButtonsOnly_CreateScenery_SaveSceneryOnly:
                    // The found-anchor message asks for 'Place' or 'Restore'.
                    shown = appStateManager.currentOutputMessage.StartsWith("Found cloud anchor OK.")
                        ? new[] { "Place Scenery Button", "Save Scenery Button", "Restore Scenery Button" }
                        : new[] { "Place Scenery Button", "Save Scenery Button" };
                    break;
                default:
                    shown = new string[0];
                    break;
            }
            // Every child not named in shown is hidden, so AllButtonsDisabled and unlisted states
            // hide them all.
            foreach (Transform button in buttonPanel.transform)
            {
                button.gameObject.SetActive(System.Array.IndexOf(shown, button.name) >= 0);
            }
        }

        public async void UIButton_StartSession_Click()
        {
            // The message and state change only after the session has started.
            await spatialAnchorManager.StartSessionAsync();
            appStateManager.currentOutputMessage = "Startup OK.  Move camera around to find surfaces, onto which you can place scenery.  Otherwise press 'Restore' to look for previously saved anchor.";
            appStateManager.currentCloudAnchorState = CloudAnchorStateEnum.ReadyToCreateLocalAnchor;
            appStateManager.currentUIState = UIStateEnum.AnchorButtonsOnly_CreateAndRestore;
        }

        public void UIButton_SetAnchor_Click()
        {
            cloudManager.CreateLocalAnchor();
            appStateManager.currentOutputMessage = "Anchor set.  Press 'Save' to save it to the cloud.";
            appStateManager.currentUIState = UIStateEnum.AnchorButtonsOnly_SaveAnchorOnly;
        }

        public void UIButton_SaveAnchor_Click()
        {
            // Arms CloudAnchorSessionManager's polling. AllButtonsDisabled hides every button
            // until CreateCloudAnchor moves to the scenery state.
            cloudManager.SaveAnchor();
            appStateManager.currentOutputMessage = "Saving anchor.  Move camera around to capture the room...";
            appStateManager.currentUIState = UIStateEnum.AllButtonsDisabled;
        }

        public async void UIButton_RestoreAnchor_Click()
        {
            // Starts a session only when none runs, so Restore works without Start Session.
            if (!spatialAnchorManager.IsSessionStarted) await spatialAnchorManager.StartSessionAsync();
            appStateManager.currentOutputMessage = "Retrieving last used anchor ID from cloud...";
            // On false the UI state is left alone, so the same anchor buttons stay shown.
            if (await cloudManager.RestoreAnchorAsync())
            {
                appStateManager.currentOutputMessage = "Found cloud anchor OK.  Press 'Place' to add new scenery, or press 'Restore' to get previously saved scenery..";
                appStateManager.currentUIState = UIStateEnum.SceneryButtonsOnly_CreateScenery_SaveSceneryOnly;
            }
            else
            {
                appStateManager.currentOutputMessage = "No saved anchor found in the cloud.";
            }
        }

        public void UIButton_PlaceScenery_Click()
        {
            Transform camera = Camera.main.transform;
            // The spawn name may be "" (nothing chose one); GetSceneryPrefab then returns the
            // first prefab.
            GameObject item = SpawnScenery(generalConfiguration.GetCurrentSpawnPrefabName(), spawningCardDetails.GetCardTitle(), spawningCardDetails.GetCardDescription());
            // Sets the world pose 1.5 m ahead of the camera, although the item is a child of the
            // container.
            item.transform.position = camera.position + camera.forward * 1.5f;
            item.transform.rotation = camera.rotation;
        }

        public async void UIButton_SaveScenery_Click()
        {
            appStateManager.currentOutputMessage = "Saving Scenery data to cloud...";
            SceneryData data = new SceneryData();
            // Walks the container's direct children. Each must carry SceneryItemPrefabDetails and
            // a child named "AR Card(Clone)", the name Instantiate gives the card copy in
            // SpawnScenery.
            foreach (Transform item in appStateManager.anchoredContainer.transform)
            {
                Transform card = item.Find("AR Card(Clone)");
                data.items.Add(new SceneryItemData
                {
                    prefabName = item.GetComponent<SceneryItemPrefabDetails>().prefabName,
                    position = item.localPosition,
                    rotation = item.localRotation,
                    title = card.Find("Panel/Title UI/Title").GetComponent<Text>().text,
                    description = card.Find("Panel/Description UI/Description").GetComponent<Text>().text
                });
            }
            await CloudStore.SetAsync("scenery-" + cloudManager.anchorId, JsonUtility.ToJson(data));
            appStateManager.currentOutputMessage = "Saved Scenery data to cloud OK.";
        }

        public async void UIButton_RestoreScenery_Click()
        {
            // Keyed by the current anchor identifier, so restored scenery belongs to the anchor
            // found last.
            string json = await CloudStore.GetAsync("scenery-" + cloudManager.anchorId);
            // When nothing is stored, no items are made, and the message below is still set.
            if (json != null)
            {
                foreach (SceneryItemData data in JsonUtility.FromJson<SceneryData>(json).items)
                {
                    // Local pose is applied, so items sit relative to wherever RestoreAnchorAsync
                    // put the container.
                    GameObject item = SpawnScenery(data.prefabName, data.title, data.description);
                    item.transform.localPosition = data.position;
                    item.transform.localRotation = data.rotation;
                }
            }
            appStateManager.currentOutputMessage = "Restored Scenery data from cloud OK.";
        }

        private GameObject SpawnScenery(string prefabName, string title, string description)
        {
            GameObject prefab = generalConfiguration.GetSceneryPrefab(prefabName);
            GameObject item = Instantiate(prefab, appStateManager.anchoredContainer.transform);
            // Records the name of the prefab actually used, so a fallback saves as "Caution"
            // rather than the name asked for.
            item.GetComponent<SceneryItemPrefabDetails>().prefabName = prefab.name;
            // Instantiate names the copy "AR Card(Clone)", which UIButton_SaveScenery_Click looks
            // for.
            GameObject card = Instantiate(generalConfiguration.arCardPrefab, item.transform);
            card.transform.Find("Panel/Title UI/Title").GetComponent<Text>().text = title;
            card.transform.Find("Panel/Description UI/Description").GetComponent<Text>().text = description;
            return item;
        }
    }
}

/*
 * Keeps the cloud anchor that the scenery hangs on. A local anchor is set in front of the camera;
 * while it is being saved, createProgress follows the session's readiness from 0 to 1, and at 1
 * the anchor goes to the cloud and becomes the last used anchor. Restoring looks up the last used
 * anchor and puts AppStateManager.anchoredContainer at its pose.
 */
using System.Threading.Tasks;
using UnityEngine;
using Microsoft.Azure.SpatialAnchors.Unity;
using Assets.Scripts.Utility.Enum;

namespace Assets.Scripts.Scenes.Common
{
    public class CloudAnchorSessionManager : MonoBehaviour
    {
        public float createProgress;
        /// <summary>The identifier of the cloud anchor in use; scenery is saved under it.</summary>
        public string anchorId;

        private SpatialAnchorManager spatialAnchorManager;
        private AppStateManager appStateManager;
        private bool savingAnchor;

        void Start()
        {
            spatialAnchorManager = FindObjectOfType<SpatialAnchorManager>();
            appStateManager = FindObjectOfType<AppStateManager>();
        }

        void Update()
        {
            if (!savingAnchor) return;
            createProgress = spatialAnchorManager.RecommendedForCreateProgress;
            if (createProgress >= 1)
            {
                savingAnchor = false;
                CreateCloudAnchor();
            }
        }

        public void CreateLocalAnchor()
        {
            Transform camera = Camera.main.transform;
            appStateManager.anchoredContainer.transform.position = camera.position + camera.forward;
            appStateManager.anchoredContainer.transform.rotation = camera.rotation;
        }

        public void SaveAnchor()
        {
            createProgress = 0;
            savingAnchor = true;
        }

        private async void CreateCloudAnchor()
        {
            Transform anchor = appStateManager.anchoredContainer.transform;
            anchorId = await spatialAnchorManager.CreateAnchorAsync(new Pose(anchor.position, anchor.rotation));
            await CloudStore.SetAsync("last-anchor-id", anchorId);
            appStateManager.currentOutputMessage = "Saved cloud anchor OK.  Press 'Place' to add new scenery.";
            appStateManager.currentUIState = UIStateEnum.SceneryButtonsOnly_CreateScenery_SaveSceneryOnly;
        }

        /// <summary>False when the cloud holds no last used anchor.</summary>
        public async Task<bool> RestoreAnchorAsync()
        {
            string lastAnchorId = await CloudStore.GetAsync("last-anchor-id");
            Pose? pose = lastAnchorId == null ? null : await spatialAnchorManager.LocateAnchorAsync(lastAnchorId);
            if (pose == null) return false;
            anchorId = lastAnchorId;
            appStateManager.anchoredContainer.transform.position = pose.Value.position;
            appStateManager.anchoredContainer.transform.rotation = pose.Value.rotation;
            return true;
        }
    }
}

/*
 * Sits beside the AR point cloud. CreateJson writes the cloud's feature points as JSON to the
 * cloud under the anchor's identifier, then saves the scenery with them, which goes through the
 * saving and saved messages.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.ARFoundation;
using Microsoft.Azure.SpatialAnchors.Unity;
using Microsoft.Azure.SpatialAnchors.Unity.Examples;
using Assets.Scripts.Scenes.Common;

public class ARPointCloudParticleVisualizerCustom : MonoBehaviour
{
    [System.Serializable]
    public class PointCloudData
    {
        public List<Vector3> points;
    }

    public async void CreateJson()
    {
        string json = JsonUtility.ToJson(new PointCloudData { points = GetComponent<ARPointCloud>().positions });
        await CloudStore.SetAsync("pointcloud-" + FindObjectOfType<CloudAnchorSessionManager>().anchorId, json);
        FindObjectOfType<UIManagerDemo>().UIButton_SaveScenery_Click();
    }
}

// Plain stand-in for the Azure Spatial Anchors Unity SDK (SpatialAnchorManager) and its cloud,
// which can't be reached here. The session's readiness to create an anchor grows with the
// distance the camera has moved and the AR feature points seen, never with time. The cloud is a
// folder of files, named by the ANCHOR_CLOUD_DIR setting (default: anchor-cloud in the temp folder);
// each call to it answers on the next frame.
using System;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.XR.ARFoundation;

namespace Microsoft.Azure.SpatialAnchors.Unity
{
    public class SpatialAnchorManager : MonoBehaviour
    {
        public bool IsSessionStarted { get; private set; }
        /// <summary>0 to 1: half from 2 metres of camera travel, half from 50 feature points.</summary>
        public float RecommendedForCreateProgress { get; private set; }
        private Vector3 lastCameraPosition;
        private float cameraTravel;

        public async Task StartSessionAsync()
        {
            await Task.Yield();
            IsSessionStarted = true;
            lastCameraPosition = Camera.main.transform.position;
        }

        void Update()
        {
            if (!IsSessionStarted) return;
            Vector3 position = Camera.main.transform.position;
            cameraTravel += Vector3.Distance(position, lastCameraPosition);
            lastCameraPosition = position;
            int featurePoints = FindObjectOfType<ARPointCloud>().positions.Count;
            RecommendedForCreateProgress = Math.Min(1, cameraTravel / 2) / 2 + Math.Min(1, featurePoints / 50f) / 2;
        }

        /// <summary>Saves an anchor at the pose to the cloud and returns its identifier.</summary>
        public async Task<string> CreateAnchorAsync(Pose pose)
        {
            string identifier = Guid.NewGuid().ToString();
            await CloudStore.SetAsync("anchor-" + identifier, JsonUtility.ToJson(pose));
            return identifier;
        }

        /// <summary>The pose of the cloud anchor, or null when the cloud has none by that identifier.</summary>
        public async Task<Pose?> LocateAnchorAsync(string identifier)
        {
            string json = await CloudStore.GetAsync("anchor-" + identifier);
            return json == null ? null : JsonUtility.FromJson<Pose>(json);
        }
    }

    public static class CloudStore
    {
        public static string Folder => Environment.GetEnvironmentVariable("ANCHOR_CLOUD_DIR") ?? Path.Combine(Path.GetTempPath(), "anchor-cloud");

        public static async Task SetAsync(string key, string value)
        {
            await Task.Yield();
            Directory.CreateDirectory(Folder);
            File.WriteAllText(Path.Combine(Folder, key), value);
        }

        /// <summary>The value stored under the key, or null.</summary>
        public static async Task<string> GetAsync(string key)
        {
            await Task.Yield();
            string path = Path.Combine(Folder, key);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }
    }
}

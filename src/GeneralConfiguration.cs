/*
 * Holds the scenery prefabs by name, the "AR Card" prefab that each placed item carries, and the
 * name of the prefab that the next Place spawns.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Scenes.Common
{
    public class GeneralConfiguration : MonoBehaviour
    {
        public List<GameObject> sceneryPrefabs = new List<GameObject>();
        public GameObject arCardPrefab;
        private string currentSpawnPrefabName = "";

        public void SetCurrentSpawnPrefabName(string prefabName) { currentSpawnPrefabName = prefabName; }
        public string GetCurrentSpawnPrefabName() { return currentSpawnPrefabName; }

        /// <summary>
        /// The prefab of that name; the first prefab when none has it, as in the basic demo, which
        /// names none.
        /// </summary>
        public GameObject GetSceneryPrefab(string prefabName)
        {
            return sceneryPrefabs.Find(prefab => prefab.name == prefabName) ?? sceneryPrefabs[0];
        }
    }
}

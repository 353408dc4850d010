/*
 * Marks a placed scenery item and keeps the name of the prefab it was made from, so that saved
 * scenery can be re-created.
 */
using UnityEngine;

public class SceneryItemPrefabDetails : MonoBehaviour
{
    public string prefabName;
}

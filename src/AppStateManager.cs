/*
 * Holds the app's shared state: the UI state, the output message that the scene controllers
 * compare, the cloud anchor state, and the container that the anchor pose is applied to and that
 * holds the placed scenery.
 */
using UnityEngine;
using Assets.Scripts.Utility.Enum;

public class AppStateManager : MonoBehaviour
{
    public UIStateEnum currentUIState = UIStateEnum.StartSessionButtonOnly;
    public string currentOutputMessage = "";
    public CloudAnchorStateEnum currentCloudAnchorState;
    public GameObject anchoredContainer;
}

/*
 * Shows and hides the menu panel and the starting panel that holds a scene's working buttons.
 */
using UnityEngine;

namespace Microsoft.Azure.SpatialAnchors.Unity.Examples.Controllers
{
    public class UIManager : MonoBehaviour
    {
        public GameObject mainPanel;
        public GameObject startingPanel;

        public void MainPanelVisible(bool visible) { mainPanel.SetActive(visible); }
        public void StartingPanelVisible(bool visible) { startingPanel.SetActive(visible); }
    }
}

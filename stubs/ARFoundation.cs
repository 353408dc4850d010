// Plain stand-in for AR Foundation's point cloud (UnityEngine.XR.ARFoundation.ARPointCloud): it
// holds the feature points that the host says the device has seen.
using System.Collections.Generic;

namespace UnityEngine.XR.ARFoundation
{
    public class ARPointCloud : MonoBehaviour
    {
        public List<Vector3> positions = new List<Vector3>();
    }
}

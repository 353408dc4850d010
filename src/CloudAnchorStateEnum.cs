/*
 * What the cloud anchor session is ready for: creating a new local anchor or looking for the
 * saved cloud anchor.
 */
namespace Assets.Scripts.Utility.Enum
{
    public enum CloudAnchorStateEnum
    {
        ReadyToCreateLocalAnchor,
        ReadyToLookForCloudAnchor
    }
}

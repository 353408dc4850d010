/*
 * The UI states that AppStateManager moves through; each name says which buttons show.
 */
namespace Assets.Scripts.Utility.Enum
{
    public enum UIStateEnum
    {
        StartSessionButtonOnly,
        AnchorButtonsOnly_CreateAndRestore,
        AnchorButtonsOnly_SaveAnchorOnly,
        AllButtonsDisabled,
        SceneryButtonsOnly_CreateScenery_SaveSceneryOnly
    }
}

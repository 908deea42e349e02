/*
 * Lists kinds of map media and the two screens a map is drawn for.
 */
namespace FogofDM
{
    public enum MapFileType
    {
        CouldNotDetermine = 000,
        Static = 001,
        Animated = 002
    }
    public enum ScreenType
    {
        DMScreen = 000,
        PlayerScreen = 01
    }
}

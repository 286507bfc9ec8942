/*
 * Horizontal placement for image parts. Left is 0, the enum's default value, so Image leaves it
 * out when serializing.
 */
namespace IntraWeb.IWP.IwpParts
{
    public enum HorizonalAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }
}

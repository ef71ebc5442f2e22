/*
 * Declares LED colour codes and print line kinds, text or image.
 */
namespace QueuingSystemSDK
{
    public enum LedColor
    {
        Red = 0,
        Green = 1,
        Yellow = 2
    }

    public enum PrintLineType
    {
        Text = 0,
        Image=1
    }
}

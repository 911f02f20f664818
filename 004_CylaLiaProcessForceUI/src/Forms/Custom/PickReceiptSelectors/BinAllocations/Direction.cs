/*
 * Same members as the PickOrderSelector Direction but a distinct type, so values must be converted
 * when moving between the two.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.PickReceiptSelectors.BinAllocations
{
    internal enum Direction
    {
        UP,
        DOWN,
        NONE
    }
}

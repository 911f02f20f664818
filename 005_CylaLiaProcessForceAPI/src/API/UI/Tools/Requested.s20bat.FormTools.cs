using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from its caller: the fields the add-on adds to the client's batch number setup screen
    // (label, item code and its link) take the font of a field of the client's own beside them.
    public static partial class FormTools
    {
        /// <summary>
        /// The items take the font size of the reference item (an item without a size of its own shows the
        /// client's font, as fontSize 0); with withHeight also its height. defaultFontSize is the size
        /// they take when the reference has none.
        /// </summary>
        public static void UpdateFontSize(Item[] items, Item reference, bool withHeight, int defaultFontSize)
        {
            int fontSize = reference.FontSize > 0 ? reference.FontSize : defaultFontSize;
            foreach (Item item in items)
            {
                item.FontSize = fontSize;
                if (withHeight)
                    item.Height = reference.Height;
            }
        }
    }
}

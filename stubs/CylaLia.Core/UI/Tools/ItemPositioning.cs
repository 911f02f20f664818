// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Places one form item next to another (the items the add-on adds to the client's own forms).
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public static partial class ItemPositioning
    {
        private const int Gap = 1;

        public static void PositionFirstItemUnderTheSecond(Form form, string firstUID, string secondUID, bool sameLeft = true, bool sameWidth = false)
        {
            PositionFirstItemUnderTheSecond(form.Items.Item(firstUID), form.Items.Item(secondUID), sameLeft, sameWidth);
        }

        public static void PositionFirstItemUnderTheSecond(Item first, Item second, bool sameLeft = true, bool sameWidth = false)
        {
            first.Top = second.Top + second.Height + Gap;
            Align(first, second, sameLeft, sameWidth);
        }

        public static void PositionFirstItemAboveTheSecond(Form form, string firstUID, string secondUID, bool sameLeft = true, bool sameWidth = false)
        {
            Item first = form.Items.Item(firstUID);
            Item second = form.Items.Item(secondUID);
            first.Top = second.Top - first.Height - Gap;
            Align(first, second, sameLeft, sameWidth);
        }

        public static void PositionFirstItemOnRightOfTheSecond(Form form, string firstUID, string secondUID)
        {
            Item first = form.Items.Item(firstUID);
            Item second = form.Items.Item(secondUID);
            first.Top = second.Top;
            first.Left = second.Left + second.Width + Gap;
        }

        private static void Align(Item first, Item second, bool sameLeft, bool sameWidth)
        {
            if (sameLeft) first.Left = second.Left;
            if (sameWidth) first.Width = second.Width;
        }
    }
}

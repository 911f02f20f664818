namespace CylaLia.ProcessForce.UI
{
    /// <summary>Form types, menu and item ids of the add-on's screens that handlers name by constant.</summary>
    internal static class UIConstants
    {
        internal static class FormTypeID
        {
            /// <summary>The scrap reasons screen (UDO DORBEFEN_OSCRS).</summary>
            public const string ScrapReasonCodes = "DORBEFEN_SCReasonCodes";
        }

        internal static class MenuUIDs
        {
            /// <summary>The client's Add mode menu entry.</summary>
            public const string ADD_MODE_MENU_ADD = "1282";

            /// <summary>The client's Find mode menu entry.</summary>
            public const string ADD_MODE_MENU_FIND = "1281";
        }

        internal static class ItemUIDs
        {
            internal static class ScrapReason
            {
                /// <summary>The code field of the scrap reasons screen.</summary>
                public const string CodeItem = "CodBox";
            }
        }
    }
}

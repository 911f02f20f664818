namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        public static partial class ItemDetails
        {
            /// <summary>The key (Code) of the item classification group with the group code given.</summary>
            public static string GetItemClassificationGroupTableCode(string token, string grpCode)
            {
                return CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OICG", "Code", "U_GrpCode", grpCode);
            }

            /// <summary>The key (Code) of the item property with the property code given.</summary>
            public static string GetItemDetailPropertyTableCode(string token, string prpCode)
            {
                return CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OIPR", "Code", "U_PrpCode", prpCode);
            }

            /// <summary>The key (Code) of the item classification with the classification code given.</summary>
            public static string GetItemClassificationTableCode(string token, string clsCode)
            {
                return CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OICL", "Code", "U_ClsCode", clsCode);
            }

            /// <summary>The key (Code) of the item phrase with the phrase code given.</summary>
            public static string GetItemPhraseTableCode(string token, string phCode)
            {
                return CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OIPH", "Code", "U_PhCode", phCode);
            }

            /// <summary>The key (Code) of the item group with the group code given.</summary>
            public static string GetItemGroupTableCode(string token, string grpCode)
            {
                return CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OIGR", "Code", "U_GrpCode", grpCode);
            }

            /// <summary>
            /// The key (Code) of the item text with the text code given (the item text's table,
            /// DORBEFEN_OITX, as the remarks upgrade names it; its code field by the item details'
            /// text lines, U_TxtCode).
            /// </summary>
            public static string GetItemTextTableCode(string token, string txtCode)
            {
                return CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_OITX", "Code", "U_TxtCode", txtCode);
            }
        }
    }
}

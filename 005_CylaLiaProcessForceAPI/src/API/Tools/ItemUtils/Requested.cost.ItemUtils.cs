using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        /// <summary>The warehouse's name (OWHS WhsName); empty when there is no such warehouse.</summary>
        public static string GetWarehouseName(string token, string whsCode)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, "OWHS", "WhsName", "WhsCode", whsCode) ?? string.Empty;
        }

        public static partial class Technology
        {
            /// <summary>The code of the bill of materials of the item's revision, as GetBomCode with the company's token.</summary>
            public static string GetBomCode(string itemCode, string revCode)
            {
                return GetBomCode(string.Empty, itemCode, revCode);
            }
        }
    }
}

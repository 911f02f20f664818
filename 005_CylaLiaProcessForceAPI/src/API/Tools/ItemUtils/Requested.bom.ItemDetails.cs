namespace CylaLia.ProcessForce.API.Tools
{
    public static partial class ItemUtils
    {
        public static partial class ItemDetails
        {
            /// <summary>The key (Code) of the item classification group with the group code given.</summary>
            public static string GetItemClassificationGroupTableCode(string token, string grpCode)
            {
                return CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_ItemClasGrp", "Code", "U_GrpCode", grpCode);
            }
        }
    }
}

using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        /// <summary>Queries on the ingredients' master data.</summary>
        public static partial class IngredientsQueries
        {
            /// <summary>The ingredients' daily values (table DORBEFEN_OIDV): U_Code, U_Name, by code.</summary>
            public static CTRecordset GetIngredientDailyValues(string token)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT \"U_Code\", \"U_Name\" FROM \"@DORBEFEN_OIDV\" ORDER BY \"U_Code\"");
                return rs;
            }
        }
    }
}

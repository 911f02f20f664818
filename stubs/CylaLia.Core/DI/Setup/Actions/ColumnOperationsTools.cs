// Replacement of the maker's framework (CylaLia.Core), written from its callers: changes or removes
// a user field of a table through the DI API's user field metadata object.
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using SAPbobsCOM;

namespace CylaLia.Core.DI.Setup.Actions
{
    public static partial class ColumnOperationsTools
    {
        /// <summary>
        /// Gives the user field U_field of the table a new type, subtype and sizes (0: unchanged).
        /// False when the field is not there or the DI API refuses the change.
        /// </summary>
        public static bool ChangeParameterOfSomeColumn(string token, string table, string field, int type,
            int subType = 0, int size = 0, int editSize = 0)
        {
            UserFieldsMD md = Load(token, table, field);
            if (md == null)
                return false;
            md.Type = (BoFieldTypes)type;
            md.SubType = (BoFldSubTypes)subType;
            if (editSize > 0)
                md.EditSize = editSize;
            else if (size > 0)
                md.EditSize = size;
            return md.Update() == 0;
        }

        /// <summary>Removes the user field U_field from the table; false when it is not there or cannot be removed.</summary>
        public static bool DeleteColumn(string token, string table, string field)
        {
            UserFieldsMD md = Load(token, table, field);
            return md != null && md.Remove() == 0;
        }

        private static UserFieldsMD Load(string token, string table, string field)
        {
            int? id = null;
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery("SELECT \"FieldID\" FROM \"CUFD\" WHERE \"TableID\" = @p0 AND \"AliasID\" = @p1", table, field);
                if (rs.RecordCount > 0)
                    id = System.Convert.ToInt32(rs.Fields.Item(0).Value);
            }
            if (id == null)
                return null;
            var md = (UserFieldsMD)ConnectionHolder.GetCompany(token).GetBusinessObject(BoObjectTypes.oUserFields);
            return md.GetByKey(table, id.Value) ? md : null;
        }
    }
}

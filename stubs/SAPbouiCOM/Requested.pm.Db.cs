// Stand-in for the ERP client's UI API (SAPbouiCOM): as the client does, a combo box bound to a
// user field of a table offers the field's valid values (CUFD/UFD1) when the form gives it none.
namespace SAPbouiCOM
{
    internal static partial class Db
    {
        internal static void LoadFieldValidValues(ComboBox combo)
        {
            var bind = combo.DataBind;
            if (!bind.DataBound || string.IsNullOrEmpty(bind.TableName) || bind.Alias == null || !bind.Alias.StartsWith("U_") || combo.ValidValues.Count > 0)
                return;
            var result = Query("SELECT T1.\"FldValue\", T1.\"Descr\" FROM \"CUFD\" T0 JOIN \"UFD1\" T1 ON T1.\"TableID\" = T0.\"TableID\" AND T1.\"FieldID\" = T0.\"FieldID\" " +
                "WHERE T0.\"TableID\" = @p0 AND T0.\"AliasID\" = @p1 ORDER BY T1.\"IndexID\"", bind.TableName, bind.Alias.Substring(2));
            foreach (var row in result.Rows)
                if (combo.ValidValues.Find(System.Convert.ToString(row[0]), BoSearchKey.psk_ByValue) == null)
                    combo.ValidValues.Add(System.Convert.ToString(row[0]), System.Convert.ToString(row[1]));
        }
    }
}

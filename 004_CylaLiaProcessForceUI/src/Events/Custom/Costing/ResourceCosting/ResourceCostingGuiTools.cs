using CylaLia.Core.DI.Database;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    /// <summary>The resource costing screen's locking of the costs of cost category "000".</summary>
    internal static class ResourceCostingGuiTools
    {
        /// <summary>
        /// Whether the costs of cost category "000" may be changed: the setting "Enable resource
        /// costing update for 000" (U_EnableRCTUpdFor000 of the configuration row with Code "1" of
        /// @DORBEFEN_CONFIG) is "Y".
        /// </summary>
        public static bool IsEditingEnabled(string token = "")
        {
            object value = QueryManager.ExecuteSimpleQuery<object>(token, "@DORBEFEN_CONFIG", "U_EnableRCTUpdFor000", "Code", (object)"1");
            return value != null && value.ToString() == "Y";
        }

        /// <summary>Locks (false) or unlocks (true) the rows of the costs matrix (RctCstMtx).</summary>
        public static void SetCostsMatrix(Form form, bool editable)
        {
            var matrix = (Matrix)form.Items.Item("RctCstMtx").Specific;
            for (int row = 1; row <= matrix.RowCount; row++)
            {
                matrix.CommonSetting.SetRowEditable(row, editable);
            }
        }
    }
}

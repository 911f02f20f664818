/*
 * Makes parts of one form's costing matrix read-only when the costing object has more than four
 * costs: column 2 of the first four rows, and every later row in full.
 */
using System;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using SAPbouiCOM;
using Exception = System.Exception;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    class ResourceCostingTools
    {
        public static void SetCostsMatrix(Form form, IResourceCosting udo)
        {
            if (form.TypeEx == "DORBEFEN_RscCost" && udo != null)
            {
                Matrix matrix = form.Items.Item("RctCstMtx").Specific as Matrix;
                // Nothing is locked when there are four or fewer costs, or more costs than matrix
                // rows.
                if (udo.Costs.Count > 4 && udo.Costs.Count <= matrix.RowCount)
                {
                    for (int i = 1; i <= 4; i++)
                    {
                        matrix.CommonSetting.SetCellEditable(i, 2, false);
                    }
                    for (int i = 5; i <= matrix.RowCount; i++)
                    {
                        matrix.CommonSetting.SetRowEditable(i, false);
                    }
                }
            }
        }
    }
}

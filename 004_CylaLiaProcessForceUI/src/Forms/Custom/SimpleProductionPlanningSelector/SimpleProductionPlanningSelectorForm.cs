/*
 * Fills a selector form's operations matrix from a data table handed over through the static
 * SimpleProductionPlanningDataTransferer, keeping only rows whose oprAsgCol is "N". InitializeForm
 * copies and then clears that shared table. It disables selectBtn when no table was handed over or
 * no row qualifies. It also records the form's UniqueID and a displayed flag on the transferer.
 * The fill method copies the kept rows, trims the unused rows, binds the matrix columns and loads
 * the matrix.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SimpleProductionPlanningSelector
{
    [LoadForm("DORBEFEN_SPPSF", "UI/Forms/Custom/SimpleProductionPlanningSelector/DORBEFEN_SimpleProductionPlanningSelectorForm.xml", new string[] { "sppSelFrm" })]

    partial class SimpleProductionPlanningSelectorForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public SimpleProductionPlanningSelectorForm(SAPbouiCOM.Application application) : base(application) { }

        [PostSharp.Patterns.Diagnostics.Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                if (SimpleProductionPlanningDataTransferer.CurrentDataTable != null)
                {
                    DataTable dataTable = form.DataSources.DataTables.Item("operDt");
                    Matrix matrix = form.Items.Item("operMtx").Specific as Matrix;
                    FillSimpleProductionPlanningSelectorDataTable(SimpleProductionPlanningDataTransferer.CurrentDataTable, ref dataTable, matrix);
                    // Clearing the shared table means a later initialization without a new
                    // handover disables selection.
                    SimpleProductionPlanningDataTransferer.CurrentDataTable = null;

                    // Rows.Count equals the number of kept rows, so this is zero when no operation
                    // qualifies.
                    if (dataTable.Rows.Count == 0) form.Items.Item("selectBtn").Enabled = false;
                }
                else form.Items.Item("selectBtn").Enabled = false;

                // This value and the displayed flag are set whether or not any rows were loaded.
                SimpleProductionPlanningDataTransferer.SelectorModalFormUid = form.UniqueID;

                SimpleProductionPlanningDataTransferer.IsSelectorFormDisplayed = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void FillSimpleProductionPlanningSelectorDataTable(DataTable srcDataTable, ref DataTable destDataTable, Matrix destMatrix)
        {
            destDataTable.Rows.Clear();
            // Pre-sizes to the source row count, the most that can be kept; for example, 5 source
            // rows with 2 marked "N" leave 3 rows to trim.
            destDataTable.Rows.Add(srcDataTable.Rows.Count);

            int counter = 0;

            for (int row = 0; row < srcDataTable.Rows.Count; row++)
            {
                // counter is the next destination index, so the kept rows are packed with no gaps.
                if (srcDataTable.GetValue("oprAsgCol", row).ToString() == "N")
                {
                    // The 1-based display number follows kept rows, not source indexes.
                    destDataTable.SetValue("rowNoCol", counter, counter + 1);
                    // A non-numeric source value throws here, and InitializeForm rethrows it.
                    destDataTable.SetValue("morDcECol", counter, Convert.ToInt32(srcDataTable.GetValue("morDcECol", row)));
                    destDataTable.SetValue("morItCCol", counter, srcDataTable.GetValue("morItCCol", row));
                    destDataTable.SetValue("morStsCol", counter, srcDataTable.GetValue("morStsCol", row));
                    destDataTable.SetValue("oprCodCol", counter, srcDataTable.GetValue("oprCodCol", row));
                    counter++;
                }
            }

            // Rows beyond the kept ones stay unfilled, so they are removed.
            for (int row = destDataTable.Rows.Count - 1; row >= counter; row--)
                destDataTable.Rows.Remove(row);

            destMatrix.Columns.Item("rowNoCol").DataBind.Bind("operDt", "rowNoCol");
            destMatrix.Columns.Item("morDcECol").DataBind.Bind("operDt", "morDcECol");
            destMatrix.Columns.Item("morItCCol").DataBind.Bind("operDt", "morItCCol");
            destMatrix.Columns.Item("morStsCol").DataBind.Bind("operDt", "morStsCol");
            destMatrix.Columns.Item("oprCodCol").DataBind.Bind("operDt", "oprCodCol");

            // Pushes the filled operDt rows into the matrix display after binding.
            destMatrix.LoadFromDataSource();
        }
    }
}

/*
 * Fills the production planning selector from a data table handed over through the shared
 * SimpleProductionPlanningDataTransferer state. It copies only the source rows whose oprAsgCol
 * value is "N" into the form's operations data table, binds the matrix columns to that table and
 * loads them. It then clears the handed-over table so it is used only once. The select button is
 * disabled when no table was handed over or when the filled table has no rows. Finally it
 * publishes the form's unique ID and a displayed flag back to the transferer.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.SimpleProductionPlanningSelector
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.Packages;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using SAPbouiCOM;
    using System;

    [LoadForm("UI/Forms/Custom/SimpleProductionPlanningSelector/DORBEFEN_SimpleProductionPlanningSelectorForm.xml", new string[] { "sppSelFrm" }, LicenceDefinitions.SimpleProductionPlanningLicences)]
    internal partial class SimpleProductionPlanningSelectorForm : AbstractFormInitializer
    {
        public SimpleProductionPlanningSelectorForm(Application application)
            : base(application)
        { }

        public override void InitializeForm(Form form)
        {
            // A null value means no table was handed over.
            if (SimpleProductionPlanningDataTransferer.CurrentDataTable != null)
            {
                var operationsDataTable = form.DataSources.DataTables.Item(DataSources.DataTables.OperationsDataTable);
                var operationsMatrix = form.Items.Item(Controls.OperationsMatrixColumns.Id).Specific as Matrix;

                FillSimpleProductionPlanningSelectorDataTable(SimpleProductionPlanningDataTransferer.CurrentDataTable, ref operationsDataTable, operationsMatrix);

                // If the form opens again without a new hand-over, it takes the else branch and
                // disables the select button.
                SimpleProductionPlanningDataTransferer.CurrentDataTable = null;

                if (operationsDataTable.Rows.Count == 0)
                {
                    form.Items.Item("selectBtn").Enabled = false;
                }
            }
            else
            {
                form.Items.Item("selectBtn").Enabled = false;
            }

            // Both values are set after either branch, so the transferer records this form as the
            // open selector.
            SimpleProductionPlanningDataTransferer.SelectorModalFormUid = form.UniqueID;
            SimpleProductionPlanningDataTransferer.IsSelectorFormDisplayed = true;
        }

        private void FillSimpleProductionPlanningSelectorDataTable(DataTable srcDataTable, ref DataTable destDataTable, Matrix destMatrix)
        {
            // Clearing first removes rows left by an earlier fill.
            destDataTable.Rows.Clear();

            destDataTable.Rows.Add(srcDataTable.Rows.Count);
            // The index advances only for copied rows, so kept rows are packed from index 0 and
            // numbered from 1. For example, source flags N, Y, N give destination rows 0 and 1
            // with row numbers 1 and 2.
            int destDataTableRowIndex = 0;

            for (int i = 0; i < srcDataTable.Rows.Count; i++)
            {
                if (srcDataTable.GetValue("oprAsgCol", i).ToString() == "N")
                {
                    destDataTable.SetValue(DataSources.DataTables.OperationsDataTableColumns.RowNumberColumnId, destDataTableRowIndex, (destDataTableRowIndex + 1));
                    // The DocEntry value is converted to an int; the other values are copied as
                    // returned.
                    destDataTable.SetValue(DataSources.DataTables.OperationsDataTableColumns.MorDocEntryColumnId, destDataTableRowIndex, Convert.ToInt32(srcDataTable.GetValue(DataSources.DataTables.OperationsDataTableColumns.MorDocEntryColumnId, i)));
                    destDataTable.SetValue(DataSources.DataTables.OperationsDataTableColumns.MorItemCodeColumnId, destDataTableRowIndex, srcDataTable.GetValue(DataSources.DataTables.OperationsDataTableColumns.MorItemCodeColumnId, i));
                    destDataTable.SetValue(DataSources.DataTables.OperationsDataTableColumns.MorStatusColumnId, destDataTableRowIndex, srcDataTable.GetValue(DataSources.DataTables.OperationsDataTableColumns.MorStatusColumnId, i));
                    destDataTable.SetValue(DataSources.DataTables.OperationsDataTableColumns.OperationCodeColumnId, destDataTableRowIndex, srcDataTable.GetValue(DataSources.DataTables.OperationsDataTableColumns.OperationCodeColumnId, i));

                    destDataTableRowIndex += 1;
                }
            }

            // Each matrix column is bound to its table column, and LoadFromDataSource then copies
            // the table's rows into the matrix for display.
            destMatrix.Columns.Item("rowNoCol").DataBind.Bind(DataSources.DataTables.OperationsDataTable, DataSources.DataTables.OperationsDataTableColumns.RowNumberColumnId);
            destMatrix.Columns.Item("morDcECol").DataBind.Bind(DataSources.DataTables.OperationsDataTable, DataSources.DataTables.OperationsDataTableColumns.MorDocEntryColumnId);
            destMatrix.Columns.Item("morItCCol").DataBind.Bind(DataSources.DataTables.OperationsDataTable, DataSources.DataTables.OperationsDataTableColumns.MorItemCodeColumnId);
            destMatrix.Columns.Item("morStsCol").DataBind.Bind(DataSources.DataTables.OperationsDataTable, DataSources.DataTables.OperationsDataTableColumns.MorStatusColumnId);
            destMatrix.Columns.Item("oprCodCol").DataBind.Bind(DataSources.DataTables.OperationsDataTable, DataSources.DataTables.OperationsDataTableColumns.OperationCodeColumnId);

            destMatrix.LoadFromDataSource();
        }
    }
}

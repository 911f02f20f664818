/*
 * Prepares the routing form as it loads. Inside a frozen form it sets a linked object type on grid
 * columns, selects a tab, lets a routing document add user fields to the form and to three grids,
 * and shows only the distribution-rule columns whose dimension is active. It then switches to find
 * mode and hands the form to the resizer. A background thread later enlarges the form, if needed,
 * to at least its original XML size. The form is unfrozen and shown whether setup succeeds or
 * fails.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Routing
{
    /// <summary>
    /// Links this initializer to the given form ID, XML layout path and ID array, along with two
    /// licence types.
    /// </summary>
    [SafeLogMethodExecution]
    [LoadForm("DORBEFEN_Routing", "UI/Forms/Custom/Routing/DORBEFEN_RoutingForm.xml", new[] { "DORBEFEN_13" }, LicenceAttribute.RequiredLicenceType.LOAD_ROUTING_CARD, LicenceAttribute.RequiredLicenceType.MANAGE_ROUTING_CARD)]
    internal class RoutingForm : AbstractFormInitializer
    {
        public RoutingForm(Application application) : base(application)
        {
        }

        // Queries the active dimension codes and shows a resource-grid column only if its number
        // in the map below is among them. Example: if the query returns 1 and 3, then U_OcrCode
        // and U_OcrCode3 are shown and U_OcrCode2, U_OcrCode4 and U_OcrCode5 are hidden.
        private void SetDistributionRuleControls(Form form)
        {
            // Keys are dimension numbers and values are grid column IDs; a column that is not
            // listed here is never touched by this method.
            Dictionary<int, string> numberAndColumnIdPair = new Dictionary<int, string>()
            {
                { 1, "U_OcrCode"},
                { 2, "U_OcrCode2"},
                { 3, "U_OcrCode3"},
                { 4, "U_OcrCode4"},
                { 5, "U_OcrCode5"}
            };

            var items = form.Items;
            var rscGrd = items.Item("rtgRscGrd");
            var grid = (rscGrd.Specific as Grid);
            var gridColumns = grid.Columns;
            List<int> activeRule = new List<int>();
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "ODIM";
            qm.SetSimpleResultFields("DimCode");
            qm.SetSimpleWhereFields("DimActive");
            // The query reads DimCode from ODIM, filtered on DimActive with the value "Y". The
            // using block disposes the result set before any grid column is changed.
            using (var resultSet = qm.ExecuteSimpleParameters(string.Empty, "Y"))
            {
                for (int i = 0; i < resultSet.RecordCount; i++)
                {
                    int dimCode = resultSet.Fields.Item("DimCode").Value;
                    activeRule.Add(dimCode);
                    // Advances the cursor; without it, each pass would read the first record
                    // again.
                    resultSet.MoveNext();
                }
            }

            try
            {
                foreach (var numberColumnPair in numberAndColumnIdPair)
                {
                    // Each listed column is set explicitly to true or false, so a column hidden
                    // earlier becomes visible again once its dimension is active.
                    gridColumns.Item(numberColumnPair.Value).Visible = activeRule.Contains(numberColumnPair.Key);
                }
            }
            finally
            {
                // COM wrappers are released in the reverse order they were obtained. Because this
                // is in finally, they are freed even if a column lookup throws.
                Memory.ReleaseComObject(gridColumns);
                Memory.ReleaseComObject(grid);
                Memory.ReleaseComObject(rscGrd);
                Memory.ReleaseComObject(items);
            }
        }

        public override void InitializeForm(Form form)
        {
            var formSource = form;
            try
            {
                // Freezing stops repainting during the many changes below; the finally block
                // unfreezes the form.
                formSource.Freeze(true);
                formSource.ReportType = ReportTypeTools.GetReportType(string.Empty, formSource.TypeEx, "ProcessForce");
                Grid oprGrd = formSource.Items.Item("rtgOPrGrd").Specific as Grid;
                Grid rscGrd = formSource.Items.Item("rtgRscGrd").Specific as Grid;
                Grid prpGrd = formSource.Items.Item("rtgRPrGrd").Specific as Grid;
                var oprPrpCode = oprGrd.Columns.Item("U_PrpCode") as EditTextColumn;
                var oprPrpName = oprGrd.Columns.Item("prpNamCol") as EditTextColumn;
                var rtgRscCode = rscGrd.Columns.Item("U_RscCode") as EditTextColumn;
                var rtgRscName = rscGrd.Columns.Item("rscNamCol") as EditTextColumn;
                var oprRscPrpCode = prpGrd.Columns.Item("U_PrpCode") as EditTextColumn;
                var oprRscPrpName = prpGrd.Columns.Item("prpNamCol") as EditTextColumn;
                var rscGrpCode = rscGrd.Columns.Item("U_MachineCode") as EditTextColumn;
                // All seven code and name columns across the three grids get the same linked
                // object type value.
                oprPrpCode.LinkedObjectType = "4";
                oprPrpName.LinkedObjectType = "4";
                rtgRscCode.LinkedObjectType = "4";
                rtgRscName.LinkedObjectType = "4";
                oprRscPrpCode.LinkedObjectType = "4";
                oprRscPrpName.LinkedObjectType = "4";
                rscGrpCode.LinkedObjectType = "4";
                rtgRscCode.ChooseFromListAlias = "U_RscCode";
                rtgRscCode.ChooseFromListAlias = "U_RscName";
                SelectDefaultFolder(formSource);
                var document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Routing) as IRouting;
                // The form is passed by ref, so the callee may replace the form that formSource
                // refers to for every later step.
                document.InitializeUserFields(ref formSource);
                // Maps each grid item ID to the key that InitializeDataTableUserFields receives
                // for that grid.
                Dictionary<string, string> gridsKeys = new Dictionary<string, string>();
                gridsKeys.Add("rtgRscGrd", "DORBEFEN_RTG3");
                gridsKeys.Add("rtgOPrGrd", "DORBEFEN_RTG2");
                gridsKeys.Add("rtgRPrGrd", "DORBEFEN_RTG4");
                document.InitializeDataTableUserFields(ref formSource, gridsKeys);
                // Runs after the grids' user fields are added, so the distribution-rule columns it
                // shows or hides are in place first.
                SetDistributionRuleControls(formSource);
                SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(document, ref formSource);
                UITools.ShowComboBoxDescriptionForGrid(formSource.Items.Item("rtgOPrGrd").Specific as Grid);
                UITools.ShowComboBoxDescriptionForGrid(formSource.Items.Item("rtgRscGrd").Specific as Grid);
                UITools.ShowComboBoxDescriptionForGrid(formSource.Items.Item("rtgRPrGrd").Specific as Grid);
                UITools.SetExpandTypeToCombobox(formSource, "rtgOprCbx");
                // The form opens in find mode, so the user starts by looking up an existing
                // routing.
                formSource.Mode = BoFormMode.fm_FIND_MODE;
                // Looks up the item-event handler registered for this form type; the `as` cast
                // gives null if that handler is not an ApplicationItemEvent.
                var eventHandler = UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as CylaLia.Core.UI.Events.ApplicationItemEvent;
                var resizer = eventHandler.formresizer;
                resizer.UpdateFromOnLoad(formSource);

                // The resize runs on its own thread, so InitializeForm does not wait for it.
                System.Threading.Thread resizeerThread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        //Delay 10 ms before resize
                        System.Threading.Thread.Sleep(10);
                        formSource.Freeze(true);
                        // Each dimension is kept at no less than its original XML value. Example:
                        // height 400 with originalXmlHeight 500 gives 500, while width 900 with
                        // originalXmlWidth 800 stays 900. The form is never shrunk.
                        int height = formSource.Height < originalXmlHeight ? originalXmlHeight : formSource.Height;
                        int width = formSource.Width < originalXmlWidth ? originalXmlWidth : formSource.Width;
                        formSource.Resize(width, height);
                        formSource.Freeze(false);
                    }
                    catch (Exception)
                    {
                    }
                });

                resizeerThread.Start();
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged, and the finally block still shows and
                // unfreezes the form before the caller receives it.
                throw;
            }
            finally
            {
                // The form is made visible even if setup failed; the exception is passed on to
                // the caller.
                formSource.Visible = true;
                // Balances the Freeze(true) at the start of the try. The resize thread freezes and
                // unfreezes the form separately.
                formSource.Freeze(false);
            }
        }

        // Selects the rtgOprTab folder so that tab is shown first; the `as` cast gives null,
        // making Select throw, if the item is not a Folder.
        private void SelectDefaultFolder(Form form)
        {
            (form.Items.Item("rtgOprTab").Specific as Folder).Select();
        }

        internal class Controls
        {
            internal class OperationsColumns
            {
            }

            internal class OperationPropertiesColumns
            {
            }

            internal class OperationResourcesColumns
            {
            }

            internal class OperationResourcePropertiesColumns
            {
            }
        }

        internal class ChooseFromLists
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }

            internal class DataTables
            {
            }
        }
    }
}

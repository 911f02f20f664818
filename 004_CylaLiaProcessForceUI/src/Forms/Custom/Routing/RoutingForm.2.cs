/*
 * Sets up the routing form once its layout loads. It freezes the form, sets its report type, and
 * links and configures columns of the operations, resource and resource-properties grids. It then
 * initializes user fields on the form and on the grids' data tables, hides dimension columns for
 * inactive dimensions, shows combo descriptions and puts the form in find mode. Finally it
 * registers the form with the resizer and starts a thread that enlarges it to at least its
 * original XML size, and the finally block shows and unfreezes the form even when a step throws.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Dimensions;
using CylaLia.ProcessForce.API.Documents.Routing;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Routing
{
    /// <summary>
    /// Loads the routing form layout for form type DORBEFEN_13; the two licence types are the ones
    /// that unlock it.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Routing/DORBEFEN_RoutingForm.xml", new string[] { "DORBEFEN_13" }, RequiredLicenceType.DORBEFEN_UTILITY, RequiredLicenceType.DORBEFEN_UTILITY_ADVANCED)]
    class RoutingForm : AbstractFormInitializer
    {
        // The application is supplied by the caller and passed to the base class.
        public RoutingForm(SAPbouiCOM.Application application) : base(application)
        { }
        // Follows the same approach as the operation form, but applies it to the rtgRscGrd grid
        // and its U_OcrCode columns.
        private void SetDistributionRuleControls(SAPbouiCOM.Form form)
        {
            // Dimension code 1 maps to U_OcrCode, and codes 2 to 5 map to U_OcrCode2 through
            // U_OcrCode5.
            Dictionary<int, string> ruleNumberToDimColumnName = new Dictionary<int, string>();
            ruleNumberToDimColumnName.Add(1, "U_OcrCode");
            ruleNumberToDimColumnName.Add(2, "U_OcrCode2");
            ruleNumberToDimColumnName.Add(3, "U_OcrCode3");
            ruleNumberToDimColumnName.Add(4, "U_OcrCode4");
            ruleNumberToDimColumnName.Add(5, "U_OcrCode5");
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item resourceItem = items.Item("rtgRscGrd");
            SAPbouiCOM.Grid resourceGrid = resourceItem.Specific as SAPbouiCOM.Grid;
            SAPbouiCOM.GridColumns columns = resourceGrid.Columns;
            List<int> currentRules = new List<int>();
            QueryManager QueryManager = new QueryManager();
            QueryManager.SimpleTableName = "ODIM";
            QueryManager.SetSimpleResultFields(new string[] { "DimCode" });
            QueryManager.SetSimpleWhereFields(new string[] { "DimActive" });
            // Collects the codes of active dimensions from ODIM, one row per loop pass.
            using (CTRecordset CTRecordset = QueryManager.ExecuteSimpleParameters(string.Empty, new object[] { "Y" }))
            {
                for (int i = 0; i < CTRecordset.RecordCount; i++)
                {
                    int dimCode = CTRecordset.Fields.Item("DimCode").Value;

                    currentRules.Add(dimCode);

                    CTRecordset.MoveNext();
                }
            }
            try
            {

                // A column is visible only when its dimension code was returned. With active codes
                // 1 and 2, U_OcrCode and U_OcrCode2 are shown and the other three are hidden.
                foreach (KeyValuePair<int, string> kvp in ruleNumberToDimColumnName)
                {
                    columns.Item(kvp.Value).Visible = currentRules.Contains(kvp.Key);
                }
            }
            finally
            {
                // Released innermost first; this runs even if a column lookup throws.
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(resourceGrid);
                Memory.ReleaseComObject(resourceItem);
                Memory.ReleaseComObject(items);
            }
        }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing suppresses redraws while the many column and field changes below are
                // applied; the finally block unfreezes the form.
                form.Freeze(true);
                // The report type is looked up by the form's TypeEx together with the string
                // ProcessForce.
                form.ReportType = ReportTypeTools.GetReportType(string.Empty, form.TypeEx, "ProcessForce");
                // Each lookup throws if the item or column ID is missing from the XML layout,
                // which stops initialization.
                var operationsGrid = form.Items.Item("rtgOPrGrd").Specific as SAPbouiCOM.Grid;
                var resourceEfficiencyGrid = form.Items.Item("rtgRscGrd").Specific as SAPbouiCOM.Grid;
                var resourcePropertiesGrid = form.Items.Item("rtgRPrGrd").Specific as SAPbouiCOM.Grid;
                var operationPropertiesPropertyCodecol = (operationsGrid.Columns.Item("U_PrpCode") as SAPbouiCOM.EditTextColumn);
                var operationPropertiesPropertyName = (operationsGrid.Columns.Item("prpNamCol") as SAPbouiCOM.EditTextColumn);
                var operationResourcescol = (resourceEfficiencyGrid.Columns.Item("U_RscCode") as SAPbouiCOM.EditTextColumn);
                var operationResourcesName = (resourceEfficiencyGrid.Columns.Item("rscNamCol") as SAPbouiCOM.EditTextColumn);
                var resourcePropertiesPropertyCodecol = (resourcePropertiesGrid.Columns.Item("U_PrpCode") as SAPbouiCOM.EditTextColumn);
                var resourcePropertiesPropertyName = (resourcePropertiesGrid.Columns.Item("prpNamCol") as SAPbouiCOM.EditTextColumn);
                var resourceMachineCol = (resourceEfficiencyGrid.Columns.Item("U_MachineCode") as SAPbouiCOM.EditTextColumn);

                // Every code and name column in the three grids gets the same linked object type.
                operationPropertiesPropertyCodecol.LinkedObjectType = "4";
                operationPropertiesPropertyName.LinkedObjectType = "4";
                operationResourcescol.LinkedObjectType = "4";
                operationResourcesName.LinkedObjectType = "4";
                resourcePropertiesPropertyCodecol.LinkedObjectType = "4";
                resourcePropertiesPropertyName.LinkedObjectType = "4";
                resourceMachineCol.LinkedObjectType = "4";
                operationResourcescol.ChooseFromListAlias = "U_RscCode";
                // This assignment repeats the alias set on the line above, so the
                // choose-from-list writes U_RscCode into the column.
                operationResourcescol.ChooseFromListAlias = "U_RscCode";
                // Opens the form on the rtgOprTab folder.
                this.SelectDefaultFolder(form);
                // One routing document drives user-field setup for both the form and the grids'
                // data tables.
                var _Routing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ORTG) as IRouting;
                UDFInitializator.InitializeUserFields(_Routing, ref form);
                // Maps each grid item ID to the data source name whose user fields are placed into
                // that grid.
                Dictionary<string, string> itemDatasrouceMap = new Dictionary<string, string>();
                itemDatasrouceMap.Add("rtgRscGrd", "DORBEFEN_RTG3");
                itemDatasrouceMap.Add("rtgOPrGrd", "DORBEFEN_RTG2");
                itemDatasrouceMap.Add("rtgRPrGrd", "DORBEFEN_RTG4");
                UDFInitializator.InitializeDataTableUserFields(_Routing, ref form, itemDatasrouceMap);
                // Dimension visibility is applied before the distribution-rule columns are
                // initialized from the routing document.
                SetDistributionRuleControls(form);
                SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(_Routing, ref form);
                // Combo box columns in all three grids display descriptions.
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("rtgOPrGrd").Specific);
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("rtgRscGrd").Specific);
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("rtgRPrGrd").Specific);

                #region setting comboboxes description column
                UITools.SetExpandTypeToCombobox(form, "rtgOprCbx");
                #endregion
                // The form opens ready for searching instead of for adding a record.
                form.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                ((CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as CylaLia.Core.UI.Events.ApplicationItemEvent)).formresizer.UpdateFromOnLoad(form);
                // The resize runs on another thread after a 10 ms delay, and each size is raised
                // to the original XML value if it is smaller. For example, a width of 500 against
                // an originalXmlWidth of 700 becomes 700, while 900 stays 900. Unfreezing after a
                // failed resize happens in the catch, which is itself guarded so that a second
                // failure cannot escape the thread.
                Thread workerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);
                        var heigth = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var with = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(with, heigth);
                        form.Freeze(false);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            form.Freeze(false);
                        }
                        catch (Exception)
                        {
                        }
                    }
                });
                workerThread.Start();
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace; the finally block still runs first.
                throw;
            }
            finally
            {
                // The form is shown and unfrozen whether initialization succeeded or threw.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        // Throws if rtgOprTab is absent; if its Specific is not a folder, the cast yields null and
        // Select then throws.
        private void SelectDefaultFolder(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Folder defaultFolder = form.Items.Item("rtgOprTab").Specific as SAPbouiCOM.Folder;
            defaultFolder.Select();
        }
        // This nested class and the ones below declare no members.
        internal class Controls
        {
            internal class OperationsColumns
            {

            }

            internal class OperationPropertiesColumns
            {

            }

            internal class OperationResourcesColumns { }

            internal class OperationResourcePropertiesColumns { }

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

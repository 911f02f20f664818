/*
 * Saves a per-user Gantt resource-column layout and passes resources chosen in a data-selection
 * list to the Gantt ActiveX control. The save path looks up a settings row by the current user
 * signature and the key "GanttRscColumnConfig". It then either adds a new general-service record
 * with a generated code or loads and updates the existing one. The selection handler builds a
 * scheduling package from the chosen rows' resource codes. It hands the serialized package to the
 * control on a background task and reaches the form through the stored item event.
 */
using System;
using System.Collections.Generic;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System.Threading.Tasks;
using GanttPackage = CylaLia.ProcessForce.Gantt.NEW.Data.Classes;
using CylaLia.Core.UI.Tools.DataSelector;
using SAPbouiCOM;
using CylaLia.ProcessForce.Gantt.NEW.Controls.WinForms;
using CylaLia.Core.UI.EditOrderForm;
using CylaLia.ProcessForce.Gantt;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using Application = SAPbouiCOM.Framework.Application;

namespace CylaLia.ProcessForce.UI.Events.Custom.GanttChart
{
    [EnableEvent("DORBEFEN_GanttChart")]
    internal partial class GanttChartEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Stores columnsConfig verbatim in U_LValue, keeping one record per user signature and
        /// setting key.
        /// </summary>
        private void SaveRscColumnsConfiguration(string columnsConfig)
        {
            var id = new QueryManager()
            {
                SimpleTableName = "@DORBEFEN_OUST"
            };
            id.SetSimpleResultFields("Code");
            id.SetSimpleWhereFields("U_UserSign", "U_Settting");
            string ucode;
            using (var rs = id.ExecuteSimpleParameters("", Core.Connection.ConnectionHolder.Company.UserSignature, "GanttRscColumnConfig"))
            {
                // No matching row leaves ucode empty, which later selects the add path; otherwise
                // the first row's Code is kept.
                if (rs.RecordCount == 0)
                    ucode = string.Empty;
                else
                    ucode = rs.Fields.Item(0).Value;
            }

            SAPbobsCOM.CompanyService companyService = Core.Connection.ConnectionHolder.GetCompany().GetCompanyService();
            SAPbobsCOM.GeneralService productionOrderService = companyService.GetGeneralService("DORBEFEN_USERSETT");
            try
            {

                SAPbobsCOM.GeneralData oProductionData;
                // A new record needs its own Code, generated against the same table that the
                // lookup queried.
                if (string.IsNullOrEmpty(ucode))
                {

                    oProductionData =
                        (SAPbobsCOM.GeneralData)
                            (productionOrderService.GetDataInterface(SAPbobsCOM.GeneralServiceDataInterfaces
                                .gsGeneralData));
                    var cg = new Core.DI.Tools.CodeGenerator("DORBEFEN_OUST");
                    oProductionData.SetProperty("Code", cg.GenerateCode(""));
                }
                else
                {
                    // An existing record is loaded by its Code so that Update rewrites that same
                    // row instead of creating a duplicate.
                    var oParams =
                        productionOrderService.GetDataInterface(SAPbobsCOM.GeneralServiceDataInterfaces
                                .gsGeneralDataParams) as SAPbobsCOM.GeneralDataParams;

                    oParams.SetProperty("Code", ucode);

                    oProductionData = productionOrderService.GetByParams(oParams);

                }
                // These properties are set on both paths, so a new record gets its lookup keys and
                // an existing one gets the new layout.
                oProductionData.SetProperty("U_Settting", "GanttRscColumnConfig");
                oProductionData.SetProperty("U_UserSign", Core.Connection.ConnectionHolder.Company.UserSignature);
                oProductionData.SetProperty("U_LValue", columnsConfig);
                if (string.IsNullOrEmpty(ucode))
                {
                    productionOrderService.Add(oProductionData);
                }
                else
                {
                    productionOrderService.Update(oProductionData);
                }
            }
            finally
            {
                // Runs even when Add or Update throws, so the COM objects are released on failure
                // too.
                Core.DI.Tools.Memory.ReleaseComObject(companyService);
                Core.DI.Tools.Memory.ReleaseComObject(productionOrderService);
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // Only "RscCFL" selections that carry values are handled; any other selection
                // passes through untouched.
                if (evargs.Type == "RscCFL" && evargs.Values != null)
                {
                    // Without a stored item event there is no form to find the Gantt item on, so
                    // the selection is dropped.
                    if(_itemEvent != null)
                    {
                        var package = new CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.SchedulingDataPackage();
                        package.Resources = new List<CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.EResource>();
                        // Each selected row's U_RscCode is cast to string and turned into one
                        // exchange resource, so duplicates in the selection stay duplicates.
                        foreach (var row in evargs.Values)
                        {
                            package.Resources.Add(UI.Forms.Custom.GanttChart.GantDataPreparer.GetRessourceExcchangeByRscCode((string)row.Value["U_RscCode"]) );
                        }
                        SAPbouiCOM.ActiveX GanttView = _itemEvent.CurrentForm.Items.Item("gantt").Specific;
                        GantXControl control = GanttView.Object;
                        // The task is started and not awaited, so this method returns before the
                        // control receives the resources, and exceptions thrown inside the task do
                        // not reach the catch below.
                        Task task = new Task(() =>
                        {
                            control.AddAlternativeResources(package.Serialize());
                        });
                        task.Start();
                    }
                   
                }

               
            }
            catch (Exception)
            {
                // A bare rethrow keeps the original stack trace, so this catch does not change
                // what callers see.
                throw;

            }
        }
    }
}

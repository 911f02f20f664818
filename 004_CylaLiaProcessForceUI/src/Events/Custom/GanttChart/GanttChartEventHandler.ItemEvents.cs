/*
 * Handles events of the Gantt chart form. When the form is activated, it schedules a delayed
 * repaint of the embedded chart control. When item "1" is pressed, it saves on a separate thread
 * and stops the event from going further. The save first stores the user's manufacturing-order
 * column order and the resource column configuration, then the manufacturing orders, taking a
 * high-speed path when a data-layer transaction is already in progress. A static lock object
 * guards the chart's locked flag so that overlapping presses do not run two saves at once.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using Connection = CylaLia.Core.Connection;
using CylaLia.ProcessForce.Gantt.Core.Dependencies;
using CylaLia.ProcessForce.Gantt.Core.Forms.Custom.GanttChartFormManger;
using CylaLia.ProcessForce.Gantt.Core.SharedObjects;
using CylaLia.ProcessForce.Gantt.NEW.Controls.WinForms;
using CylaLia.ProcessForce.Gantt.NEW.Data;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.UI.Events.Custom.GanttChart
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_GanttChart")]
    [Log]
    internal partial class GanttChartEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Hidden forms are not refreshed.
                if (itemEvent.CurrentForm.Visible)
                {
                    RefreshGhant(itemEvent.CurrentForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        private void RefreshGhant(Form frm)
        {
            try
            {
                // The chart is hosted in the ActiveX item with UID "gantt", and its Object is the
                // GantXControl used below.
                var activeX = frm.Items.Item("gantt").Specific as ActiveX;
                GantXControl gantt = activeX.Object;
                // Any exception while locating the control is swallowed by the empty catch, so
                // activation goes on without a repaint.
                var t = new Task(() =>
                {
                    // The short delay lets the activation finish before the chart repaints; the
                    // wait runs on a pool task and the refresh is posted to the control's thread,
                    // so the event handler never waits for it.
                    System.Threading.Thread.Sleep(100);
                    gantt.BeginInvoke(gantt.Refresh);
                });
                t.Start();
            }
            catch
            {
            }
        }
        /// <summary>
        /// This object is static, so one lock is shared by every handler instance and makes the
        /// check-and-set of the chart's locked flag atomic.
        /// </summary>
        private static readonly object saveSync = new object();
        public GanttChartEventHandler()
        {
            // Resize information is loaded once per handler instance, when it is constructed.
            InitializeFormResizeInfo();
        }
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The form definition is loaded from this relative path, so the XML must exist
                // under the working directory.
                formresizer = new FormResizeInfo("UI\\Forms\\Custom\\GanttChartForm\\DORBEFEN_GantChartForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                string uid = FormUID;
                // Only presses of the item with UID "1" start a save; presses of other items fall
                // through untouched.
                if (itemEvent.ItemUID == "1")
                {
                    var frm = itemEvent.CurrentForm;
                    // The save runs on its own thread, so the UI event returns at once instead of
                    // waiting for database work.
                    var t = new Thread(() =>
                                        {
                                            ActiveX activeX = frm.Items.Item("gantt").Specific as ActiveX;
                                            GantXControl gantt = activeX.Object;
                                            // Testing and setting the flag inside the same lock
                                            // means that a second press during a running save sees
                                            // it locked and returns without saving.
                                            lock (saveSync)
                                            {
                                                if (gantt.IsLocked()) { base.SetBubbleEvent(false); return; };
                                                gantt.SetLocked(true);
                                            }

                                            try
                                            {

                                                // save manufacturing orders column order
                                                var morColumns = gantt.GetMORColumnsOrder();
                                                SaveManOrdersColumnOrder(morColumns);

                                                // save column configuration
                                                var rscColumnsConfig = gantt.GetColumnConfigurationString();
                                                // A null configuration is skipped, so the stored
                                                // resource column settings keep their previous
                                                // value.
                                                if (rscColumnsConfig != null)
                                                {
                                                    string jsonRscColumnsConfig = Newtonsoft.Json.JsonConvert.SerializeObject(rscColumnsConfig, Newtonsoft.Json.Formatting.Indented);
                                                    SaveRscColumnsConfiguration(jsonRscColumnsConfig);
                                                }

                                                // The chart returns the data for all manufacturing
                                                // orders, and one of two save routines writes it,
                                                // chosen by the data layer's state.
                                                var data = gantt.SaveAllManufacturingOrders();
                                                if (DataLayer.GetLayerState()== CylaLia.Core.DI.Database.DataLayerState.TransactionInProgress)
                                                    HighSpeedSaveManufacturingOrders(data, uid);
                                                else
                                                    SaveManufacturingOrders(data, uid);
                                            }
                                            catch (Exception ex)
                                            {
                                                // Errors are reported here rather than rethrown,
                                                // because an unhandled exception on a background
                                                // thread would end the process.
                                                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                                            }
                                            finally
                                            {
                                                // The flag is cleared even after a failure, so the
                                                // next press can save again.
                                                gantt.SetLocked(false);
                                            }

                                        });
                    t.Start();
                    // Bubbling is cancelled at once, so the default handling of the press does not
                    // run alongside the threaded save.
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Writes the column order as a comma-separated value in a per-user settings row, adding
        /// the row through the general service if none exists and updating it otherwise.
        /// </summary>
        private void SaveManOrdersColumnOrder(List<int> morColumns)
        {
            #region SaveManuafacturingOrdersColumnsOrder
            // An empty or null list writes nothing and leaves any earlier setting in place.
            if (morColumns != null && morColumns.Count > 0)
            {
                // For example, the columns [3, 1, 2] are stored as "3,1,2".
                string value = string.Join(",", morColumns);

                var manager = new QueryManager();
                manager.SimpleTableName = "@DORBEFEN_OUST";
                manager.SetSimpleResultFields(new string[] { "Code" });
                manager.SetSimpleWhereFields(new string[] { "U_UserSign", "U_Settting" });
                string code;
                // The existing row is looked up by the current user's signature and the setting
                // name "GanttMORColumnOrders".
                using (var params1 = manager.ExecuteSimpleParameters("", Connection.ConnectionHolder.Company.UserSignature, "GanttMORColumnOrders"))
                {
                    // No matching row leaves the code empty, which selects the add path below.
                    if (params1.RecordCount == 0)
                        code = string.Empty;
                    else
                        code = params1.Fields.Item(0).Value;
                }

                CompanyService companyService = Connection.ConnectionHolder.GetCompany().GetCompanyService();
                GeneralService oGeneralService = companyService.GetGeneralService("DORBEFEN_USERSETT");
                try
                {
                    GeneralData oGeneralData;
                    // A new row gets a fresh code from the generator for table DORBEFEN_OUST.
                    if (string.IsNullOrEmpty(code))
                    {
                        oGeneralData = (GeneralData)oGeneralService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralData);
                        CylaLia.Core.DI.Tools.CodeGenerator generator = new CylaLia.Core.DI.Tools.CodeGenerator("DORBEFEN_OUST");
                        oGeneralData.SetProperty("Code", generator.GenerateCode());
                    }
                    else
                    {
                        // An existing row is loaded by its code, so its other fields are kept
                        // while the setting fields are overwritten.
                        GeneralDataParams oGeneralParams = ((GeneralDataParams)(oGeneralService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams)));
                        oGeneralParams.SetProperty("Code", code);
                        oGeneralData = oGeneralService.GetByParams(oGeneralParams);
                    }
                    oGeneralData.SetProperty("U_Settting", "GanttMORColumnOrders");
                    oGeneralData.SetProperty("U_UserSign", Connection.ConnectionHolder.Company.UserSignature);
                    oGeneralData.SetProperty("U_Value", value);
                    // The same empty-code test decides between inserting and updating, matching
                    // the way oGeneralData was obtained.
                    if (string.IsNullOrEmpty(code))
                        oGeneralService.Add(oGeneralData);
                    else
                        oGeneralService.Update(oGeneralData);
                }
                finally
                {
                    // The COM objects are released in finally, so they are freed even when Add,
                    // Update or GetByParams throws.
                    Memory.ReleaseComObject(companyService);
                    Memory.ReleaseComObject(oGeneralService);
                }
            }
            #endregion SaveManuafacturingOrdersColumnsOrder
        }

    }
}

/*
 * Handles events of the SAP Business One form that hosts the ActiveX Gantt control under item
 * "gantt". Activating a visible form refreshes the control on a background task. Pressing item "1"
 * reads the ManOrders column order and the Rsc column configuration from the control, saves both
 * per user through the DORBEFEN_USERSETT general service on a worker thread, and cancels the
 * press. The "AddRes" and "altRes" buttons, and a finished "RscCFL" selection, feed resource data
 * back into the control, partly through per-form values kept in FormDataHolder under the form's
 * UID.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MenuManagement.MenuItems;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Gantt.NEW.Controls.WinForms;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.UI.Forms.Custom.GanttChart;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SAPbobsCOM;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.GanttChart
{
    partial class GanttChartEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Hidden forms are skipped, so the control is only redrawn when the user can actually
            // see it.
            if (itemEvent.CurrentForm.Visible == true)
            {
                RefreshGhant(itemEvent.CurrentForm);
            }

        }

        /// <summary>
        /// Finds the Gantt control and starts a task that waits 100 ms and then calls Refresh, so
        /// the activate event returns before the redraw. The empty catch only covers finding the
        /// item and starting the task; anything thrown inside the task happens after this method
        /// has returned.
        /// </summary>
        private void RefreshGhant(Form frm)
        {
            try
            {
                Item item = frm.Items.Item("gantt");
                ActiveX control = item.Specific;
                GantXControl gantX = control.Object;
                Task task = new Task(new Action(() =>
                {
                    Thread.Sleep(100);
                    gantX.Refresh();
                }));
                task.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The constructor builds the resize information up front, so formresizer is set before the
        /// first event reaches this handler.
        /// </summary>
        public GanttChartEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The path points to the form's XML definition, which FormResizeInfo is given to work
            // out resizing for this form.
            formresizer = new FormResizeInfo("UI\\Forms\\Custom\\GanttChartForm\\DORBEFEN_GantChartForm.xml");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // The form's COM item and the control are read on this thread; only the save runs
                // on a separate thread, so this event handler returns before the save finishes.
                Form frm = itemEvent.CurrentForm;
                Item item = frm.Items.Item("gantt");
                ActiveX control = item.Specific;
                GantXControl gantX = control.Object;
                // Both settings are taken from the control before the thread starts, so the worker
                // only handles plain values and never touches the COM form.
                List<int> morsColumnsOrders = gantX.ManOrdersGantControl.GetManOrdersColumnOrder();
                string rscGanttColumnsConfig = gantX.ManOrdersGantControl.GetRscColumnsConfiguration();
                Thread thread = new Thread(delegate ()
                {
                    try
                    {
                        // The two saves run one after the other: if the column-order save throws,
                        // the Rsc configuration is not saved, and the exception is registered and
                        // shown to the user.
                        SaveManOrdersColumnOrder(morsColumnsOrders);
                        SaveRscColumnsConfiguration(rscGanttColumnsConfig);
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                });
                thread.Start();
                // Setting bubble to false cancels the default handling of item "1". This happens
                // right after the thread starts, whether or not the save later succeeds.
                SetBubbleEvent(false);
            }
        }

        private void SaveManOrdersColumnOrder(List<int> morColumns)
        {
            if (morColumns != null && morColumns.Count > 0)
            {
                string morColumnOrder = string.Join(",", morColumns);
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_OUST";
                qm.SetSimpleResultFields("Code");
                qm.SetSimpleWhereFields("U_UserSign", "U_Settting");
                string userSettingsCode;
                // The lookup filters on the current user signature and the setting name. If a row
                // exists, its Code picks the record to update; if there is none, the code stays
                // empty, which means a new record is added.
                using (CTRecordset Rs = qm.ExecuteSimpleParameters("", ConnectionHolder.Company.UserSignature, "GanttMORColumnOrders"))
                {
                    if (Rs.RecordCount == 0)
                    {
                        userSettingsCode = string.Empty;
                    }
                    else
                    {
                        userSettingsCode = Rs.Fields.Item(0).Value;
                    }

                }
                CompanyService companyService = ConnectionHolder.GetCompany().GetCompanyService();
                GeneralService generalService = companyService.GetGeneralService("DORBEFEN_USERSETT");
                try
                {
                    GeneralData generalData;
                    // A new record gets a Code from CodeGenerator for DORBEFEN_OUST. An existing
                    // record is loaded by its Code, so only the fields set below change.
                    if (string.IsNullOrEmpty(userSettingsCode))
                    {
                        generalData = generalService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralData);
                        CodeGenerator codeGenerator = new CodeGenerator("DORBEFEN_OUST");
                        generalData.SetProperty("Code", codeGenerator.GenerateCode(""));
                    }
                    else
                    {
                        GeneralDataParams generalDataParms = generalService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams) as GeneralDataParams;
                        generalDataParms.SetProperty("Code", userSettingsCode);
                        generalData = generalService.GetByParams(generalDataParms);
                    }
                    generalData.SetProperty("U_Settting", "GanttMORColumnOrders");
                    generalData.SetProperty("U_UserSign", ConnectionHolder.Company.UserSignature);
                    generalData.SetProperty("U_Value", morColumnOrder);
                    // Add or Update is chosen by the same empty-code test as above, so a loaded
                    // record is always updated and a new one is always added.
                    if (string.IsNullOrEmpty(userSettingsCode))
                    {
                        generalService.Add(generalData);
                    }
                    else
                    {
                        generalService.Update(generalData);
                    }
                }
                finally
                {
                    // The finally block releases both COM service objects even when Add, Update or
                    // GetByParams throws.
                    Memory.ReleaseComObject(companyService);
                    Memory.ReleaseComObject(generalService);
                }
            }
        }

        /// <summary>
        /// Works like SaveManOrdersColumnOrder, but under the setting "GanttRscColumnConfig" and
        /// into U_LValue. It has no guard on its input, so a null or empty configuration string is
        /// still written.
        /// </summary>
        private void SaveRscColumnsConfiguration(string columnsConfig)
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OUST";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_UserSign", "U_Settting");
            string userSettingsCode;
            using (CTRecordset Rs = qm.ExecuteSimpleParameters("", ConnectionHolder.Company.UserSignature, "GanttRscColumnConfig"))
            {
                if (Rs.RecordCount == 0)
                {

                    userSettingsCode = string.Empty;
                }
                else
                {

                    userSettingsCode = Rs.Fields.Item(0).Value;
                }

            }
            CompanyService companyService = ConnectionHolder.GetCompany().GetCompanyService();
            GeneralService generalService = companyService.GetGeneralService("DORBEFEN_USERSETT");
            try
            {
                GeneralData generalData;
                if (string.IsNullOrEmpty(userSettingsCode))
                {
                    generalData = generalService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralData);
                    CodeGenerator codeGenerator = new CodeGenerator("DORBEFEN_OUST");
                    generalData.SetProperty("Code", codeGenerator.GenerateCode(""));
                }
                else
                {
                    GeneralDataParams generalDataParms = generalService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams) as GeneralDataParams;
                    generalDataParms.SetProperty("Code", userSettingsCode);
                    generalData = generalService.GetByParams(generalDataParms);
                }
                generalData.SetProperty("U_Settting", "GanttRscColumnConfig");
                generalData.SetProperty("U_UserSign", ConnectionHolder.Company.UserSignature);
                generalData.SetProperty("U_LValue", columnsConfig);
                if (string.IsNullOrEmpty(userSettingsCode))
                {
                    generalService.Add(generalData);
                }
                else
                {
                    generalService.Update(generalData);
                }
            }
            finally
            {
                Memory.ReleaseComObject(companyService);
                Memory.ReleaseComObject(generalService);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "AddRes":
                    {
                        Item item = itemEvent.CurrentForm.Items.Item("7");
                        // The picker on field "7" opens only while menu "15883" is checked.
                        // Otherwise a translated warning is shown in the status bar and bubbling
                        // is set to false.
                        if (ConnectionHolder.Application.Menus.Item("15883").Checked)
                        {
                            EditText res = (item.Specific as EditText);
                            res.ClickPicker();
                        }
                        else
                        {
                            ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"),
                                    SAPbouiCOM.BoMessageTime.bmt_Short,
                                    SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                            SetBubbleEvent(false);
                        }

                        break;
                    }
                case "altRes":
                    {
                        // The "type" value stored for this form picks the branch: "altRes" sends
                        // alternative resources to the control, "Refresh" reloads the scheduling
                        // data, and any other value opens a document form from the stored
                        // "OpenForm" data.
                        string replyType = FormDataHolder.GetResource(FormUID, "type");

                        if (replyType == "altRes")
                        {
                            // The stored dictionary is turned into alternative resources, wrapped
                            // in a SchedulingDataPackage, and handed to the control in serialized
                            // form.
                            var altResData = FormDataHolder.GetResource(FormUID, "altRes") as Dictionary<string, object>;
                            var altResources = GetAlternativeResources(altResData);
                            ActiveX ganttControl = itemEvent.CurrentForm.Items.Item("gantt").Specific;
                            GantXControl gantXControl = ganttControl.Object;

                            SchedulingDataPackage schedulingDataPackage = new SchedulingDataPackage();
                            schedulingDataPackage.AlternativeResources = altResources;
                            gantXControl.SetAltResources(schedulingDataPackage.Serialize());
                        }
                        else if (replyType == "Refresh")
                        {
                            ActiveX ganttControl = itemEvent.CurrentForm.Items.Item("gantt").Specific;
                            GantXControl gantXControl = ganttControl.Object;
                            var schedulingDataPackage = GantDataPreparer.RefreshPackage(FormUID);
                            // "Initialdata" is read before Clear wipes every value kept for this
                            // form, and is put back afterwards, so it is the only entry that
                            // survives the refresh.
                            var initialData = FormDataHolder.GetResource(FormUID, "Initialdata") as List<int>;
                            gantXControl.RefreshResource(schedulingDataPackage.Serialize());
                            FormDataHolder.Clear(FormUID);
                            FormDataHolder.SetResource(FormUID, "Initialdata", initialData);
                        }
                        else
                        {
                            var dataFromInfoForm = FormDataHolder.GetResource(FormUID, "OpenForm") as Dictionary<string, object>;

                            // The keys must match exactly as stored, including "ObjecCode". If a
                            // key is missing the dictionary throws, and if "OpenForm" is not a
                            // Dictionary<string, object>, the as cast gives null and this line
                            // throws.
                            var objectCode = dataFromInfoForm["ObjecCode"].ToString();
                            var docEntry = dataFromInfoForm["DocEntry"].ToString();

                            OpenForm(objectCode, docEntry);
                        }
                        break;
                    }
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // Only selections of type "RscCFL" are handled. If Values is not a SortedList<int,
                // Dictionary<string, object>>, the explicit cast throws, and the catch below
                // rethrows it.
                if (evargs.Type == "RscCFL" && ((System.Collections.Generic.SortedList<int, System.Collections.Generic.Dictionary<string, object>>)(evargs.Values)) != null)
                {
                    // The form is reached through the stored _itemEvent; while it is null, the
                    // selection is ignored.
                    if(_itemEvent != null)
                    {
                        var package = new CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.SchedulingDataPackage();
                        package.Resources = new List<CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.EResource>();
                        // Each selected row's U_RscCode is turned into an EResource, in ascending
                        // key order of the SortedList, and the list goes to the control as one
                        // package.
                        foreach (var row in (System.Collections.Generic.SortedList<int, System.Collections.Generic.Dictionary<string, object>>)evargs.Values)
                        {
                            package.Resources.Add(UI.Forms.Custom.GanttChart.GantDataPreparer.GetRessourceExcchangeByRscCode((string)row.Value["U_RscCode"]) );
                        }
                        SAPbouiCOM.ActiveX GanttView = _itemEvent.CurrentForm.Items.Item("gantt").Specific;
                        GantXControl control = GanttView.Object;
                        // Both serializing the package and calling AddAlternativeResources happen
                        // inside the task, so this handler returns before the control receives the
                        // resources.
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
                // The bare throw rethrows the exception with its original stack trace.
                throw;

            }
        }
    }
}

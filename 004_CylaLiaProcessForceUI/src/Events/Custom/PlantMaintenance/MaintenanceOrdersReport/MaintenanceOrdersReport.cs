/*
 * Handles the item events of the maintenance orders report form. Choosing a main item from the
 * "CFL_MICodes" choose-from-list stores its code and name in user data sources, clears the
 * preventive maintenance schedule filters and reloads the report through
 * MaintenanceOrdersReportForm.LoadMaintenanceOrdersReport. Link presses on the header link or on
 * matrix cells open the related document or master data form. The matrix handler looks up each
 * value in the "MOsRepDt" data table, using the clicked row. HandleEvent limits all of these
 * handlers to forms of type "DORBEFEN_MOReport".
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrdersReport;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrdersReport
{
    [EnableEvent("DORBEFEN_MOReport")]
    class MaintenanceOrdersReport : Core.UI.Events.ApplicationItemEvent
    {
        public MaintenanceOrdersReport()
        {

        }

        /// <summary>
        /// Runs after a choose-from-list closes. In find mode, or when nothing was selected, it
        /// returns before freezing the form, so nothing is changed and nothing is reloaded.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;
            var objs = cflEvent.SelectedObjects;

            if (form.Mode == BoFormMode.fm_FIND_MODE || objs == null || objs.Rows.Count == 0)
                return;

            try
            {
                // The finally block unfreezes the form on every path out of the try, including the
                // early return for an empty code and any exception from the reload.
                form.Freeze(true);
                // Only the main item list writes to the data sources. Any other choose-from-list
                // on this form skips this block but still reloads the report below.
                if (cflEvent.ChooseFromListUID == "CFL_MICodes")
                {
                    var miCode = objs.GetValue("Code", 0).ToString();

                    // An empty code returns inside the try, so the report is not reloaded. The
                    // form is still unfrozen by the finally block.
                    if (string.IsNullOrEmpty(miCode))
                        return;

                    var miName = objs.GetValue("U_Description", 0).ToString();

                    var formDataSources = form.DataSources;
                    var formUserDataSources = formDataSources.UserDataSources;
                    var dsCode = formUserDataSources.Item("MiCode");
                    var dsName = formUserDataSources.Item("MiName");
                    var dsPMSchCode = formUserDataSources.Item("PMSchCode");
                    var dsPMSchLnCode = formUserDataSources.Item("PMSchLnCod");
                    var dsPMSchLnId = formUserDataSources.Item("PMSchLnId");

                    dsCode.ValueEx = miCode;
                    dsName.ValueEx = miName;
                    // Picking a new main item clears the schedule code and schedule line code, and
                    // resets the schedule line id to "0" rather than to an empty string. This
                    // keeps the reload from being filtered by a schedule chosen earlier.
                    dsPMSchCode.ValueEx = dsPMSchLnCode.ValueEx = "";
                    dsPMSchLnId.ValueEx = "0";
                }

                // Reloads the report from the form's current data sources after any accepted
                // choose-from-list selection.
                MaintenanceOrdersReportForm.LoadMaintenanceOrdersReport(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The "MiCodeLnk" item opens the main item master data form only when a code is stored in
        /// "MiCode". Bubbling is never cancelled here, so the press continues after the form opens.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;


            if (itemEvent.ItemUID == "MiCodeLnk")
            {
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var dsCode = userDataSources.Item("MiCode");

                if (!string.IsNullOrEmpty(dsCode.ValueEx))
                    FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", dsCode.ValueEx, ObjectTypes.MainItem);
            }
        }

        #region Event Handlers
        /// <summary>
        /// Each column case reads a value from the "MOsRepDt" data table at the clicked row. If the
        /// value is present, it opens the matching form and calls SetBubbleEvent(false) to cancel
        /// the default link action. If the value is empty, the default action runs. Clicks on other
        /// matrices or columns are ignored.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            if (itemEvent.ItemUID == "MOsRepMtx")
            {
                switch (itemEvent.ColUID)
                {
                    case "MODocNum":
                        {
                            // The order number column opens the document by the value in the
                            // "MODocEntry" field, not by the displayed number.
                            var fieldName = "MODocEntry";
                            // Matrix rows start at 1 and data table rows start at 0, so a click on
                            // row 3 reads data table row 2.
                            var rowIndex = itemEvent.Row - 1;

                            var dataSources = form.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("MOsRepDt");

                            var value = dataTable.GetValue($"{fieldName}", rowIndex).ToString();

                            if (!string.IsNullOrEmpty(value))
                            {
                                FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", value, ObjectTypes.MainOrder);

                                SetBubbleEvent(false);
                            }
                        } break;
                    case "TemplateMO":
                        {
                            var fieldName = "TemplateMO";
                            var rowIndex = itemEvent.Row - 1;

                            var dataSources = form.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("MOsRepDt");

                            var value = dataTable.GetValue($"{fieldName}", rowIndex).ToString();

                            if (!string.IsNullOrEmpty(value))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", value, ObjectTypes.MainOrderTemplate);

                                SetBubbleEvent(false);
                            }
                        } break;
                    case "SrcMONum":
                        {
                            // As with the order number column, the source order column opens the
                            // document using the "SrcMOEntry" field.
                            var fieldName = "SrcMOEntry";
                            var rowIndex = itemEvent.Row - 1;

                            var dataSources = form.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("MOsRepDt");

                            var value = dataTable.GetValue($"{fieldName}", rowIndex).ToString();

                            if (!string.IsNullOrEmpty(value))
                            {
                                FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", value, ObjectTypes.MainOrder);

                                SetBubbleEvent(false);
                            }
                        } break;
                    case "MICode":
                        {
                            var fieldName = "MICode";
                            var rowIndex = itemEvent.Row - 1;

                            var dataSources = form.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("MOsRepDt");

                            var value = dataTable.GetValue($"{fieldName}", rowIndex).ToString();

                            // From here on, values are tested with IsNullOrWhiteSpace, so a value
                            // made only of spaces counts as empty. The cases above use
                            // IsNullOrEmpty and would open a form for such a value.
                            if (!string.IsNullOrWhiteSpace(value))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", value, ObjectTypes.MainItem);

                                SetBubbleEvent(false);
                            }
                        } break;
                    case "MIClasCode":
                    case "MOClasCode":
                        {
                            // The field name matches the clicked column. The value is only checked
                            // for presence: the class form is then loaded without being given the
                            // value.
                            var fieldName = itemEvent.ColUID == "MIClasCode" ? "MIClasCode" : "MOClasCode";
                            var rowIndex = itemEvent.Row - 1;

                            var dataSources = form.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("MOsRepDt");

                            var value = dataTable.GetValue($"{fieldName}", rowIndex).ToString();

                            if (!string.IsNullOrWhiteSpace(value))
                            {
                                Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                                SetBubbleEvent(false);
                            }
                        } break;
                    case "MICatCode":
                    case "MOCatCode":
                        {
                            // The category form is opened the same way as the class form, by form
                            // type only, without the row's value.
                            var fieldName = itemEvent.ColUID == "MICatCode" ? "MICatCode" : "MOCatCode";
                            var rowIndex = itemEvent.Row - 1;

                            var dataSources = form.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("MOsRepDt");

                            var value = dataTable.GetValue($"{fieldName}", rowIndex).ToString();

                            if (!string.IsNullOrWhiteSpace(value))
                            {
                                Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm();

                                SetBubbleEvent(false);
                            }
                        } break;
                    // The EM type column also just loads its form by type once the row has a
                    // value.
                    case "PMSchEMTyp":
                        {
                            var fieldName = "PMSchEMTyp";
                            var rowIndex = itemEvent.Row - 1;

                            var dataSources = form.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("MOsRepDt");

                            var value = dataTable.GetValue($"{fieldName}", rowIndex).ToString();

                            if (!string.IsNullOrWhiteSpace(value))
                            {
                                Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();

                                SetBubbleEvent(false);
                            }
                        } break;
                    case "PMSchedule":
                    case "PMLineCode":
                        {
                            // The schedule column and the schedule line code column both read
                            // "PMSchedule". A click on either one opens the whole preventive
                            // maintenance schedule.
                            var fieldName = "PMSchedule";
                            var rowIndex = itemEvent.Row - 1;

                            var dataSources = form.DataSources;
                            var dataTables = dataSources.DataTables;
                            var dataTable = dataTables.Item("MOsRepDt");

                            var value = dataTable.GetValue($"{fieldName}", rowIndex).ToString();

                            if (!string.IsNullOrWhiteSpace(value))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_OPMS", value, ObjectTypes.PreventiveMaintenanceSchedule);

                                SetBubbleEvent(false);
                            }
                        } break;
                }
            }
        }

        /// <summary>
        /// Handlers in this class run only for the "DORBEFEN_MOReport" form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_MOReport";
        #endregion

    }
}

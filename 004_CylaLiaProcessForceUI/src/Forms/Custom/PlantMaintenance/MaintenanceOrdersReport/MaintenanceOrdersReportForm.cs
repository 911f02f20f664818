/*
 * Builds a report of maintenance orders in the matrix MOsRepMtx, filled from the data table
 * MOsRepDt. InitializeForm fills the combo-box columns first and then runs SetExternalData.
 * SetExternalData takes the values left in the static External fields, clears them, writes them
 * into the form's user data sources and loads the report. LoadMaintenanceOrdersReport reads its
 * filters only from those user data sources. It fills one data-table row per order returned by the
 * query and builds a CommonSetting XML that gives each matrix row its background colour.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using SAPbouiCOM;
using System;
using System.Linq;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrdersReport
{
    [LoadForm("DORBEFEN_MOReport", "UI/Forms/Custom/PlantMaintenance/MaintenanceOrdersReport/MaintenanceOrdersReportForm.xml", new string[] { "DORBEFEN_MOReport" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.Standard)]
    class MaintenanceOrdersReportForm : AbstractFormInitializer
    {
        public MaintenanceOrdersReportForm(Application application) : base(application)
        {
        }
        // The form stays frozen while it is set up. Errors are registered and shown, not rethrown.
        // The finally block makes the form visible and unfreezes it even when setup fails, so a
        // partly set-up form can still open.
        override public void InitializeForm(Form form)
        {
            try
            {

                form.Freeze(true);

                // The combo columns get their valid values before SetExternalData loads any rows.
                SetComboBoxes(form);
                SetExternalData(form);

            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Loads valid values into six combo columns of MOsRepMtx: unit of measure, MO type,
        // status, priority, schedule type and triggered-by. Each column gets its values from its
        // own lookup.
        private void SetComboBoxes(Form form)
        {
            var oItems = form.Items;
            try
            {
                var units = MaintainableItemForm.GetUnitsOfMeasure();
                // The unit keys are turned into strings to build the dictionary passed for the
                // PMSchMUnit column.
                var uomDictionary = units.ToDictionary(x => x.Key.ToString(), x => x.Value);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "MOsRepMtx", "PMSchMUnit", uomDictionary);

                var moTypes = MaintenanceOrderTools.GetMOTypes();
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "MOsRepMtx", "MOType", moTypes);

                var moStatuses = MaintenanceOrderTools.GetMOStatuses();
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "MOsRepMtx", "MOStatus", moStatuses);

                var moPriorities = MaintenanceOrderTools.GetMOPriorities("");
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "MOsRepMtx", "MOPriority", moPriorities);

                var schedTypes = MaintenanceOrderTools.GetPMScheduleTypes();
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "MOsRepMtx", "PMSchType", schedTypes);

                var triggByOpts = MaintenanceOrderTools.GetTriggeredBy();
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "MOsRepMtx", "TriggBy", triggByOpts);
            }
            finally
            {
                Memory.ReleaseComObject(oItems);
            }

        }
        // The static fields are copied to locals and cleared before anything else. An early return
        // or a failed load therefore still leaves them empty, and a later opening of the form does
        // not reuse old values.
        private void SetExternalData(Form form)
        {
            var miCode = ExternalMiCode;
            var miName = ExternalMiName;
            var pmSchCode = ExternalPMScheduleCode;
            var pmSchLnCod = ExternalPMScheduleLineCode;
            var pmSchLnId = ExternalPMScheduleLineId;

            ExternalPMScheduleLineId = ExternalPMScheduleLineCode = ExternalPMScheduleCode =
                ExternalMiName = ExternalMiCode = "";

            // Only the MI code is checked. If it is null or whitespace, the user data sources keep
            // their existing values and no report is loaded.
            if (string.IsNullOrWhiteSpace(miCode))
                return;

            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var uiMiCode = userDataSources.Item("MiCode");
            var uiMiName = userDataSources.Item("MiName");
            var uiSchCode = userDataSources.Item("PMSchCode");
            var uiSchLnCod = userDataSources.Item("PMSchLnCod");
            
            var uiSchLnId = userDataSources.Item("PMSchLnId");

            try
            {

                uiMiCode.ValueEx = miCode;
                uiMiName.ValueEx = miName;
                uiSchCode.ValueEx = pmSchCode;
                uiSchLnCod.ValueEx = pmSchLnCod;
                uiSchLnId.ValueEx = pmSchLnId;
                // The report is loaded only after all five user data sources are set, because
                // LoadMaintenanceOrdersReport reads its filters from them.
                LoadMaintenanceOrdersReport(form);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // COM objects are released in the reverse order they were acquired, whether or not
                // the load succeeded.
                Memory.ReleaseComObject(new object[] { uiSchLnId, uiSchLnCod, uiSchCode, uiMiName, uiMiCode, userDataSources, dataSource });
            }
        }
        // Being public and static, this method can reload the matrix for any form of this type. It
        // needs user data sources MiCode, PMSchCode and PMSchLnId, the data table MOsRepDt and the
        // matrix MOsRepMtx. Exceptions are not caught here, so the caller handles them.
        public static void LoadMaintenanceOrdersReport(Form form)
        {
            form.Freeze(true);
            var oItems = form.Items;
            var oItem = oItems.Item("MOsRepMtx");
            var oMtx = oItem.Specific as Matrix;
            var oCommonSetting = oMtx.CommonSetting;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var dataTables = dataSources.DataTables;
            var oDTable = dataTables.Item("MOsRepDt");
            var oDTRows = oDTable.Rows;
            var uiMiCode = userDataSources.Item("MiCode");
            var uiMiName = userDataSources.Item("MiName");
            var uiSchCode = userDataSources.Item("PMSchCode");
            var uiLastMoId = userDataSources.Item("PMSchLnId");

            // Each Row element added below pairs a 1-based matrix row number with a background
            // colour. The whole XML is applied to the matrix CommonSetting in one call.
            var commonSettingXml = new XElement("CommonSetting");
            var xRows = new XElement("Rows");
            commonSettingXml.Add(xRows);

            
            try
            {

                var mCode = uiMiCode.ValueEx;
                var pmSchCode = uiSchCode.ValueEx;
                int lastMoId = 0;
                // A PMSchLnId that is empty or not a number becomes 0. For example, "12" gives 12
                // and "" gives 0.
                if (!int.TryParse(uiLastMoId.ValueEx, out lastMoId))
                    lastMoId = 0;
               
                // Old rows are cleared on every call. When the MI code is blank, the matrix is
                // therefore reloaded empty.
                oDTRows.Clear();

                if (!string.IsNullOrWhiteSpace(mCode))
                {
                    
                    using (var rs = Query.PlantMaintenanceQueries.GetMaintenanceOrdersForReport("", mCode, pmSchCode, lastMoId))
                    {
                        var rows = rs.RecordCount;
                        for (var row = 0; row < rows; row++)
                        {
                            int moId = rs.Fields.Item("DocEntry").Value;
                            int lastMoEntry = rs.Fields.Item("U_LastMODocEntry").Value;
                            int lastMoNumber = rs.Fields.Item("SourceMODocNum").Value;

                            string schedName = rs.Fields.Item("U_PMSchedule").Value;
                            bool hasScheduleAssignemnt = !string.IsNullOrWhiteSpace(schedName);
                            DateTime triggDate = rs.Fields.Item("U_PmSchTriggerDate").Value;
                            int triggTimeI = rs.Fields.Item("U_PmSchTriggerTime").Value;
                            // Trigger dates on or before 2000-01-01 count as not set. For those
                            // rows, TriggDate and TriggTime are left unset.
                            bool hasTriggerDate = (triggDate.CompareTo(new DateTime(2000, 1, 1)) > 0);
                            // An order is highlighted only when a schedule code is set and the
                            // order's DocEntry equals its U_LastMODocEntry. Such rows get
                            // 0xA3FAC6; every other row gets 0xEFEFEF.
                            bool isCurrentMo = !string.IsNullOrEmpty(pmSchCode) && moId == lastMoEntry;
                            
                            // The XML row number is row+1, while data-table indexes start at 0.
                            // Record 0 therefore becomes matrix row 1.
                            xRows.Add(new XElement("Row",
                                                   new XAttribute("rowNum",         row+1), 
                                                   new XAttribute("backColor",      isCurrentMo ? 0xA3FAC6 : 0xEFEFEF)
                                                   ));

                            // One row is added per record, so index row always exists before the
                            // SetValue calls that use it.
                            oDTable.Rows.Add(1);
                            oDTable.SetValue("RowNo", row, (row + 1));
                            oDTable.SetValue("MODocEntry", row, rs.Fields.Item("DocEntry").Value);
                            oDTable.SetValue("MODocNum", row, rs.Fields.Item("DocNum").Value);
                            oDTable.SetValue("TemplateMO", row, rs.Fields.Item("U_TemplateMO").Value);
                            oDTable.SetValue("MICode", row, rs.Fields.Item("U_MICode").Value);
                            oDTable.SetValue("MIName", row, rs.Fields.Item("U_MIName").Value);
                            oDTable.SetValue("MIClasCode", row, rs.Fields.Item("U_MIClassCode").Value);
                            oDTable.SetValue("MICatCode", row, rs.Fields.Item("U_MICategoryCode").Value);
                            oDTable.SetValue("SrcMOEntry", row, rs.Fields.Item("U_SourceMO").Value); 
                            // A source MO number of 0 or less is shown as an empty string instead
                            // of 0.
                            oDTable.SetValue("SrcMONum", row, (lastMoNumber>0?lastMoNumber.ToString():""));
                            oDTable.SetValue("MIExclude", row, rs.Fields.Item("U_MIExclude").Value);
                            oDTable.SetValue("MOType", row, rs.Fields.Item("U_MOType").Value);
                            oDTable.SetValue("MOStatus", row, rs.Fields.Item("U_MOStatus").Value);
                            oDTable.SetValue("MOPriority", row, rs.Fields.Item("U_MOPriority").Value);
                            oDTable.SetValue("MOClasCode", row, rs.Fields.Item("U_MOClassCode").Value);
                            oDTable.SetValue("MOCatCode", row, rs.Fields.Item("U_MOCategoryCode").Value);
                            
                            oDTable.SetValue("PMSchedule", row, schedName);
                            // The schedule type is filled only when the order has a non-blank
                            // schedule name.
                            oDTable.SetValue("PMSchType", row, hasScheduleAssignemnt ? rs.Fields.Item("U_PmSchType").Value : "");
                            oDTable.SetValue("PMLineCode", row, rs.Fields.Item("U_LineCode").Value);
                            if (hasTriggerDate)
                            {
                                oDTable.SetValue("TriggDate", row, triggDate);
                                // The trigger time is read as hours times 100 plus minutes. For
                                // example, 930 becomes "9:30" and 1405 becomes "14:05".
                                oDTable.SetValue("TriggTime", row, string.Format("{0}:{1:00}", triggTimeI / 100, triggTimeI % 100));
                            }
                            oDTable.SetValue("PMSchEMTyp", row, rs.Fields.Item("U_PmSchEMType").Value);
                            oDTable.SetValue("PMSchMUnit", row, rs.Fields.Item("U_PmSchMeterUnit").Value);
                            oDTable.SetValue("TimeBased", row, rs.Fields.Item("U_PmSchTimeBased").Value);
                            oDTable.SetValue("MeterBased", row, rs.Fields.Item("U_PmSchMeterBased").Value);
                            oDTable.SetValue("TriggBy", row, rs.Fields.Item("U_PmSchTriggeredBy").Value);

                            // The recordset moves to the next record only at the end of the loop,
                            // so every field read in one pass comes from the same record.
                            rs.MoveNext();
                        }
                    }
                }
                
                // The matrix is filled from the data table first. The CommonSetting XML, which
                // refers to rows by number, is applied after that.
                oMtx.LoadFromDataSourceEx(true);
                oCommonSetting.UpdateFromXML(commonSettingXml.ToString());
                
            }
            finally
            {
                // The form is unfrozen and the COM objects are released even if the query or a
                // SetValue call throws.
                form.Freeze(false);
                Memory.ReleaseComObject(new object[] { uiLastMoId, uiSchCode, uiMiName, uiMiCode, oDTRows, oDTable, dataTables, userDataSources, dataSources, oCommonSetting, oMtx, oItem, oItems });
            }

        }
        // These static fields are shared by every instance of the form. SetExternalData reads them
        // once and resets them to empty strings.
        public static string ExternalMiCode = "", ExternalMiName = "",
                             ExternalPMScheduleCode = "", ExternalPMScheduleLineCode = "", ExternalPMScheduleLineId = "";

        internal class Controls
        {
            internal class Header
            {
            }
            internal class MaintenanceOrdersReportMatrix
            {
                internal class Columns
                {
                }
            }
        }
        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                }
            }
            internal class DataTables
            {
                internal class MaintenanceOrdersReport
                {
                    internal class Columns
                    {
                    }
                }
            }
        }
        internal class ChooseFromLists
        {
            internal class Header
            {
            }
        }
    }
}

/*
 * Handles item events for the "DORBEFEN_OBOMTech" form. It switches pane levels when tabs are
 * clicked, looks up codes by a field value, and writes properties picked from a choose-from-list
 * into the bill of materials' routing input/output property rows. The choose-from-list path
 * flushes the form's data tables to DB data sources, loads a document object from the form, edits
 * it, reloads it to the form and rebuilds the property grid for one routing operation key.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.Database.Finders;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Constants;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.Models.ATMProduction;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.CapacityCalendarControl.Helper;
using CylaLia.ProcessForce.Database.UI;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Core.Globalization;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    [ExtremeLogging()]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // "tab_4" and "tab_5" are outer tabs that open a default inner tab: "tab_4" goes
                // to pane 11 with "OBTab1" selected, and "tab_5" goes to pane 8 with "RtTab1"
                // selected. Both return early, so the inner-tab chain below is skipped.
                if (itemEvent.ItemUID == "tab_4")
                {
                    // Freezing stops redraws while the pane level, folder selection and settings
                    // matrix change together.
                    form.Freeze(true);
                    form.PaneLevel = 11;
                    (form.Items.Item("OBTab1").Specific as Folder).Select();
                    form.Settings.MatrixUID = "OBPprpGrp";
                    form.Freeze(false);
                    return;

                }
                else if (itemEvent.ItemUID == "tab_5")
                {
                    form.Freeze(true);
                    try
                    {
                        form.PaneLevel = 8;
                        ((Folder)form.Items.Item("RtTab1").Specific).Select();

                    }
                    finally
                    {
                        form.Freeze(false);

                    }
                    return;
                }

                // Inner tabs map to pane levels: RtTab4 to 7, RtTab1 to 8, RtTab2 to 9, RtTab3 to
                // 10, OBTab1 to 11 and OBTab2 to 12. Any other item leaves the form unchanged.
                if (itemEvent.ItemUID == "RtTab4")
                {
                    form.Freeze(true);
                    form.PaneLevel = 7;
                    form.Settings.Enabled = true;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "RtTab1")
                {
                    form.Freeze(true);
                    form.PaneLevel = 8;
                    form.Settings.Enabled = true;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "RtTab2")
                {
                    form.Freeze(true);
                    form.PaneLevel = 9;
                    form.Settings.MatrixUID = "OperPrpGrd";
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "RtTab3")
                {
                    form.Freeze(true);
                    form.PaneLevel = 10;
                    form.Settings.MatrixUID = "ResPrpGrd";
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "OBTab1")
                {
                    form.Freeze(true);
                    form.PaneLevel = 11;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "OBTab2")
                {
                    form.Freeze(true);
                    form.PaneLevel = 12;
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are shown on the status bar as long-lived errors and are not
                // rethrown.
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events whose FormTypeEx matches this form's type are accepted.
            bool result = itemEvent.FormTypeEx == "DORBEFEN_OBOMTech";
            return result;
        }

        [Log]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

        }

        /// <summary>
        /// Builds a single-table query that selects "Code" where Field equals Value. It returns an
        /// empty string when no row matches, otherwise the "Code" of the current record.
        /// </summary>
        private string GetCodeFor(string tableName, string Field, string Value)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = tableName;
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields(Field);

            using (var rs = qm.ExecuteSimpleParameters("", Value))
            {
                if (rs.RecordCount == 0)
                    return "";
                return rs.Fields.Item("Code").Value;
            }

        }

        private void CFLInputOptutProperty(ChooseFromListEvent cflEvent, DataTable dt)
        {
            IBillOfMaterial io = UdoFactoryClass.CreateDocument("", ObjectTypes.DorbeFenBom);
            Form form = ConnectionHolder.Application.Forms.Item(cflEvent.FormUID);
            // The form's data tables must be saved to their DB data sources before LoadFromForm,
            // or grid edits would be missing from the document.
            SaveAllDataTablesToDbDataSource(form, false);
            (io as UIUDOBean).LoadFromForm(form);

            // The routing, operation and input/output codes of the grid row that opened the list
            // identify which property rows may be changed.
            int currentRow = cflEvent.Row;
            var dtModel = form.DataSources.DataTables.Item("OBPprpDT");
            string rtgName = dtModel.GetValue("U_RtgCode", currentRow);
            int OprID = dtModel.GetValue("U_RtgOprCode", currentRow);
            int IOCODe = dtModel.GetValue("U_IOOprCode", currentRow);
            string e = dtModel.GetValue("U_OprCode", currentRow);
            string selprpcode = dtModel.GetValue("U_PrpCode", currentRow);
            int dtcurrent = 0;
            while (dtcurrent < dt.Rows.Count)
            {
                string prp = dt.GetValue("U_PrpCode", dtcurrent);
                // For the first selection, this matches the row holding the grid's current
                // property code; for later selections, it matches a row with an empty code.
                // Example: with current code X and picks A and B, step 0 replaces X with A and
                // adds a blank row, and step 1 fills that blank with B and adds another. A pick
                // with no matching row is skipped.
                var allInputs = io.RoutingsOperationInputOutputProperties.Where(p => p.U_RtgCode == rtgName && p.U_RtgOprCode == OprID && p.U_IOOprCode == IOCODe && p.U_PrpCode == (dtcurrent == 0 ? selprpcode : string.Empty));
                if (allInputs.Count() > 0)
                {
                    allInputs.First().U_PrpCode = prp;
                    // Appends a blank row with the same keys so the next selection has a row to
                    // fill; one blank row remains after the loop.
                    io.RoutingsOperationInputOutputProperties.Add();
                    io.RoutingsOperationInputOutputProperties.U_IOOprCode = IOCODe;
                    io.RoutingsOperationInputOutputProperties.U_OprCode = e;
                    io.RoutingsOperationInputOutputProperties.U_RtgCode = rtgName;
                    io.RoutingsOperationInputOutputProperties.U_RtgOprCode = OprID;
                    io.RoutingsOperationInputOutputProperties.U_PrpCode = string.Empty;
                }
                dtcurrent++;
            }


            // The grid is emptied and refilled from the DB data source, keeping only rows that
            // match the three keys of the edited operation.
            dtModel.Rows.Clear();
            (io as IUIBillOfMaterial).LoadToFormWithourRefreshingComboBoxes(form);
            var key = new Dictionary<string, string>();
            key.Add("U_RtgCode", rtgName);
            key.Add("U_RtgOprCode", OprID.ToString());
            key.Add("U_IOOprCode", IOCODe.ToString());
            var dbds = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM15");
            DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dtModel, dbds, key);
            // Fills each row's "WordName" column from its "U_WordCode" through GetWordNames.
            DataTableDbDataSourceTools.FillDynamicValuesForDataTable(dtModel, "U_WordCode", "WordName", GetWordNames);
            
        }
    }

}

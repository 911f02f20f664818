/*
 * Handles item presses on the maintenance order template form and opens a data selector over
 * maintenance order template codes. In Add or Update mode, a press in the checklist or route grids
 * writes those grids back into the form's object, and a press in the current materials or tools
 * grid reloads that grid. After that, a press on a data row of the task, route template or route
 * task grid reloads the grids that depend on it. The selector method stores its target in the
 * handler's DataSelectorType and DataSelectorRowNo, fills the static DataSelectorForm settings,
 * and then dispatches the "DataSelector" form.
 */
using System;
using System.Data;
using System.Windows.Forms;

using SAPbouiCOM.Framework;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.UserControls;
using CylaLia.Core.UI.ModalForms;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Drawing;
using CylaLia.Core.UI.Controls.Grid;
using CylaLia.Core.UI.Controls.Grid.CellCollections;

using CylaLia.ProcessForce.UI.Rows.Custom.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.ProcessForce.UI.Rows;
using CylaLia.ProcessForce.UI.Events.Base;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.UserMenu;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.DataBridge;
using CylaLia.ProcessForce.API.Extensions;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    [EnableEvent("DORBEFEN_MainOrdTmp")]
    internal partial class MaintenanceOrderTemplateEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// As on the maintenance order: a press in a grid of lines the template keeps in data tables takes
        /// the grids into the template (Add or Update mode); a task, route template or route task row shows
        /// its checklist, route tasks or route checklist.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is a COM reference, and the finally block releases it on every exit,
            // including the early return below.
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // The grid sync and reloads run only in Add or Update mode, but the row handling
                // further down runs in every mode.
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE || form.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                {
                    switch (itemEvent.ItemUID)
                    {
                        case "CheckMtx":
                        case "RouteTasks":
                        case "RouteCheck":
                            MaintenanceOrderTemplateUITools.UpdateUdoFromVirtualGrids(form);
                            break;
                        case "CurrMat":
                            MaintenanceOrderTemplateUITools.LoadRouteMaterials(form, true);
                            break;
                        case "CurrTools":
                            MaintenanceOrderTemplateUITools.LoadRouteTools(form, true);
                            break;
                    }
                }
                // Rows below 1 are not treated as data rows, so nothing is loaded for them.
                if (itemEvent.Row < 1)
                    return;
                if (itemEvent.ItemUID == "DORBEFEN_MOT1")
                {
                    // Matrix rows count from 1, but LoadChecklist takes a 0-based index, so
                    // pressing row 3 loads entry 2.
                    MaintenanceOrderTemplateUITools.LoadChecklist(form, itemEvent.Row - 1, true);
                }
                else if (itemEvent.ItemUID == "DORBEFEN_MOT6")
                {
                    MaintenanceOrderTemplateUITools.LoadRouteTasks(form, itemEvent.Row - 1, true);
                    // The route checklist is reloaded with -1 rather than a row index, since a
                    // newly chosen route template has no route task picked yet.
                    MaintenanceOrderTemplateUITools.LoadRouteChecklist(form, -1, true);
                }
                else if (itemEvent.ItemUID == "RouteTasks" && itemEvent.ColUID == "RowNo")
                {
                    // Only a press in the RowNo column counts, and the matrix row is mapped to the
                    // object's row by GetRouteTasksUdoRowNumFromRouteTaskMatrix instead of by
                    // subtracting one as above.
                    MaintenanceOrderTemplateUITools.LoadRouteChecklist(form, MaintenanceOrderTemplateUITools.GetRouteTasksUdoRowNumFromRouteTaskMatrix(form, itemEvent.Row), true);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        private void OpenMOTemplatesDataSelector(string formUID, string cflUid, int rowNo, string initialValue)
        {
            try
            {
                // The selector type and row number stay on the handler so the chosen value can
                // later be tied to this lookup and row.
                DataSelectorType = cflUid;
                DataSelectorRowNo = rowNo;
                string ColumnName = "Code";
                // Single quotes are doubled so the value can sit inside an N'...' literal; for
                // example, O'Neil becomes O''Neil.
                string escapedValue = initialValue == null ? null : initialValue.Replace("'", "''");

                bool searchFromGrid = false;
                if (!string.IsNullOrEmpty(initialValue))
                {
                    try
                    {
                        using (CTRecordset recordSet = QueryManager.CreateRecordset(""))
                        {
                            recordSet.DoQuery(
                                string.Format("SELECT COUNT(1) FROM \"@DORBEFEN_OMOT\" WHERE \"{0}\" = N'{1}'",
                                    ColumnName,
                                    escapedValue));
                            if (recordSet.RecordCount > 0)
                            {
                                // The grid is filtered unless exactly one code matches. An exact
                                // existing code gives a count of 1, so all templates are listed
                                // with no search phrase. A partial entry such as "MOT" gives a
                                // count of 0, so the list is narrowed to codes starting with
                                // "MOT".
                                searchFromGrid = (int)recordSet.Fields.Item(0).Value != 1;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                string query = "SELECT \"Code\", \"U_ProblemCode\", \"U_MICode\" FROM \"@DORBEFEN_OMOT\"";
                string where = searchFromGrid && !string.IsNullOrEmpty(initialValue) ? string.Format(" WHERE \"{0}\" LIKE N'{1}%'", ColumnName, escapedValue) : "";
                DataSelectorForm.FormUid = formUID;
                DataSelectorForm.FindByColumnName = ColumnName;
                DataSelectorForm.InitSearchPhrase = searchFromGrid ? initialValue : "";
                DataSelectorForm.DataTable = string.Format("{0}{1}", query, where);
                DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_TemplateCodeDataSelectorTitle");

                DataSelectorForm.GridCaptions = new[]
                {
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_CodeColumn"),
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_ProblemCodeColumn"),
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_MICodeColumn")
                };

                FormDispatcher.Dispatch("DataSelector").LoadForm(null);
            }
            finally
            {
                // The event bubble is cancelled in finally, so the default handling is stopped
                // even if setting up the selector throws.
                this.SetBubbleEvent(false);
            }
        }      
    }
}

/*
 * Applies the record a user picked in a choose-from-list on the template checkpoint form. The
 * handler reads the first selected row and loads the form into a template checkpoint document. It
 * copies the picked values into that document and writes it back to the form. The header pickers
 * set the class, category and code, clearing fields that depend on them and calling
 * ImportFindings. The three template-order pickers set the order template, priority and planned
 * status, either on the header or on the current line of the findings or values rows. Every COM
 * object taken from the event is released in nested finally blocks.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    internal partial class TemplateCheckpointEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after a pick; the choose-from-list UID decides which fields are filled, and an
        /// unknown UID changes nothing before the form is unfrozen and the objects released.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;
            var cfl = itemEvent.CFL_Event;
            var dt = cfl.SelectedObjects;
            try
            {
                // In find mode the form is a search mask, so no values are applied; the outer
                // finally still releases the selection, event and form objects.
                if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_FIND_MODE) return;
                if (dt == null) return;
                var rows = dt.Rows;
                try
                {
                    // An empty selection returns here, and both finally blocks still release rows
                    // first, then the outer objects.
                    if (rows.Count == 0) return;
                    try
                    {
                        // Freezing hides the redraw while the form is rebuilt, and the finally
                        // below unfreezes it even if loading or writing throws.
                        oForm.Freeze(true);
                        // The document starts from the current form contents, so edits made before
                        // the pick survive when it is loaded back with LoadToForm.
                        ITemplateCheckpoint ucf = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TempCheck);
                        (ucf as UIUDOBean).LoadFromForm(oForm);
                        switch (cfl.ChooseFromListUID)
                        {
                            // Choosing a new class clears the category and code.
                            case "CFL_HdrMiClass":
                                // Only row 0 of the selection is read; an empty code leaves the
                                // form as it was.
                                var miClass = dt.GetValue("Code", 0).ToString();
                                if (string.IsNullOrEmpty(miClass)) break;
                                ucf.U_MIClass = miClass;
                                ucf.U_MICategory = "";
                                ucf.U_MICode = "";
                                ucf.UpdateDatasourcesEntryTypeAndUoM();
                                ImportFindings(ucf);
                                (ucf as UIUDOBean).LoadToForm(oForm);
                                // A change on a saved form moves it from OK to update mode so it
                                // can be saved again; add mode is left unchanged.
                                if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE) oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                break;
                            // The category's own class code also overwrites the header class, so
                            // the two stay consistent; the code is not cleared here.
                            case "CFL_HdrMiCategory":
                                var miCategory = dt.GetValue("Code", 0).ToString();
                                if (string.IsNullOrEmpty(miCategory)) break;
                                ucf.U_MICategory = miCategory;
                                ucf.U_MIClass = dt.GetValue("U_ClassCode", 0).ToString();
                                ImportFindings(ucf);
                                (ucf as UIUDOBean).LoadToForm(oForm);
                                if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE) oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                break;
                            // The picked code also supplies the name, class and category from its
                            // record.
                            case "CFL_HdrMiCode":
                                var miCode = dt.GetValue("Code", 0).ToString();
                                if (string.IsNullOrEmpty(miCode)) break;
                                ucf.U_MICode = miCode;
                                ucf.U_MIName = dt.GetValue("U_Description", 0).ToString();
                                ucf.U_MIClass = dt.GetValue("U_MIClass", 0).ToString();
                                ucf.U_MICategory = dt.GetValue("U_MICategory", 0).ToString();
                                ucf.UpdateDatasourcesEntryTypeAndUoM();
                                ImportFindings(ucf);
                                // Only categorical and meter types get extra handling; any other
                                // type just keeps the values set above.
                                switch (ucf.U_Type)
                                {
                                    // The aspect and point type are cleared and their combo boxes
                                    // are refilled with the choices for the new code.
                                    case CheckpointType.Categorical:
                                        ucf.U_Aspect = "";
                                        ucf.U_AspectDescription = "";
                                        ucf.U_PointType = "";
                                        ucf.U_PointTypeDescription = "";
                                        TemplateCheckpointForm.FillAspectPointTypeComboBoxes(oForm, miCode);
                                        break;
                                    // The meter type is cleared, the entry type is reset to user
                                    // entry, and the meter-type combo is refilled for the new
                                    // code.
                                    case CheckpointType.Meter:
                                        ucf.U_MeterType = "";
                                        ucf.DS_EntryType = EntryType.User;
                                        TemplateCheckpointForm.FillEmTypeComboBox(oForm, miCode);
                                        break;
                                }
                                (ucf as UIUDOBean).LoadToForm(oForm);
                                if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE) oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                break;
                            case "CFLTempMainOrders":
                                {
                                    var mMOTemplateNo = dt.GetValue("Code", 0).ToString();
                                    if (string.IsNullOrEmpty(mMOTemplateNo)) break;
                                    // The priority is stored as GetValue returns it, without
                                    // conversion.
                                    var prio = dt.GetValue("U_MOPriority", 0);
                                    ucf.U_TemplateMainOrder = mMOTemplateNo;
                                    ucf.U_MainOrderPriority = prio;
                                    // A newly chosen order template always starts with planned
                                    // status.
                                    ucf.U_MainOrderStatus = MaintenanceOrderStatus.Planned;
                                    (ucf as UIUDOBean).LoadToForm(oForm);
                                    if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE) oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    break;
                                }
                            case "CFLTempMainOrdersFind":
                                {
                                    var mMoTemplateNo = dt.GetValue("Code", 0).ToString();
                                    if (string.IsNullOrEmpty(mMoTemplateNo)) break;
                                    var prio = dt.GetValue("U_MOPriority", 0);
                                    ucf.Findings.SetCurrentLine(itemEvent.Row - 1);
                                    ucf.Findings.U_TemplateMO = mMoTemplateNo;
                                    ucf.Findings.U_MOPriority = prio;
                                    ucf.Findings.U_MOStatus = MaintenanceOrderStatus.Planned;
                                    (ucf as UIUDOBean).LoadToForm(oForm);
                                    if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE) oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    break;
                                }
                            case "CFLTempMainOrdersVal":
                                {
                                    var mMoTemplateNo = dt.GetValue("Code", 0).ToString();
                                    if (string.IsNullOrEmpty(mMoTemplateNo)) break;
                                    var prio = dt.GetValue("U_MOPriority", 0);
                                    ucf.CheckPointValues.SetCurrentLine(itemEvent.Row - 1);
                                    ucf.CheckPointValues.U_TemplateMO = mMoTemplateNo;
                                    ucf.CheckPointValues.U_MOPriority = prio;
                                    ucf.CheckPointValues.U_MOStatus = MaintenanceOrderStatus.Planned;
                                    (ucf as UIUDOBean).LoadToForm(oForm);
                                    if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE) oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    break;
                                }
                        }
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
                finally
                {
                    // The rows collection is released in its own finally, even when an empty
                    // selection returned early.
                    Memory.ReleaseComObject(rows);
                }
            }
            finally
            {
                // These are released on every exit path, including the early returns for find mode
                // and a null selection.
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(cfl);
                Memory.ReleaseComObject(oForm);
            }
        }
    }
}

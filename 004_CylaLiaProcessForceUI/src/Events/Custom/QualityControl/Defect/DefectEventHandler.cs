/*
 * Handles UI events of the "DORBEFEN_Defect" form. Pressing the group link opens the matching
 * defect group record, and an edit to either watched text box refreshes the whole form. A pick
 * from the group choose-from-list copies the chosen group's fields onto the form. Each handler
 * builds an IDefect from the factory, loads it from the form, changes it if needed and loads it
 * back, then releases the COM objects it used in finally blocks.
 */
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    [EnableEvent("DORBEFEN_Defect")]
    class DefectEventHandler : ApplicationItemEvent
    {
        public DefectEventHandler() : base()
        {
            // Only the item UIDs in this list trigger the refresh in OnValidateAfter.
            validatingControls = new List<string>(1);
            validatingControls.Add("defCodTbx");
            validatingControls.Add("defGrCTbx");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "defGrCLnk")
            {
                var oForm = itemEvent.CurrentForm;
                try
                {
                    IDefect defect = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Defect);
                    (defect as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                    // This is set before the lookup, so it holds even when the query throws or
                    // finds no code.
                    SetBubbleEvent(false);
                    // Only a non-empty code found in @DORBEFEN_ODEG opens the group form; an unknown
                    // code does nothing.
                    string defectGroupCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ODEG", "Code", "U_DefGrpCode", defect.U_DefGrpCode);
                    if (!string.IsNullOrEmpty(defectGroupCode))
                        FormOpener.OpenMasterDataForm("DORBEFEN_43", defectGroupCode, ObjectTypes.DefectGroup, false);
                }
                catch (System.Exception ex)
                {
                    // The error is logged and not rethrown; the form is still released in finally.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(oForm);
                }
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Unchanged values and items outside validatingControls fall through, and this path
            // leaves the form unreleased.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IDefect tmp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Defect);
                try
                {
                    // Reading into the bean and writing straight back redraws every field the bean
                    // fills from the new code. Freezing hides this redraw, and finally unfreezes
                    // the form even after an error.
                    form.Freeze(true);
                    (tmp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (tmp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // A failed refresh shows a status bar message and also logs the error.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;
            var lEvent = itemEvent.CFL_Event;
            var dt = lEvent.SelectedObjects;
            try
            {
                if (dt != null)
                {
                    var rows = dt.Rows;
                    // With an empty selection nothing is changed. Otherwise only row 0 is read.
                    if (rows.Count != 0)
                    {
                        try
                        {
                            // Any other choose-from-list UID is ignored, but rows and the other
                            // objects are still released.
                            switch (lEvent.ChooseFromListUID)
                            {
                                case "CFL_GroupCode":
                                    // Loading the current form first keeps the other fields, so
                                    // only the four group fields below are replaced.
                                    IDefect def = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
                                    (def as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                                    def.U_DefGrpCode = dt.GetValue("U_DefGrpCode", 0);
                                    def.DS_DefectGroupName = dt.GetValue("U_DefGrpName", 0);
                                    def.DS_DefectGroupRemarks = dt.GetValue("U_DefGrpRemarks", 0);
                                    def.DS_DefectGroupTableCode = dt.GetValue("Code", 0);
                                    (def as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                                    // A form in add mode stays in add mode. In any other mode it
                                    // switches to update mode so the changed group can be saved.
                                    if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    break;
                            }
                        }
                        finally
                        {
                            // The inner finally releases rows even when the copy throws, before
                            // the outer handler logs the error.
                            Memory.ReleaseComObject(rows);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // These run on every path, including when SelectedObjects is null.
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(lEvent);
                Memory.ReleaseComObject(oForm);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Events are handled only when the form type is exactly "DORBEFEN_Defect".
            return itemEvent.FormTypeEx == "DORBEFEN_Defect";
        }
    }
}

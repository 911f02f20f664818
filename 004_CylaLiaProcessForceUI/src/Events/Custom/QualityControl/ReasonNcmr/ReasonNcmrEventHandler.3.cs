/*
 * Handles SAP Business One item events for the form type "DORBEFEN_ReasonNcmr", since HandleEvent
 * accepts only that form type. Each handler builds a reason document from the factory and fills it
 * from the current form. Pressing the group link opens the matching reason group master data form.
 * Validating either code field rebuilds the form from the document. Picking from the group
 * choose-from-list copies the chosen group's fields into the document. COM objects taken from the
 * event are released in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    class ReasonNcmrEventHandler : ApplicationItemEvent
    {
        public ReasonNcmrEventHandler()
        {
            validatingControls = new List<string>(1);
            // OnValidateAfter refreshes the form only when one of these two item IDs changes.
            validatingControls.Add("rsnCodTbx");
            validatingControls.Add("rsnGrCTbx");
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the group link is handled here; other pressed items keep their default
            // behaviour.
            if (itemEvent.ItemUID == "rsnGrCLnk")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    IReasonNcmr doc = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                    (doc as UIUDOBean).LoadFromForm(form);
                    // Cancels the default link action, so the custom master data form is the only
                    // one opened.
                    SetBubbleEvent(false);
                    // Finds the table Code of the @DORBEFEN_ORSG row whose U_RsnGrpCode equals the
                    // document's group code.
                    string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSG", "Code", "U_RsnGrpCode", doc.U_RsnGrpCode);
                    // An empty result, such as an unknown or blank group code, opens nothing.
                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_45", code, ObjectTypes.ReasonGroup, false);
                    }

                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Unchanged fields and fields outside validatingControls are left alone.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IReasonNcmr doc = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                try
                {
                    // Freezing stops redraws while the form is reloaded; the finally block
                    // unfreezes it even when loading fails.
                    form.Freeze(true);
                    (doc as UIUDOBean).LoadFromForm(form);
                    (doc as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // The user sees the error on the status bar, and it is also registered with
                    // the exception handler.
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
            Form form = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent cflEvn = itemEvent.CFL_Event;
            SAPbouiCOM.DataTable dtCFL = cflEvn.SelectedObjects;
            try
            {
                // A closed or cancelled choose-from-list gives no selected rows, so there is
                // nothing to copy.
                if (dtCFL != null)
                {
                    SAPbouiCOM.DataRows rows = dtCFL.Rows;
                    if (rows.Count > 0)
                    {
                        try
                        {
                            // Selections from any other choose-from-list are ignored.
                            if (cflEvn.ChooseFromListUID == "CFL_GroupCode")
                            {
                                IReasonNcmr doc = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                                (doc as UIUDOBean).LoadFromForm(form);
                                // Only the first selected row (index 0) is read, even if several
                                // rows were chosen.
                                doc.U_RsnGrpCode = dtCFL.GetValue("U_RsnGrpCode", 0);
                                doc.DS_ReasonGroupName = dtCFL.GetValue("U_RsnGrpName", 0);
                                doc.DS_ReasonGroupRemarks = dtCFL.GetValue("U_RsnGrpRemarks", 0);
                                // The group's table Code is kept separately from its U_RsnGrpCode
                                // value.
                                doc.DS_ReasonGroupTableCode = dtCFL.GetValue("Code", 0);
                                (doc as UIUDOBean).LoadToForm(form);
                                // A form in add mode stays in add mode; any other mode becomes
                                // update mode so the new group can be saved.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;

                                }
                            }
                        }
                        finally
                        {
                            // The rows collection is released inside the outer try, before dtCFL
                            // and cflEvn are released.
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
                Memory.ReleaseComObject(dtCFL);
                Memory.ReleaseComObject(cflEvn);
                Memory.ReleaseComObject(form);
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ReasonNcmr";
        }
    }
}

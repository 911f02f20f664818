/*
 * Handles item events on the reason form: the group-code link opens the matching reason group
 * master record, edits to the reason or group code text boxes refresh the form, and picking a
 * group from the choose-from-list copies that group's fields onto the form. Each handler builds a
 * new reason document from the factory and fills it from the form with LoadFromForm, so the form
 * itself carries all state between events. Where a handler writes back, it uses LoadToForm. COM
 * objects taken from the event are released in finally blocks, and exceptions caught inside the
 * try blocks are registered with ExceptionHandler rather than rethrown.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    internal class ReasonNcmrEventHandler : ApplicationItemEvent
    {
        public ReasonNcmrEventHandler()
        {
            // Only these two item IDs trigger the refresh in OnValidateAfter; any other validated
            // item is ignored.
            validatingControls = new List<string>(1);
            validatingControls.Add("rsnCodTbx");
            validatingControls.Add("rsnGrCTbx");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "rsnGrCLnk")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    IReasonNcmr reasonNcmr = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ReasonNcmr);
                    (reasonNcmr as UIUDOBean).LoadFromForm(form);
                    // The default link handling is cancelled before the lookup, so it stays
                    // cancelled even if the query throws or finds nothing.
                    SetBubbleEvent(false);
                    // Looks up the Code column of the group table for the row whose U_RsnGrpCode
                    // equals the group code currently on the form.
                    var existingCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSG", "Code", nameof(reasonNcmr.U_RsnGrpCode), reasonNcmr.U_RsnGrpCode);
                    // When the query returns null or an empty string, no form opens and the click
                    // has no visible effect.
                    if (!string.IsNullOrEmpty(existingCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_45", existingCode, ObjectTypes.DORBEFEN_ORSG, false);
                    }
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // ItemChanged keeps unchanged fields from triggering a reload. The LoadFromForm then
            // LoadToForm round trip rewrites the form from the document bean.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IReasonNcmr reasonNcmr = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ReasonNcmr);
                try
                {
                    // Freezing stops the form from redrawing while it is rewritten. The finally
                    // block unfreezes it even if loading fails.
                    form.Freeze(true);
                    (reasonNcmr as UIUDOBean).LoadFromForm(form);
                    (reasonNcmr as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            DataTable dataTable = cflEvent.SelectedObjects;
            try
            {
                if (dataTable != null)
                {
                    var oRows = dataTable.Rows;
                    if (oRows.Count > 0)
                    {
                        try
                        {
                            // Selections from any other choose-from-list are skipped, but their
                            // COM objects are still released.
                            if (cflEvent.ChooseFromListUID == "CFL_GroupCode")
                            {
                                IReasonNcmr reasonNcmr = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ReasonNcmr);
                                (reasonNcmr as UIUDOBean).LoadFromForm(form);
                                // Only row 0 is read, so when several rows are selected, every row
                                // after the first is ignored.
                                reasonNcmr.U_RsnGrpCode = dataTable.GetValue("U_RsnGrpCode", 0);
                                reasonNcmr.DS_ReasonGroupName = dataTable.GetValue("U_RsnGrpName", 0);
                                reasonNcmr.DS_ReasonGroupRemarks = dataTable.GetValue("U_RsnGrpRemarks", 0);
                                reasonNcmr.DS_ReasonGroupTableCode = dataTable.GetValue("Code", 0);
                                (reasonNcmr as UIUDOBean).LoadToForm(form);
                                // A form in add mode stays in add mode. Any other mode is switched
                                // to update mode so the copied group fields can be saved.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        finally
                        {
                            // Releases the rows even if reading a value or writing to the form
                            // throws. The outer catch then registers the error.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oRows);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cflEvent);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms whose FormTypeEx is exactly the reason form type.
            return itemEvent.FormTypeEx == "DORBEFEN_ReasonNcmr";
        }
    }
}

/*
 * Handles item events on the reason NCMR form: opening the linked reason group, refreshing the
 * form after edits to its code fields, and filling reason group fields from a choose-from-list
 * pick. Each handler builds an IReasonNcmr document from the factory and copies the form's current
 * values into it with LoadFromForm. Where values change, the handler writes them back with
 * LoadToForm. Errors go to ExceptionHandler.RegisterError instead of propagating, and the COM
 * objects taken from the event are released in finally blocks. HandleEvent accepts only forms of
 * type DORBEFEN_ReasonNcmr.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    internal class ReasonNcmrEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Lists the item UIDs whose edits trigger the round-trip refresh in OnValidateAfter;
        /// validations on any other item are ignored there.
        /// </summary>
        public ReasonNcmrEventHandler()
        {
            validatingControls = new List<string>(1);

            validatingControls.Add("rsnCodTbx");
            validatingControls.Add("rsnGrCTbx");
        }

        [Log]
        public override void OnItemPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
            // Only the reason group link button is intercepted; presses on other items pass
            // through unchanged.
            if (itemEvent.ItemUID == "rsnGrCLnk")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                try
                {
                    IReasonNcmr rsgDoc = UdoFactoryClass.CreateDocument("", ObjectTypes.Quality_ReasonNcmr);

                    (rsgDoc as UIUDOBean).LoadFromForm(form);

                    // Disabling the bubble stops the form's default link action, so only the form
                    // opened below appears. It is set before the lookup, so a failed or empty
                    // query still suppresses the default.
                    SetBubbleEvent(false);

                    // Maps the group code held on the form to the Code key of @DORBEFEN_ORSG,
                    // which is the key the master data form is opened by.
                    string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORSG", "Code", "U_RsnGrpCode", rsgDoc.U_RsnGrpCode);

                    // When no row matches, nothing opens and the press stays suppressed.
                    if (!string.IsNullOrEmpty(code))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_45", code, ObjectTypes.Quality_ReasonGroup, false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Released in finally so the COM reference is freed even when loading or the
                    // query throws.
                    Memory.ReleaseComObject(form);
                }
            }
        }

        [Log]
        public override void OnValidateAfter(String FormUID, ref PItemEvent itemEvent)
        {
            // ItemChanged skips validations where the value was left as it was.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;

                // Created outside the try, so an exception here is not caught by this handler and
                // the form is not released.
                IReasonNcmr reasonResources = UdoFactoryClass.CreateDocument("", ObjectTypes.Quality_ReasonNcmr);

                try
                {
                    // Freezing hides the redraw while values go out and back in. The finally block
                    // unfreezes even after an error, so the form is never left frozen.
                    form.Freeze(true);
                    (reasonResources as UIUDOBean).LoadFromForm(form);

                    (reasonResources as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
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

        [Log]
        public override void OnChooseFromListAfter(String FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;

            DataTable dt = cflEvent.SelectedObjects;

            try
            {
                // A list closed without a pick leaves no selection; then nothing changes, but the
                // COM objects are still released.
                if (dt != null)
                {
                    DataRows rows = dt.Rows;

                    if (rows.Count > 0)
                    {
                        try
                        {
                            // Only the group code list is handled; other lists on this form have
                            // no effect here.
                            if (cflEvent.ChooseFromListUID == "CFL_GroupCode")
                            {
                                IReasonNcmr rsnDoc = UdoFactoryClass.CreateDocument("", ObjectTypes.Quality_ReasonNcmr);

                                (rsnDoc as UIUDOBean).LoadFromForm(form);

                                // Only row 0 of the selection is read, so if two groups are
                                // picked, the fields come from the first.
                                rsnDoc.U_RsnGrpCode = dt.GetValue("U_RsnGrpCode", 0);
                                rsnDoc.DS_ReasonGroupName = dt.GetValue("U_RsnGrpName", 0);
                                rsnDoc.DS_ReasonGroupRemarks = dt.GetValue("U_RsnGrpRemarks", 0);
                                // Keeps the table's Code key, the same column the link button
                                // resolves from the group code.
                                rsnDoc.DS_ReasonGroupTableCode = dt.GetValue("Code", 0);

                                (rsnDoc as UIUDOBean).LoadToForm(form);

                                // Filling a lookup in an existing record must flag the form as
                                // modified so it can be saved. Add and find modes are left alone so
                                // a new record or a search is not switched to update.
                                if (form.Mode != BoFormMode.fm_ADD_MODE && form.Mode != BoFormMode.fm_FIND_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(rows);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Matches on FormTypeEx, the form type string, so every open instance of this form
            // qualifies.
            bool isHandled = itemEvent.FormTypeEx == "DORBEFEN_ReasonNcmr";

            return isHandled;
        }
    }
}

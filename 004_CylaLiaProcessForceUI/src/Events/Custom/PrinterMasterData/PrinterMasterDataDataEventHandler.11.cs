/*
 * Validates printer master data forms before add, update and delete, and refreshes the form after
 * a record loads. Each handler asks the factory for a printer master data object, fills it from
 * the form, then runs a check. If a check fails or throws, the handler shows a status bar error
 * and calls SetBubbleEvent(false). The update pair shares tempForm and tempUdo: the before handler
 * sets them and the after handler reads them. HandleEvent limits all of this to one form type.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using CylaLia.ProcessForce.API.MasterData;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using BoFormMode = SAPbouiCOM.BoFormMode;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    [Log()]
    partial class PrinterMasterDataDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public PrinterMasterDataDataEventHandler()
        { }

        /// <summary>
        /// Runs before a new record is saved. If the form's values fail the object's add check, the
        /// add is stopped.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen while it is read and written, and the finally block unfreezes
                // it even when an exception is thrown.
                form.Freeze(true);
                // A fresh object is built on each call, so no state is kept between adds. If the
                // factory result is not an IPrinterMasterData, pf is null and the next line throws
                // into the catch.
                var pf = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.pf_PrinterMasterData) as
                        IPrinterMasterData;
                (pf as UIUDOBean).LoadFromForm(form);

                // LoadToFormBeforeAdd returns false to reject the add, and the object's
                // ErrorDescription then holds the reason shown to the user.
                if (!(pf as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
                                                                          pf.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                // Any exception during the check also blocks the add rather than letting an
                // unchecked record through.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        { }

        /// <summary>
        /// Unlike add and delete, this handler keeps the form and object in fields so that
        /// OnFormDataUpdateAfter can reuse the same instance.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These assignments must happen before any step that can throw. Otherwise the
                // after handler would run with stale or null values.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.pf_PrinterMasterData) as
                        IPrinterMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result vetoes the update. tempUdo is still kept and may be read by the
                // after handler.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                                                                          tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Writes the object prepared in OnFormDataUpdateBefore back to the same form. If tempUdo
        /// is null, the resulting exception is caught and reported as an update error.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }
        /// <summary>
        /// Blocks deletion when the record loaded from the form reports that it cannot be deleted.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var pf = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.pf_PrinterMasterData) as
                        IPrinterMasterData;
                (pf as UIUDOBean).LoadFromForm(form);

                // CanDelete fills ErrorDescription with the reason when it returns false.
                if (!pf.CanDelete())
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                                                                          pf.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// After a record is loaded, its values pass through the object once so the object can
        /// shape what the form shows.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var pf = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.pf_PrinterMasterData) as
                        IPrinterMasterData;
                (pf as UIUDOBean).LoadFromForm(form);

                (pf as UIUDOBean).LoadToForm(form);
                // Setting OK mode after writing values back marks the loaded record as unchanged.
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only the form type DORBEFEN_PrintMstData is handled. Events from every other form pass
        /// through untouched.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The match is an exact, case-sensitive string comparison on the form's type.
            bool isSet = businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
            return isSet;
        }

    }
}

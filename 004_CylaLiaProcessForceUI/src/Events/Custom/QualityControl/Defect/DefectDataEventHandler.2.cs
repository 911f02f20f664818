/*
 * Handles data events for the form type DORBEFEN_Defect by mapping each add, update, delete and
 * load onto a defect document built by the UDO factory. Most handlers take the current form from
 * the event info, build a fresh document, and fill it from the form with LoadFromForm. The
 * document then either writes values back to the form or decides whether the action may go on.
 * Before-events cancel the action by setting the bubble event to false with a translated message,
 * while after-events only show errors on the status bar. The update pair shares the form and
 * document through instance fields, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;
using CylaLia.ProcessForce.API.Interfaces;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    /// <summary>
    /// The attribute and HandleEvent both use the same form type string, so a change to one needs
    /// the same change to the other.
    /// </summary>
    [EnableEvent("DORBEFEN_Defect")]
    class DefectDataEventHandler : ApplicationDataEvent
    {
        public DefectDataEventHandler()
        {
        }
        /// <summary>
        /// Builds a defect from the form's current values and lets LoadToFormBeforeAdd prepare the
        /// form; a false result cancels the add, with the document's own ErrorDescription in the
        /// message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // The finally block unfreezes and releases the form in every case, whether the
                // bubble event was cancelled or an exception was caught.
                tempForm.Freeze(true);
                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForceDefectType);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception both cancels the add and is passed to
                // ExceptionHandler.RegisterError, so the user gets the translated message and the
                // error is registered.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }

        }

        /// <summary>
        /// Runs after a successful add and empties the four user data sources, so values entered
        /// for the added record do not stay on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            DataSources mySources = tempForm.DataSources;
            UserDataSources myUserSources = mySources.UserDataSources;

            UserDataSource GroupCode = myUserSources.Item("DfGrCodDs");
            UserDataSource GroupName = myUserSources.Item("DfGrNamDs");
            UserDataSource GroupRemark = myUserSources.Item("DfGrRmkDs");
            UserDataSource GroupUse = myUserSources.Item("DfUseDs");

            // There is no catch here, so an exception while clearing goes to the caller, but the
            // finally block still unfreezes the form and releases all seven COM objects.
            try
            {
                tempForm.Freeze(true);

                GroupCode.ValueEx = "";
                GroupName.ValueEx = "";
                GroupRemark.ValueEx = "";
                GroupUse.ValueEx = "";
            }
            finally
            {
                tempForm.Freeze(false);
                // Objects are released in the reverse order they were fetched, each child before
                // the collection it came from, with the form last.
                Memory.ReleaseComObject(GroupUse);
                Memory.ReleaseComObject(GroupRemark);
                Memory.ReleaseComObject(GroupName);
                Memory.ReleaseComObject(GroupCode);
                Memory.ReleaseComObject(myUserSources);
                Memory.ReleaseComObject(mySources);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, the form and document are kept in fields so
                // OnFormDataUpdateAfter can reuse them. The form is not frozen here, and is
                // released here only when the update is cancelled; otherwise the after-update
                // handler still uses it.
                tempForm = businessObjectInfo.CurrentForm;
                // The document stored in this field is the one that OnFormDataUpdateAfter later
                // writes back to the form with LoadToForm.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForceDefectType);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The form is released on an exception as well as on a false result, so only the
                // successful path leaves it for the after-update handler.
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// These fields are set by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter, and
        /// are not cleared after use.
        /// </summary>
        IDefect tempUdo;
        Form tempForm;
        /// <summary>
        /// Writes the document prepared before the update back to the form. Errors are reported on
        /// the status bar instead of cancelling anything.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezes the form in both the success and error paths; the finally block only
                // releases the form, so both branches must keep this call.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases the shared form field whether LoadToForm succeeded or threw.
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForceDefectType);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // When CanDelete is false, the delete is cancelled with a fixed message and the
                // return skips the clearing; the outer finally still unfreezes and releases the
                // form.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }

                DataSources mySources = tempForm.DataSources;
                UserDataSources myUserSources = mySources.UserDataSources;

                UserDataSource GroupCode = myUserSources.Item("DfGrCodDs");
                UserDataSource GroupName = myUserSources.Item("DfGrNamDs");
                UserDataSource GroupRemark = myUserSources.Item("DfGrRmkDs");
                UserDataSource GroupUse = myUserSources.Item("DfUseDs");

                // Clears the four user data sources before the delete goes ahead. The inner
                // finally releases them and their collections, leaving the form to the outer
                // finally.
                try
                {
                    GroupCode.ValueEx = "";
                    GroupName.ValueEx = "";
                    GroupRemark.ValueEx = "";
                    GroupUse.ValueEx = "";
                }
                finally
                {
                    Memory.ReleaseComObject(GroupUse);
                    Memory.ReleaseComObject(GroupRemark);
                    Memory.ReleaseComObject(GroupName);
                    Memory.ReleaseComObject(GroupCode);
                    Memory.ReleaseComObject(myUserSources);
                    Memory.ReleaseComObject(mySources);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a record loads, the document reads the form and LoadToFormAfterLoad writes its
        /// values back. Errors only go to the status bar.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ProcessForceDefectType);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);

                // Forces OK mode so the just-loaded record is not shown as modified after the
                // writes above; a form in view mode keeps that mode.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE) { tempForm.Mode = BoFormMode.fm_OK_MODE; }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive comparison, so any other form type, including one
            // differing only in case, is not handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Defect";
        }
    }
}

/*
 * Handles the data events of forms whose FormTypeEx is "DORBEFEN_Inspector". Each event builds an
 * Inspector document from the form through UdoFactoryClass and LoadFromForm. Before add and
 * update, the document validates and writes back to the form, and a failure cancels the event
 * through SetBubbleEvent with a translated message. Update is split across two events:
 * OnFormDataUpdateBefore stores the form and document in the tempForm and tempUdo fields, and
 * OnFormDataUpdateAfter reuses and then releases them, so the Before handler must run first. After
 * an add and before a delete, seven user data sources are cleared.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using System;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Inspector;
using CylaLia.ProcessForce.API.Documents.Production;
using SAPbouiCOM;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    [EnableEvent("DORBEFEN_Inspector")]
    partial class InspectorDataEventHandler : ApplicationDataEvent
    {
        public InspectorDataEventHandler() : base()
        {

        }


        /// <summary>
        /// The form is frozen so it does not redraw while it is read and rewritten. The finally
        /// block unfreezes it and releases its COM reference on every path, including the early
        /// return.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            global::SAPbouiCOM.Form tempForm = null;

            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // A fresh Inspector document is created for each add and filled from the current
                // form values.
                IInspector tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result from LoadToFormBeforeAdd cancels the add, and the message carries
                // the document's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add. It is registered with the exception handler
                // as well as shown to the user.
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Clears the user data sources once an add is done, so the next entry starts blank. Errors
        /// here are only shown on the status bar and do not cancel anything. The COM objects are
        /// released in the reverse order from how they were obtained.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            global::SAPbouiCOM.Form tempForm = null;
            global::SAPbouiCOM.DataSource tempSource = null;
            global::SAPbouiCOM.UserDataSources tempDataSources = null;

            tempForm = businessObjectInfo.CurrentForm;
            tempSource = tempForm.DataSources;
            tempDataSources = tempSource.UserDataSources;
            try
            {
                tempDataSources.Item("InEmpFrDs").ValueEx = "";
                tempDataSources.Item("InEmpScDs").ValueEx = "";
                tempDataSources.Item("InEmpLsDs").ValueEx = "";
                tempDataSources.Item("InGrCodDs").ValueEx = "";
                tempDataSources.Item("InGrNamDs").ValueEx = "";
                tempDataSources.Item("InGrRmkDs").ValueEx = "";
                tempDataSources.Item("InWhsCdDs").ValueEx = "";
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(tempDataSources);
                Memory.ReleaseComObject(tempSource);
                Memory.ReleaseComObject(tempForm);
            }
        }


        /// <summary>
        /// Keeps the form and document in the class fields rather than in locals, so
        /// OnFormDataUpdateAfter can reuse them. A form reference still held from an earlier update
        /// is released first.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // On failure, the update is cancelled and the stored form is released and nulled,
                // because OnFormDataUpdateAfter will not consume it.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                    return;
                }
            }
            catch (Exception ex)
            {
                // An exception cancels the update the same way and drops the stored form
                // reference.
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Depends on the tempForm and tempUdo left by OnFormDataUpdateBefore and writes the
        /// document's values back onto the form after the save. The form is unfrozen on both the
        /// success path and the error path.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm.Freeze(true);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases the form held since the Before handler, so one update cycle owns
                // exactly one reference.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Rejects deletion when the document's CanDelete returns false. The early return still
        /// passes through the outer finally, which unfreezes and releases the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            global::SAPbouiCOM.Form tempForm = null;
            global::SAPbouiCOM.DataSource tempSource = null;
            global::SAPbouiCOM.UserDataSources tempDataSources = null;

            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspector UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                (UDO as UIUDOBean).LoadFromForm(tempForm, true);

                if (!UDO.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }

                tempSource = tempForm.DataSources;
                tempDataSources = tempSource.UserDataSources;

                // Errors while clearing the data sources are swallowed, so they cannot cancel a
                // delete that has already passed CanDelete.
                try
                {
                    tempDataSources.Item("InEmpFrDs").ValueEx = "";
                    tempDataSources.Item("InEmpScDs").ValueEx = "";
                    tempDataSources.Item("InEmpLsDs").ValueEx = "";
                    tempDataSources.Item("InGrCodDs").ValueEx = "";
                    tempDataSources.Item("InGrNamDs").ValueEx = "";
                    tempDataSources.Item("InGrRmkDs").ValueEx = "";
                    tempDataSources.Item("InWhsCdDs").ValueEx = "";

                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(tempDataSources);
                    Memory.ReleaseComObject(tempSource);
                }


            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Rebuilds the document from the freshly loaded form and lets LoadToFormAfterLoad write
        /// its values back onto it. Errors are only reported and do not stop the load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            global::SAPbouiCOM.Form tempForm = null;

            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspector UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.Inspector);
                (UDO as UIUDOBean).LoadFromForm(tempForm, true);
                (UDO as UIUDOBean).LoadToFormAfterLoad(tempForm);
                // Resets the form to OK mode, so the values just written do not leave it marked as
                // changed. View mode is kept as it is.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Accepts only events from forms whose FormTypeEx matches the type named in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Inspector";
        }
    }
}

/*
 * Handles data events of the Reason form. Before an add, update or delete, it builds a Reason
 * document from the form's current values and asks that document to check or prepare itself. If
 * the check fails or anything throws, it cancels the event with a translated message through
 * SetBubbleEvent(false, ...). After an add, or on a delete that is allowed, it clears four user
 * data sources on the form. After a load, it lets the document fill the form and sets OK mode
 * unless the form is in view mode. An update spans two calls: the before handler keeps the form
 * and document in the tempForm and tempUdo fields, and the after handler uses and releases them,
 * so they must run in that order.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    internal partial class ReasonDataEventHandler : ApplicationDataEvent
    {
        #region AddEvents

        public ReasonDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd on the document built from the form returns
        /// false, or when any step throws; otherwise the event goes on.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while it is read and written; the finally
                // block unfreezes it even when something fails.
                form.Freeze(true);
                // A new document created with an empty key, whose values come only from the form
                // through LoadFromForm.
                IReason tempUdo = (IReason)UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                // Runs after the cancel, so the user sees the translated message and the exception
                // also reaches ExceptionHandler.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                // The form was fetched from businessObjectInfo in this call, so it is released
                // here on every path.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a successful add, empties the code, name and remarks data sources and RnUseDs, so
        /// their values do not carry over to the next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource code = userDataSources.Item("RnGrCodDs");
            UserDataSource name = userDataSources.Item("RnGrNamDs");
            UserDataSource remarks = userDataSources.Item("RnGrRmkDs");
            UserDataSource confirm = userDataSources.Item("RnUseDs");

            try
            {
                form.Freeze(true);
                code.ValueEx = "";
                name.ValueEx = "";
                remarks.ValueEx = "";
                confirm.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // Objects are released in reverse order of fetching: each data source before the
                // collection and form it came from.
                Memory.ReleaseComObject(confirm);
                Memory.ReleaseComObject(remarks);
                Memory.ReleaseComObject(name);
                Memory.ReleaseComObject(code);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        #endregion AddEvents

        #region UpdateEvents

        /// <summary>
        /// First half of the update pair. It leaves the form in tempForm and the document in
        /// tempUdo for OnFormDataUpdateAfter. On a cancel or an exception, it releases tempForm and
        /// sets it to null.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (IReason)UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                // tempForm can still be null here if reading CurrentForm was the step that threw.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Second half of the update pair. It writes the document kept by OnFormDataUpdateBefore
        /// back into tempForm, unfreezes the form, and then releases it and sets tempForm to null
        /// in every case.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                // The update has already happened, so this error only appears on the status bar;
                // the event is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        #endregion UpdateEvents

        #region RemoveEvents

        /// <summary>
        /// Cancels the delete with a translated message when the document built from the form says
        /// CanDelete is false. Otherwise it clears the four user data sources and lets the delete
        /// go on.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReason tempUdo = (IReason)UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);

                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // These COM objects exist only in this branch, so the inner finally releases
                    // them; the outer finally releases the form.
                    DataSource dataSource = form.DataSources;
                    UserDataSources userDataSources = dataSource.UserDataSources;
                    UserDataSource code = userDataSources.Item("RnGrCodDs");
                    UserDataSource name = userDataSources.Item("RnGrNamDs");
                    UserDataSource remarks = userDataSources.Item("RnGrRmkDs");
                    UserDataSource confirm = userDataSources.Item("RnUseDs");
                    try
                    {
                        code.ValueEx = "";
                        name.ValueEx = "";
                        remarks.ValueEx = "";
                        confirm.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(confirm);
                        Memory.ReleaseComObject(remarks);
                        Memory.ReleaseComObject(name);
                        Memory.ReleaseComObject(code);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        #endregion RemoveEvents

        #region LoadEvents

        /// <summary>
        /// After a record loads, rebuilds the document from the form and lets LoadToFormAfterLoad
        /// adjust the form before the mode is set.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IReason tempUdo = (IReason)UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    // OK mode shows the just-loaded form as having no pending changes; view mode
                    // is left unchanged so the form stays read-only.
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                // A load cannot be cancelled at this point, so failures are only shown on the
                // status bar and passed to ExceptionHandler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        #endregion LoadEvents

        #region Helper

        /// <summary>
        /// The handler acts only on events whose FormTypeEx is exactly "DORBEFEN_Reason".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same string as the EnableEvent attribute, so registration and filtering match only
            // when both are kept equal.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Reason";
        }

        #endregion Helper
    }
}

/*
 * Checks and syncs ingredient classification type records between an SAP Business One form and a
 * business object as the form's data events fire. On add, update and delete before-events, each
 * handler gets a new object from UdoFactoryClass, fills it from the form, and lets it check the
 * change. If the check fails, the handler shows a status-bar error and turns the bubble flag off
 * to cancel the change. The update pair shares tempForm and tempUdo as class members, so
 * OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having stored them first. After a load,
 * the object's data is written back into the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [EnableEvent("DORBEFEN_IgdClTp")]
    internal partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            IIngredientClassificationType tempUdo;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the object reads and writes its
                    // items; the finally block unfreezes it even on the early return in the catch.
                    tempForm.Freeze(true);
                    // The factory is called with an empty string and the classification type; the
                    // result is then cast to UIUDOBean, so it must be both types for the calls
                    // below to work.
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredienClassificationType) as IIngredientClassificationType;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // LoadToFormBeforeAdd returns false to refuse the add, and the object then
                    // holds the reason in ErrorDescription.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // Any exception also cancels the add, so a failed check never lets the record
                    // be saved.
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                // Rethrows unchanged; only errors outside the inner block, such as reading
                // CurrentForm, get here.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            { }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempForm and tempUdo are not locals here but class members;
                // OnFormDataUpdateAfter reads them later, so they must be set in this order.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredienClassificationType) as IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // Unlike add and delete, this path never freezes the form.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                // A failure cancels the update, as a refused check does.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // A one-character short-number user data source named Load is created on the
                    // form. Any failure of Add is ignored, so the reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception ex)
                { }

                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    // The form is unfrozen on the error path as well, since this method has no
                    // finally block.
                    tempForm.Freeze(false);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                try
                {
                    // Load is set to "1" only after the reload has been tried; a failure here is
                    // ignored as well.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (System.Exception ex)
                { }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            IIngredientClassificationType tempUdo;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredienClassificationType) as IIngredientClassificationType;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // Unlike add and update, the delete check is the object's CanDelete, and a
                    // false result cancels the delete.
                    if (!tempUdo.CanDelete())
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            { }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            { }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            IIngredientClassificationType tempUdo;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    // The object reads what was just loaded into the form and writes it back, so
                    // its own handling of the fields is applied on every load.
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otIngredienClassificationType) as IIngredientClassificationType;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Moves the form to OK mode so the load does not leave it looking changed;
                    // forms in view mode stay read-only.
                    if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    // Load errors are reported but not cancelled, because the data has already
                    // been read.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type "DORBEFEN_IgdClTp" are handled; events from every other form
                // type are ignored.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}

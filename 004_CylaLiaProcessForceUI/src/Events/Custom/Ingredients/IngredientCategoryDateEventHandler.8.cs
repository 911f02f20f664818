/*
 * Handles SAP Business One form data events for forms of type DORBEFEN_IdgCategory, sending each
 * add, update, delete and load through an ingredient category UDO that the factory creates and
 * fills from the form. Before an add, update or delete, the UDO checks the form content. A failed
 * check or an exception shows a status bar error and cancels the action through
 * SetBubbleEvent(false). An update spans two events: OnFormDataUpdateBefore stores the form and
 * UDO in tempForm and tempUdo, and OnFormDataUpdateAfter reads them to write the UDO back, so the
 * before event must run first.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        public IngredientCategoryDateEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            IIngredientCategory tempUdo;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds back redraws while the UDO reads and writes form items, and the
                // finally block unfreezes the form even after an exception or a cancelled add.
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_IdgCategory) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // LoadToFormBeforeAdd returns false when the UDO rejects the data. Its
                // ErrorDescription then holds the reason, and clearing the bubble flag stops the
                // add.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // The exception is also registered with the exception handler, and the add is
                // cancelled just as a failed check would cancel it.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally { tempForm.Freeze(false); }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) { }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These assign the class-level tempForm and tempUdo rather than locals, so that
                // OnFormDataUpdateAfter reuses the same form and UDO instance.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IdgCategory) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if(!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding the Load user data source can throw, for example when an earlier update
                // has already added it. The empty catch keeps that failure from stopping the
                // reload below.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // There is no finally block here, so Freeze(false) is called on both the success
                // path and the failure path.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Load is set to 1 after LoadToForm has run, whether or not that call succeeded,
                // and any failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            IIngredientCategory tempUdo;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_IdgCategory) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // The delete is vetoed when CanDelete returns false, and the UDO's
                // ErrorDescription is shown as the message.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally { tempForm.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IIngredientCategory tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IdgCategory) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Puts the form back into OK mode after it has been reloaded, but leaves a form in
                // view mode unchanged.
                if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { tempForm.Freeze(false); }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only when FormTypeEx equals DORBEFEN_IdgCategory exactly, since string
            // == does a case-sensitive ordinal comparison.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}

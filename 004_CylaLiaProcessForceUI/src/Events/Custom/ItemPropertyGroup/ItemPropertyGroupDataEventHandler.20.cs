/*
 * Handles data events for the item property group form. Before add, update and delete, it creates
 * a new item property group document from the factory, fills it from the form, and lets that
 * document's result decide, through SetBubbleEvent, whether the action goes on. After update and
 * after load, it reads the document from the form and writes it back to the form. Exceptions are
 * shown on the status bar under a key for that event, and false is passed to SetBubbleEvent.
 * HandleEvent applies all of this only to forms whose FormTypeEx equals the key in the EnableEvent
 * attribute.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Tools;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            IItemPropertyGroup tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemPropertyGroup) as IItemPropertyGroup;
            (tempUdo as UIUDOBean).LoadFromForm(tempForm);
            try
            {
                // The boolean returned by LoadToFormBeforeAdd becomes the bubble result, so a
                // false return stops the add just as an exception does.
                this.SetBubbleEvent((tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm));
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", ex.Message);
                this.SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            IItemPropertyGroup tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemPropertyGroup) as IItemPropertyGroup;
            (tempUdo as UIUDOBean).LoadFromForm(tempForm);
            try
            {
                // As in the add handler, the result of LoadToFormBeforeUpdate is passed straight
                // to SetBubbleEvent.
                this.SetBubbleEvent((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", ex.Message);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm= businessObjectInfo.CurrentForm;
            IItemPropertyGroup tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemPropertyGroup) as IItemPropertyGroup;
            try
            {
                // Registers a one-digit short-number user data source named "Load". Any exception
                // here is ignored, so the reload below runs even when the add fails.
                tempForm.DataSources.UserDataSources.Add("Load",BoDataType.dt_SHORT_NUMBER,1);
            }
            catch(Exception ex){}
            (tempUdo as UIUDOBean).LoadFromForm(tempForm);
            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            // Set to "1" only after LoadToForm has finished, so the value marks a completed
            // reload.
            tempForm.DataSources.UserDataSources.Item("Load").Value="1";
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            IItemPropertyGroup tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemPropertyGroup) as IItemPropertyGroup;
            try
            {
                // Freezing the form here is matched by the unfreeze in finally, so the form is
                // unfrozen even when loading or the check throws.
                tempForm.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // The document's ErrorDescription goes with the false result only when CanDelete
                // refuses. Otherwise the bubble result is left unchanged.
                if(!tempUdo.CanDelete()) this.SetBubbleEvent(false, tempUdo.ErrorDescription);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm= businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IItemPropertyGroup tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oItemPropertyGroup) as IItemPropertyGroup;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // A load would otherwise leave the form in its current mode. View mode is kept,
                // and any other mode becomes OK mode.
                if(tempForm.Mode!=BoFormMode.fm_VIEW_MODE)tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
          	// Must match the string in the EnableEvent attribute above, or this handler ignores
          	// its own form.
          	return businessObjectInfo.FormTypeEx=="DORBEFEN_ItemPrpGrp";
        }
    }
}

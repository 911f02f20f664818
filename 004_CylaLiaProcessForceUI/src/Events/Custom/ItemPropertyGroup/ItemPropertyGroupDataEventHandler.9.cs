/*
 * Runs the business-object data events of the "DORBEFEN_ItemPrpGrp" form, and HandleEvent limits
 * handling to that form type. For each event, the factory builds an item property group object,
 * fills it from the current form, and lets that object decide whether the add, update or delete
 * goes ahead. Update uses two events in order: the before-update handler keeps the form and object
 * in fields, and the after-update handler writes that same object back into the form. Errors in
 * the inner steps are shown on the status bar, and the event is cancelled.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    partial class ItemPropertyGroupDataEventHandler:ApplicationDataEvent
    {
        public ItemPropertyGroupDataEventHandler() : base() { }
        /// <summary>
        /// A new object is filled from the form, and the boolean returned by LoadToFormBeforeAdd
        /// sets the bubble flag, so false cancels the add. An exception shows the localized add
        /// error with its message and also cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;                
                IItemPropertyGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropretyGroup) as IItemPropertyGroup;
                (udo as UIUDOBean).LoadFromForm(form);
                try
                {
                    SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", new object[] { e.Message });
                    SetBubbleEvent(false);
                }                
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These fields carry the form and object over to OnFormDataUpdateAfter, which
                // reads them without checking. That handler therefore needs this one to have run
                // first for the same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropretyGroup) as IItemPropertyGroup;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                try
                {
                    SetBubbleEvent((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", new object[] { e.Message });
                    SetBubbleEvent(false);
                }                
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// After the save, the object kept by the before-update handler is written back into the
        /// form, and the "Load" user data source is then set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {                
                try
                {
                    // If Add throws, for example because an earlier update already created "Load",
                    // the error is ignored so the following lines can still run.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception e) { }
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";                        
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IItemPropertyGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropretyGroup) as IItemPropertyGroup;
                try
                {
                    // The form is frozen while it is read, and the finally block unfreezes it even
                    // when loading or CanDelete throws.
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form);                    
                    // When CanDelete returns false, the delete is cancelled and the object's
                    // ErrorDescription is passed as the message.
                    if (!udo.CanDelete()) SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", new object[] { e.Message });
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IItemPropertyGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropretyGroup) as IItemPropertyGroup;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);                    
                    // After the form is refilled from the object, a form that is not in view mode
                    // is set to OK mode. A form in view mode keeps its mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", new object[] { e.Message });
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Only events whose FormTypeEx equals this form type are handled, and every other form is
        /// left to other handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }
}

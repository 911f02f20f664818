/*
 * Handles SAP Business One form data events for forms whose FormTypeEx is "DORBEFEN_ItemPrpGrp".
 * Each handler creates a new item property group object through the UDO factory, fills it from the
 * form, and uses it to validate or refresh that form. A rejected check or an exception cancels the
 * event through SetBubbleEvent(false). Update is split across two handlers: the before-update
 * handler stores the form and object in the class-level tempForm and tempUdo, and the after-update
 * handler reuses them, so it depends on the before handler having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using System;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal partial class ItemPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public ItemPropertyGroupDataEventHandler()
        {
        }
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These locals hide the class-level tempForm and tempUdo, so an add never touches the
            // state shared by the update handlers.
            Form tempForm;
            IItemPropertyGroup tempUdo;
            tempForm = businessObjectInfo.CurrentForm;
            tempUdo = (IItemPropertyGroup)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropertyGroup);
            ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
            try
            {
                // The result of LoadToFormBeforeAdd decides whether the add goes ahead; false
                // cancels it.
                this.SetBubbleEvent(((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm));
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", ex.Message);
                // An exception during the pre-add step reports the error and also cancels the add.
                this.SetBubbleEvent(false);
            }
        }
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This assigns the shared fields rather than locals, so OnFormDataUpdateAfter can
            // reload this same object into this same form.
            tempForm = businessObjectInfo.CurrentForm;
            tempUdo = (IItemPropertyGroup)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropertyGroup);
            ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
            try
            {
                this.SetBubbleEvent(((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm));
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", ex.Message);
                this.SetBubbleEvent(false);
            }
        }
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any failure from Add, such as the "Load" source already existing from an earlier
                // update on this form, is ignored so the value can still be set below.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            ((UIUDOBean)tempUdo).LoadToForm(tempForm);
            // The "Load" value is set to "1" only after LoadToForm has run.
            tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
        }
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;
            IItemPropertyGroup tempUdo;
            tempForm = businessObjectInfo.CurrentForm;
            tempUdo = (IItemPropertyGroup)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropertyGroup);
            try
            {
                // Freezing stops the form redrawing while it is read; the finally block unfreezes
                // it even when an exception is thrown.
                tempForm.Freeze(true);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((IUDOBean)tempUdo).CanDelete())
                {
                    // When CanDelete returns false, the delete is cancelled and the object's
                    // ErrorDescription is passed along as the message.
                    this.SetBubbleEvent(false, ((IUDOBean)tempUdo).ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var curForm = businessObjectInfo.CurrentForm;
            try
            {
                curForm.Freeze(true);
                var curUdo = (IItemPropertyGroup)Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPropertyGroup);
                ((UIUDOBean)curUdo).LoadFromForm(curForm);
                ((UIUDOBean)curUdo).LoadToForm(curForm);
                // A form in view mode keeps that mode; any other mode is set to OK mode after the
                // reload.
                if (curForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    curForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", exc.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                curForm.Freeze(false);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of this type are handled; every other form's data events are skipped.
            var res = businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
            return res;
        }
    }
}

/*
 * Handles add, update, delete and load data events for forms of type "DORBEFEN_IText" in the SAP
 * Business One UI. Each handler creates its own item text document from UdoFactoryClass with the
 * DORBEFEN_OITM_Type object type and passes the form to that document's UIUDOBean load methods.
 * The before-add, before-update and before-delete handlers report failure through SetBubbleEvent,
 * with either the document's ErrorDescription or the caught exception's message. The add-after and
 * update-after handlers rethrow exceptions instead. No state is kept between handler calls.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Models;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// HandleEvent compares against this same form type.
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            IItemText itemText;
            // The form is fetched before the try, so an exception from ActiveForm is not reported
            // through SetBubbleEvent and the finally block does not run.
            form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops the form from repainting while the document reads from it and
                // writes to it. The finally block unfreezes the form even when an exception is
                // caught.
                form.Freeze(true);
                itemText = UdoFactoryClass.CreateDocument(String.Empty,  ObjectTypes.DORBEFEN_OITM_Type) as IItemText;
                (itemText as UIUDOBean).LoadFromForm(form);
                // If LoadToFormBeforeAdd returns false, the event is refused with the document's
                // ErrorDescription. If it returns true, true is passed with no message.
                if (!(itemText as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, itemText.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally { form.Freeze(false); }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After an add, the GroupName user data source on the active form is set to an
                // empty string.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            IItemText itemText;
            form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                itemText = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OITM_Type) as IItemText;
                (itemText as UIUDOBean).LoadFromForm(form);
                if (!(itemText as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent( false, itemText.ErrorDescription);
                }
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e) { SetBubbleEvent(false, e.Message); }
            finally { form.Freeze(false); }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            // This handler looks up the form by the event's FormUID. The other handlers use the
            // active form.
            form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                (UdoFactoryClass.CreateDocument(String.Empty,  ObjectTypes.DORBEFEN_OITM_Type) as IItemText as UIUDOBean).LoadToForm(form);
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    // Item throws when the Load user data source does not exist yet. In that case
                    // it is added as a short number of size 5, then given the same value.
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally { form.Freeze(false); }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            IItemText itemText;
            form = ConnectionHolder.Application.Forms.ActiveForm;

            // CreateDocument runs outside the try, so an exception from it is not reported through
            // SetBubbleEvent.
            itemText = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OITM_Type) as IItemText;
            try
            {
                form.Freeze(true);
                (itemText as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, SetBubbleEvent is not called at all.
                if (!(itemText as IUDOBean).CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, itemText.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally { form.Freeze(false); }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The form's values are read into a new document and then written back to the
                // form.
                IItemText itemText = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OITM_Type) as IItemText;
                (itemText as UIUDOBean).LoadFromForm(form);
                (itemText as UIUDOBean).LoadToForm(form);
            }
            catch (Exception e) { SetBubbleEvent(false, e.Message); }
            finally { form.Freeze(false); }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Handles only events from forms whose type is "DORBEFEN_IText", the same type named in
            // EnableEvent.
            return (businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText"));
        }
    }
}

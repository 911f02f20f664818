/*
 * Runs validation and refresh logic for the item classification form's data events. Before add,
 * update and delete, each handler builds a fresh item classification object, fills it from the
 * form and lets it validate. A rejection or an exception cancels the action through SetBubbleEvent
 * with an error text. After load and update, the object is written back onto the form, and after
 * add one user data source is cleared. Each handler except the after-add one freezes the form and
 * unfreezes it in a finally block, so a failure doesn't leave it frozen.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Works on whichever form is active, not on one looked up from the event's FormUID.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The object is created with an empty key, so everything it holds comes from the
                // form on the next line.
                IItemClassification record = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                (record as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add and passes the record's own error text to
                // SetBubbleEvent.
                if (!(record as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, record.ErrorDescription);
                    return;
                }
                SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception from reading or validating also cancels the add, with the
                // exception message, instead of leaving the handler.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Resets the GroupName user data source once the add has gone through.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemClassification record = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                (record as UIUDOBean).LoadFromForm(form);
                if (!(record as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, record.ErrorDescription);
                    return;
                }
                SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }


        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this finds the form through the event's FormUID.
            Form form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);

            try
            {
                form.Freeze(true);
                IItemClassification record = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                (record as UIUDOBean).LoadToForm(form);
                // Setting Load fails while the data source doesn't exist yet, so the catch creates
                // it as a short number of size 5 and sets it again.
                try
                { form.DataSources.UserDataSources.Item("Load").Value = "4"; }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                // This handler has no catch, so an exception still unfreezes the form but then
                // leaves the method.
                form.Freeze(false);
            }
        }
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            // Created before the try, so an exception here is not caught and happens before the
            // form is frozen.
            IItemClassification record = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
            try
            {
                form.Freeze(true);
                (record as UIUDOBean).LoadFromForm(form);
                // A refused delete shows a status bar message by key and also cancels the event
                // with the record's error text. No SetBubbleEvent(true) is called when the delete
                // is allowed.
                if (!record.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, record.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form sapForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                sapForm.Freeze(true);
                // Reading the form into the object and then writing it back lets the object update
                // the form's fields after each load.
                IItemClassification itemClassification = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                (itemClassification as UIUDOBean).LoadFromForm(sapForm);
                (itemClassification as UIUDOBean).LoadToForm(sapForm);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                sapForm.Freeze(false);
            }
        }
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match against the same form type string named in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
        }
    }
}

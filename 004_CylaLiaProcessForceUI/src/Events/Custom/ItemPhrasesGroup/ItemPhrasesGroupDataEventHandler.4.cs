/*
 * Handles SAP Business One data events for one form type by routing each add, update, delete and
 * load through a freshly created item phrase group document object. Before add and update, the
 * object reads the form's values and runs its check, and the result decides through SetBubbleEvent
 * whether the event goes on, carrying the object's error text on refusal. Before delete, the
 * object's CanDelete check can cancel the event. After update and load, the object writes its data
 * back to the form. Each handler freezes the form while working and unfreezes it in finally.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// The form type string here is the same one HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The active form is used rather than businessObjectInfo.FormUID, so this relies on
            // the event's form being the active one.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // If the created object is not an IItemPhraseGroup, the as cast gives null and the
                // next call throws into the catch below.
                IItemPhraseGroup itemPhraseGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                (itemPhraseGroup as UIUDOBean).LoadFromForm(form);
                // A false result refuses the add, and ErrorDescription supplies the message shown
                // with the refusal.
                if (!(itemPhraseGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, itemPhraseGroup.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception Ex)
            {
                // Any exception during loading or checking cancels the add with the exception's
                // message.
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when loading or the
                // check throws.
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemPhraseGroup itemPhraseGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                (itemPhraseGroup as UIUDOBean).LoadFromForm(form);
                if (!(itemPhraseGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, itemPhraseGroup.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            // Unlike the other handlers, this one finds the form by the event's FormUID.
            form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when no "Load" user data source exists yet, so the catch creates
                    // it as a short number of length 5 and then sets the same value.
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                    // The return still runs the finally block, so the form is unfrozen.
                    return;
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                    return;
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // Created outside the try, so a failure here is not caught by the catch below.
            IItemPhraseGroup itemPhraseGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
            try
            {
                form.Freeze(true);
                (itemPhraseGroup as UIUDOBean).LoadFromForm(form);
                // Only a false CanDelete cancels the delete; otherwise the bubble event is left
                // untouched.
                if (!itemPhraseGroup.CanDelete())
                {
                    SetBubbleEvent(false, itemPhraseGroup.ErrorDescription);
                }
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form formByUID = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                formByUID.Freeze(true);
                // The object first reads the loaded record from the form, then writes its own data
                // back to it.
                IItemPhraseGroup itemPhraseGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                (itemPhraseGroup as UIUDOBean).LoadFromForm(formByUID);
                (itemPhraseGroup as UIUDOBean).LoadToForm(formByUID);
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                formByUID.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result;
            // The comparison is exact and case-sensitive, so only this form type is handled.
            result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
            return result;
        }
    }
}

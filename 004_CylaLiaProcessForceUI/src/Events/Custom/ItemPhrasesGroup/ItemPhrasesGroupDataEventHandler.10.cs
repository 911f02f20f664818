/*
 * Runs the item phrase group form's data events. Before add, update or delete, it creates a new
 * item phrase group document from the factory, fills it from the form, and lets the document's
 * check decide whether the action goes ahead through SetBubbleEvent. After load or update, it
 * writes document state back onto the form. Each handler freezes the form while it works and
 * unfreezes it in finally, so the form is released even when a call throws.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using NLog;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// This form type string is the same literal that HandleEvent compares against, so keep the two
    /// identical.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from the application's active form, not from
            // businessObjectInfo.FormUID.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var tmp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                (tmp as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add with the document's ErrorDescription. A true
                // result lets the add continue.
                if (!(tmp as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, tmp.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception cancels the add and shows its message. This includes the null
                // reference raised when the factory result is not a UIUDOBean.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var tmp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                (tmp as UIUDOBean).LoadFromForm(form);
                // Same flow as the add handler, but it uses the update-specific check.
                if (!(tmp as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, tmp.ErrorDescription);
                else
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
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one finds the form by the event's FormUID.
            SAPbouiCOM.Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                var tmp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                (tmp as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when the "Load" data source does not exist yet. The catch then
                    // creates it as a short number of length 5 and sets the same value.
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                // There is no catch here, so exceptions reach the caller after the form is
                // unfrozen.
                form.Freeze(false);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try, so a factory exception here is not turned
            // into a cancelled event.
            IItemPhraseGroup docObj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
            try
            {
                form.Freeze(true);
                (docObj as UIUDOBean).LoadFromForm(form);
                // Success does not call SetBubbleEvent(true); the bubble state is left untouched.
                if (!docObj.CanDelete())
                    SetBubbleEvent(false, docObj.ErrorDescription);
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
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The document is loaded from the form and then written straight back to it.
                IItemPhraseGroup doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                (doc as UIUDOBean).LoadFromForm(form);
                (doc as UIUDOBean).LoadToForm(form);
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
        /// <summary>
        /// The comparison is ordinal and case-sensitive. A null FormTypeEx would throw.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_ItemPhGrp are handled, matching the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
        }
    }
}

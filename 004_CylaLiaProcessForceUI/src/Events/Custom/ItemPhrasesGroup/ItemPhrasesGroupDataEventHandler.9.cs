/*
 * Handles form data events for the item phrase group form by routing each one through a newly
 * created item phrase group document. Before add and update, the form's values are loaded into the
 * document, which validates them and writes back, and the event is cancelled with the document's
 * error text on failure. Before delete, the document decides whether deletion is allowed; after
 * load and update, the form is refreshed from the document. HandleEvent restricts all of this to
 * forms of type "DORBEFEN_ItemPhGrp".
 */
using CylaLia.Core.Connection;
using CylaLia.Core.SystemInformation;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler() : base()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formData = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                formData.Freeze(true);
                // A new document is created for each event, so no state carries over between
                // events.
                IItemPhraseGroup phraseGroup = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                (phraseGroup as UIUDOBean).LoadFromForm(formData);

                // A false result stops the add and shows the document's ErrorDescription; true
                // lets the add go ahead.
                if (!(phraseGroup as UIUDOBean).LoadToFormBeforeAdd(formData))
                    SetBubbleEvent(false, phraseGroup.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, using the exception's message as the error
                // text.
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when loading or
                // validation throws.
                formData.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formData = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                formData.Freeze(true);
                IItemPhraseGroup phraseGroup = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                (phraseGroup as UIUDOBean).LoadFromForm(formData);

                // Same outcome rule as before add: false cancels the update with the document's
                // error, true lets it proceed.
                if (!(phraseGroup as UIUDOBean).LoadToFormBeforeUpdate(formData))
                    SetBubbleEvent(false, phraseGroup.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                formData.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After an update, the form is looked up by the FormUID in the event info instead of
            // taking the active form.
            var formData = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                formData.Freeze(true);
                // Only LoadToForm is called here, so the document is not first filled from the
                // form.
                IItemPhraseGroup phraseGroup = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                (phraseGroup as UIUDOBean).LoadToForm(formData);

                // Item throws when "Load" does not exist yet; the catch then adds it as a short
                // number source of size 5 and sets the same value.
                try
                {
                    formData.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    formData.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    formData.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                // This handler has no catch, so an exception outside the inner try propagates
                // after the form is unfrozen.
                formData.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formData = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try, so an exception during creation is not
            // caught here and the form is not frozen yet.
            IItemPhraseGroup phraseGroup = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
            try
            {
                formData.Freeze(true);
                (phraseGroup as UIUDOBean).LoadFromForm(formData);

                // Only the refusal path sets the bubble flag; when deletion is allowed, the flag
                // is left unchanged.
                if (!phraseGroup.CanDelete())
                    SetBubbleEvent(false, phraseGroup.ErrorDescription);
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                formData.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formData = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                formData.Freeze(true);
                // The document is filled from the form and then written back to the same form.
                IItemPhraseGroup itemPhraseGroup = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                (itemPhraseGroup as UIUDOBean).LoadFromForm(formData);
                (itemPhraseGroup as UIUDOBean).LoadToForm(formData);

            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                formData.Freeze(false);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive comparison, so only this form type is handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
        }
    }
}

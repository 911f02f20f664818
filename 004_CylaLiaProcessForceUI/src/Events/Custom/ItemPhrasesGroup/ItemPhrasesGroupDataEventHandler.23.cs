/*
 * Handles the data events of forms whose FormTypeEx is "DORBEFEN_ItemPhGrp", routing each add,
 * update, delete and load through a newly created item phrases group document. Before add, update
 * and delete, the document is filled from the form and checked, and a failed check or an exception
 * cancels the action through SetBubbleEvent(false) with an error text. After load and update, the
 * document writes its state back to the form. Each data handler freezes the form while it works
 * and unfreezes it in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
      [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler()
            : base()
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The freeze is undone in the finally block, so the form is unfrozen even after
                // the early return or an exception.
                _form.Freeze(true);
                // An empty key gives a fresh document for this event; if the factory result is not
                // an IItemPhraseGroup, the cast yields null and the next call throws into the
                // catch below.
                IItemPhraseGroup _itemPhraseGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrasesGroup) as IItemPhraseGroup;
                (_itemPhraseGroup as UIUDOBean).LoadFromForm(_form);
                // A false result rejects the add, and the document's ErrorDescription becomes the
                // message shown.
                if (!(_itemPhraseGroup as UIUDOBean).LoadToFormBeforeAdd(_form))
                {
                    SetBubbleEvent(false, _itemPhraseGroup.ErrorDescription);
                    return;
                }
                // Setting true explicitly lets the add go ahead.
                SetBubbleEvent(true);
            }
            catch (System.Exception e)
            {
                // Any exception while reading or checking the form cancels the add and reports the
                // exception message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                _form.Freeze(true);
                IItemPhraseGroup _itemPhraseGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrasesGroup) as IItemPhraseGroup;
                (_itemPhraseGroup as UIUDOBean).LoadFromForm(_form);
                // Same flow as the add check, but with the update-specific validation.
                if (!(_itemPhraseGroup as UIUDOBean).LoadToFormBeforeUpdate(_form))
                {
                    SetBubbleEvent(false, _itemPhraseGroup.ErrorDescription);
                    return;
                }
                SetBubbleEvent(true);

            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler locates the form by the event's FormUID rather than taking the active
            // form.
            Form _form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // There is no catch here, so an exception reaches the caller after the form is
                // unfrozen.
                _form.Freeze(true);
                IItemPhraseGroup _itemPhraseGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrasesGroup) as IItemPhraseGroup;
                (_itemPhraseGroup as UIUDOBean).LoadToForm(_form);
                try
                {
                    // Item throws when the "Load" user data source does not exist yet; the catch
                    // then creates it as a short number of size 5 and sets the same value.
                    _form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    _form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    _form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try, so a failure here is not caught and happens
            // before the form is frozen.
            IItemPhraseGroup _itemPhraseGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrasesGroup) as IItemPhraseGroup;
            try
            {
                _form.Freeze(true);
                (_itemPhraseGroup as UIUDOBean).LoadFromForm(_form);
                // Only a failed CanDelete sets the bubble flag; otherwise it is left as it was.
                if (!_itemPhraseGroup.CanDelete()) SetBubbleEvent(false, _itemPhraseGroup.ErrorDescription);
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                _form.Freeze(true);
                IItemPhraseGroup _itemPhraseGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrasesGroup) as IItemPhraseGroup;
                (_itemPhraseGroup as UIUDOBean).LoadFromForm(_form);
                (_itemPhraseGroup as UIUDOBean).LoadToForm(_form);
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals is an ordinal, case-sensitive comparison, so only this exact form type
            // is handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
        }
    }
}

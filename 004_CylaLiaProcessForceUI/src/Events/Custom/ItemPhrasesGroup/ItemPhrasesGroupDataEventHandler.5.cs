/*
 * Checks and refreshes an item phrase group form when its data is added, updated, deleted or
 * loaded. Each handler freezes the form, creates a fresh item phrase group document through the
 * factory, moves data between that document and the form, and unfreezes in a finally block. The
 * add, update and delete handlers that run beforehand cancel the operation through
 * SetBubbleEvent(false, message) when validation fails or throws. The handlers that run afterwards
 * write document data back into the form. HandleEvent limits all of this to one form type.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        

        public ItemPhrasesGroupDataEventHandler()
        {
        }

        #region Data Event Override
        public override void OnFormDataAddBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            // The form is taken from the application's active form rather than from
            // businessObjectInfo, so the handler works on whichever form is active when the event
            // fires.
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);

                API.Documents.ItemPhraseGroup.IItemPhraseGroup itemPhraseGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptItemPhraseGroup) as API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                (itemPhraseGroup as API.Core.UIUDOBean).LoadFromForm(form);

                // A false result from LoadToFormBeforeAdd cancels the add and shows the document's
                // ErrorDescription; a true result lets the add go ahead.
                if (!(itemPhraseGroup as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    base.SetBubbleEvent(false, itemPhraseGroup.ErrorDescription);
                else
                    base.SetBubbleEvent(true);

            }
            catch (Exception ex)
            {
                // Any exception during loading or validation also cancels the add, reporting the
                // exception message.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);

                API.Documents.ItemPhraseGroup.IItemPhraseGroup itemPhraseGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptItemPhraseGroup) as API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                (itemPhraseGroup as API.Core.UIUDOBean).LoadFromForm(form);
                // Same rule as the add path: a false result cancels the update with the document's
                // ErrorDescription.
                if (!(itemPhraseGroup as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    base.SetBubbleEvent(false, itemPhraseGroup.ErrorDescription);
                else
                    base.SetBubbleEvent(true);

            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
		
        public override void OnFormDataUpdateAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // This handler looks the form up by businessObjectInfo.FormUID instead of the active
            // form. It has no catch, so an exception is passed on to the caller after the form is
            // unfrozen.
            SAPbouiCOM.Form form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);


            try
            {
                form.Freeze(true);
                (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptItemPhraseGroup) as API.Core.UIUDOBean).LoadToForm(form);
                try
                {

                    // Item throws when the "Load" user data source is missing. The catch then
                    // creates it as a short number of size 5 and sets the same value, so both
                    // paths leave "Load" at "4".
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }



            }
            finally
            {

                form.Freeze(false);
            }
        }


        public override void OnFormDataDeleteBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try block, so a factory failure here is neither
            // caught nor reported through SetBubbleEvent.
            API.Documents.ItemPhraseGroup.IItemPhraseGroup itemPhraseGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptItemPhraseGroup) as API.Documents.ItemPhraseGroup.IItemPhraseGroup;
            try
            {
                form.Freeze(true);
                (itemPhraseGroup as API.Core.UIUDOBean).LoadFromForm(form);
                // The bubble flag is only set when CanDelete returns false; on success
                // SetBubbleEvent is not called, and the delete keeps its current bubble state.
                if (!itemPhraseGroup.CanDelete())
                    base.SetBubbleEvent(false, itemPhraseGroup.ErrorDescription);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        public override void OnFormDataLoadAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // The form is read into the document and then written back to it, so the form
                // shows whatever the document derives from the loaded data.
                IItemPhraseGroup itemPhraseGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptItemPhraseGroup) as IItemPhraseGroup;
                (itemPhraseGroup as API.Core.UIUDOBean).LoadFromForm(form);
                (itemPhraseGroup as API.Core.UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {

                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_ItemPhGrp" reach the handlers in this
            // class; the comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
        }
        #endregion
    }
}

/*
 * Handles add, update, delete and load data events for forms whose FormTypeEx is
 * "DORBEFEN_ItemPhGrp". Each data handler freezes the form, creates an item phrase group document
 * through the UDO factory, moves data between the form and the document, and unfreezes the form in
 * a finally block. The before-add, before-update and before-delete handlers call SetBubbleEvent to
 * let the operation go on or to cancel it, passing the document's ErrorDescription or an exception
 * message. The after-update and after-load handlers refresh the form from a document.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// This string matches the one compared in HandleEvent, so the two should be changed together.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken as the active form, not looked up by businessObjectInfo.FormUID as
            // OnFormDataUpdateAfter does.
            var frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                // The finally block unfreezes the form even when LoadFromForm or the validation
                // throws.
                frm.Freeze(true);
                var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itemPhraseGroup) as IItemPhraseGroup;

                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);

                // The document is first filled from the form. If LoadToFormBeforeAdd then returns
                // false, the add is cancelled with the document's ErrorDescription.
                if (!(doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(frm))
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (System.Exception exc)
            {
                // Any exception cancels the add and reports the exception's message.
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                frm.Freeze(true);
                var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.itemPhraseGroup) as IItemPhraseGroup ;

                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);

                // This follows the same rule as the add path, using LoadToFormBeforeUpdate: a
                // false result cancels the update with ErrorDescription.
                if (!(doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(frm))
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (System.Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                frm.Freeze(false);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is found by the event's FormUID rather than taken as the active form.
            var frm = GetApplication().Forms.Item(businessObjectInfo.FormUID);

            try
            {

                // There is no catch here, so an exception from LoadToForm propagates to the caller
                // after the form is unfrozen.
                frm.Freeze(true);

                (Factory.UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.itemPhraseGroup) as IItemPhraseGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(frm); 

                try
                {
                    // Item throws when "Load" is not yet a user data source. The catch then adds
                    // it as a short number of size 5 and sets the same value.
                    frm.DataSources.UserDataSources.Item("Load").Value = "4";

                }
                catch
                {
                    frm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "4";

                }

                
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try block, so an exception from the factory is
            // not caught and the form has not been frozen yet.
            var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.itemPhraseGroup) as IItemPhraseGroup;
            try
            {
                frm.Freeze(true);

                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);

                // SetBubbleEvent is called only when deletion is refused. No call is made when
                // CanDelete returns true.
                if (!doc.CanDelete())
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                }
            }
            catch (System.Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {

                frm.Freeze(true);
                // The document is loaded from the form and then written back, so the form is
                // refreshed from the document's view of the loaded data.
                var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.itemPhraseGroup) as IItemPhraseGroup;

                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);
                (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(frm);
            }
            catch (System.Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Only events from the DORBEFEN_ItemPhGrp form type are handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an ordinal, case-sensitive comparison of the form type.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
        }
    }
}

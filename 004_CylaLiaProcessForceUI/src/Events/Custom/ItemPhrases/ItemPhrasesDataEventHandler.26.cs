/*
 * Handles data events of forms whose FormTypeEx is "DORBEFEN_OIPhra" by passing an item phrase
 * document between the form and its data. Before an add, update or delete, it gets a new item
 * phrase from the factory, fills it from the active form and lets it validate. A failed check
 * cancels the event through SetBubbleEvent, with the document's error text or the exception
 * message. After a load or update, it writes the document back to the form. Each handler freezes
 * the form while it works and unfreezes it in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler() : base() { }

        /// <summary>
        /// Reads the form into the document. LoadToFormBeforeAdd then decides the outcome: false
        /// cancels the add with the document's ErrorDescription, and true lets it proceed.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freeze sits inside the try, so the finally block still unfreezes the form if any
                // step throws.
                form.Freeze(true);
                IItemPhrase phrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OItemPhrase) as IItemPhrase;
                (phrase as UIUDOBean).LoadFromForm(form);

                if (!(phrase as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, phrase.ErrorDescription);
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

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After a successful add, the "GroupName" user data source is reset to an empty
            // string.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        /// <summary>
        /// Works like the add handler, but LoadToFormBeforeUpdate makes the decision.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemPhrase phrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OItemPhrase) as IItemPhrase;
                (phrase as UIUDOBean).LoadFromForm(form);

                if (!(phrase as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, phrase.ErrorDescription);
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
            Form activeForm;
            // This handler looks the form up by businessObjectInfo.FormUID instead of using the
            // active form.
            activeForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                activeForm.Freeze(true);
                (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OItemPhrase) as IItemPhrase as UIUDOBean).LoadToForm(activeForm);
                try
                {
                    // If setting "Load" throws, the catch adds it as a short-number source of size
                    // 5 and sets it again, so the value ends as "4" either way.
                    activeForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    activeForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    activeForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }


        /// <summary>
        /// Cancels the delete when CanDelete returns false. When it returns true, SetBubbleEvent is
        /// not called here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IItemPhrase phrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OItemPhrase) as IItemPhrase;
            try
            {
                form.Freeze(true);
                (phrase as UIUDOBean).LoadFromForm(form);
                if (!phrase.CanDelete())
                {
                    // Shows the message key in the status bar before cancelling with the
                    // document's error text.
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, phrase.ErrorDescription);
                    return;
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm;
            activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                activeForm.Freeze(true);

                // Reads the loaded values into the document, then writes them back, so the form
                // shows whatever LoadToForm derives from them.
                IItemPhrase phrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OItemPhrase) as IItemPhrase;
                (phrase as UIUDOBean).LoadFromForm(activeForm);
                (phrase as UIUDOBean).LoadToForm(activeForm);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }

        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits these handlers to an exact, case-sensitive match on the form type.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
        }

    }
}

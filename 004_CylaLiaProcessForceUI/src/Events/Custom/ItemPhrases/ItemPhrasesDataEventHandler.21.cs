/*
 * Handles SAP Business One UI data events for the item phrase form. Each handler builds a new item
 * phrase document from the factory and freezes the form while it works. Before add, update and
 * delete, the handler copies the form's values into the document and asks it to validate. It then
 * calls SetBubbleEvent to allow or cancel the operation, passing any error text. After add, update
 * and load, the handlers clear or refresh form data, and HandleEvent limits all of this to one
 * form type.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.ItemPhrase;
    using SAPbouiCOM;
    [EnableEvent("DORBEFEN_OIPhra")]
    internal class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The active form is read outside the try, so a failure here propagates instead of
            // cancelling the add.
            IForm activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops redraw while the document reads and writes the form; the finally
                // block unfreezes even when an exception is thrown.
                activeForm.Freeze(true);
                // A fresh document is created with an empty key on every event, so no state
                // carries between handlers.
                IItemPhrase document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemPhrase) as IItemPhrase;
                (document as UIUDOBean).LoadFromForm(activeForm);
                // A false result cancels the add and shows the document's ErrorDescription; true
                // lets the add proceed.
                if (!(document as UIUDOBean).LoadToFormBeforeAdd(activeForm))
                    SetBubbleEvent(false, document.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, using the exception message as the error
                // text.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Clears the GroupName user data source on the active form once the add has completed.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            IForm activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                activeForm.Freeze(true);
                IItemPhrase document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemPhrase) as IItemPhrase;
                (document as UIUDOBean).LoadFromForm(activeForm);
                // Same flow as the add handler, but the document's pre-update step decides whether
                // the update proceeds.
                if (!(document as UIUDOBean).LoadToFormBeforeUpdate(activeForm))
                    SetBubbleEvent(false, document.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler looks the form up by the event's FormUID rather than using the active
            // form, and has no catch, so errors propagate after the form is unfrozen.
            IForm form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                form.Freeze(true);
                (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemPhrase) as IItemPhrase as UIUDOBean).LoadToForm(form);
                try
                {
                    // If setting "Load" throws, the catch creates it as a short-number source of
                    // size 5 and sets it again; any exception type takes that path.
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch //#FORCEFIX for incorrect .srf version with missing dataSource#
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            IForm activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try, so a factory failure is not turned into a
            // cancelled delete.
            IItemPhrase document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemPhrase) as IItemPhrase;
            try
            {
                activeForm.Freeze(true);
                (document as UIUDOBean).LoadFromForm(activeForm);
                // When CanDelete is true, SetBubbleEvent is not called and the delete is left to
                // continue.
                if (!document.CanDelete())
                {
                    // Shows a status bar message and also cancels with the document's
                    // ErrorDescription.
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, document.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                activeForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            IForm activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Reads the loaded record into the document, then writes it straight back to the
                // same form.
                activeForm.Freeze(true);
                IItemPhrase itemPhrase = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemPhrase) as IItemPhrase;
                (itemPhrase as UIUDOBean).LoadFromForm(activeForm);
                (itemPhrase as UIUDOBean).LoadToForm(activeForm);
            }
            catch (System.Exception ex)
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
            // Only forms of type "DORBEFEN_OIPhra" are handled; events from any other form are
            // ignored.
            bool result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
            return result;
        }
    }
}

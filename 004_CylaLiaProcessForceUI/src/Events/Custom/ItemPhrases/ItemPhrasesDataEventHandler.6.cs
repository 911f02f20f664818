/*
 * Runs the data events of the item phrase form. Before an add or update, it builds an empty item
 * phrase document and reads the form into it. The document then prepares the form, and a false
 * result cancels the event with the document's error text. Before a delete, it cancels the event
 * when the document says it cannot be deleted. After a load or an update, it writes document data
 * back onto the form. Each handler freezes the form while working, and HandleEvent limits all of
 * this to one form type.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.ItemPhrase;

    using PostSharp.Patterns.Diagnostics;

    using SAPbouiCOM;
    using IForm = CylaLia.Core.UI.Events.IForm;

    [EnableEvent("DORBEFEN_OIPhra")]
    internal class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The active form is used here, while the update-after handler finds its form by the
            // event's FormUID.
            Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                activeForm.Freeze(true);
                // The factory result is cast to both IItemPhrase and UIUDOBean. A null result
                // makes the next call throw, and the catch below then cancels the add.
                var doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CTitemPhra) as IItemPhrase;
                ((UIUDOBean)doc).LoadFromForm(activeForm);
                // A false result blocks the add and shows the document's ErrorDescription.
                if (!((UIUDOBean)doc).LoadToFormBeforeAdd(activeForm))
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (System.Exception ex)
            {
                // Any failure cancels the add instead of letting it through unchecked.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form usable even after an exception.
                activeForm.Freeze(false);
            }
        }

        [Log()]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Clears the GroupName user data source after an add succeeds.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        [Log()]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                activeForm.Freeze(true);
                var doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CTitemPhra) as IItemPhrase;
                ((UIUDOBean)doc).LoadFromForm(activeForm);
                // Works the same way as the add check, but through the update-specific
                // preparation.
                if (!((UIUDOBean)doc).LoadToFormBeforeUpdate(activeForm))
                {
                    SetBubbleEvent(false, doc.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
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

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // The new document is written to the form without reading the form first.
                form.Freeze(true);
                ((UIUDOBean)(API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CTitemPhra) as IItemPhrase)).LoadToForm(form);
                try
                {
                    // Item throws when "Load" does not exist yet. The catch then creates it as a
                    // short number of size 5 and sets the value again.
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
                // This handler has no outer catch, so exceptions go to the caller after the form
                // is unfrozen.
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try, so a factory failure here is not turned
            // into a cancelled event.
            var doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CTitemPhra) as IItemPhrase;
            try
            {
                activeForm.Freeze(true);
                ((UIUDOBean)doc).LoadFromForm(activeForm);
                // When CanDelete is true, the bubble event is left untouched here.
                if (!doc.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, doc.ErrorDescription);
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

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                activeForm.Freeze(true);
                // The form is read into the document and then written back from it in the same
                // pass.
                IItemPhrase doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CTitemPhra) as IItemPhrase;
                ((UIUDOBean)doc).LoadFromForm(activeForm);
                ((UIUDOBean)doc).LoadToForm(activeForm);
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

        /// <summary>
        /// Returns true only when FormTypeEx exactly matches the form type in EnableEvent, using a
        /// case-sensitive comparison. A null FormTypeEx would throw.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
    }
}

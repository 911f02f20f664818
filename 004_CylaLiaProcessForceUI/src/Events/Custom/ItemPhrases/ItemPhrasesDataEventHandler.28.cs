/*
 * Handles the add, update, delete and load data events of forms whose type is DORBEFEN_OIPhra.
 * Each handler creates a fresh item-phrase document through UdoFactoryClass, fills it from the
 * form with LoadFromForm, and then checks it or writes it back. The form is frozen meanwhile and
 * unfrozen in finally. Before-add and before-update cancel the event with the document's
 * ErrorDescription when the load-back check returns false, and any caught exception cancels it
 * with its message. After an update, the form's Load user data source is set to 4, which
 * itemPhrasesEventHandler.OnMatrixLoadBefore counts down to skip matrix loads.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    internal class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the active form rather than businessObjectInfo.FormUID, so it assumes the
            // item-phrase form is the one in front when the add starts.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops redraws while fields are read and rewritten; finally unfreezes
                // even when an exception is thrown.
                form.Freeze(true);
                // The result is cast both to IItemPhrase and to UIUDOBean. If the factory returns
                // something that is not both, the cast gives null, the next call throws, and the
                // catch cancels the add with that message.
                var itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
                (itemPhrase as UIUDOBean).LoadFromForm(form);
                // A false result from LoadToFormBeforeAdd blocks the add and shows the document's
                // ErrorDescription.
                if (!(itemPhrase as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, itemPhrase.ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }
            catch (Exception exc)
            {
                this.SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Clears GroupName on the active form once the add has gone through. Item throws if
            // that data source does not exist, and nothing here catches it.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                var itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
                (itemPhrase as UIUDOBean).LoadFromForm(form);
                if (!(itemPhrase as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    this.SetBubbleEvent(false, itemPhrase.ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }
            catch (Exception exc)
            {
                this.SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one finds the form by the event's FormUID instead of
            // taking the active form.
            Form formAfterUpdate = GetApplication().Forms.Item(businessObjectInfo.FormUID);

            try
            {
                formAfterUpdate.Freeze(true);

                // The document is not filled from the form before LoadToForm, so the form receives
                // whatever the new document holds.
                var groupGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
                (groupGroup as UIUDOBean).LoadToForm(formAfterUpdate);
                // Item throws when Load has not been created yet. The catch then adds it as a
                // short number of size 5 and sets it. With the value 4, the next four matrix-load
                // events are cancelled, leaving 3, 2, 1 and then 0.
                try
                {
                    formAfterUpdate.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    formAfterUpdate.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    formAfterUpdate.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                // There is no catch block here, so an exception reaches the caller after the form
                // is unfrozen.
                formAfterUpdate.Freeze(false);
            }
            }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try, so a factory failure is not turned into a
            // cancelled delete by this handler.
            var itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
            try
            {
                form.Freeze(true);
                (itemPhrase as UIUDOBean).LoadFromForm(form);
                // When CanDelete returns false, a translated status-bar message is shown and the
                // delete is cancelled. When it returns true, the bubble flag is left untouched.
                if (!itemPhrase.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, itemPhrase.ErrorDescription);
                }

            }
            catch (Exception exc)
            {
                this.SetBubbleEvent(false, exc.Message);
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
                // Reading the form into the document and writing it straight back applies the
                // document's LoadToForm logic to the record just loaded.
                var itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrase) as IItemPhrase;
                (itemPhrase as UIUDOBean).LoadFromForm(form);
                (itemPhrase as UIUDOBean).LoadToForm(form);
                
            }
            catch (Exception exc)
            {
                this.SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so only the DORBEFEN_OIPhra form type
            // reaches these handlers.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
        }
    }
}

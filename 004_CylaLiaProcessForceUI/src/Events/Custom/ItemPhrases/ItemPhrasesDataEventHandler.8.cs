/*
 * Runs business-object data events for item phrase forms and checks or refreshes form data through
 * an item phrase document object. Each handler gets a form, freezes it, creates a new document
 * from the factory and copies values between the form and the document. The add, update and delete
 * "before" handlers let the document decide: SetBubbleEvent(false, message) blocks the action and
 * passes on the document's error text, and SetBubbleEvent(true) lets it proceed. No state is kept
 * between calls, because each event builds its own document.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    internal class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler()
        {
        }

        /// <summary>
        /// Validates a new record before it is saved: form values are copied into the document, and
        /// LoadToFormBeforeAdd must return true for the add to go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reads the active form rather than looking it up by businessObjectInfo.FormUID,
                // as the update-after handler does.
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // The finally block unfreezes the form on every exit path, including the early
                    // returns and a caught exception.
                    form.Freeze(true);
                    // If the factory result is not both IItemPhrase and UIUDOBean, "as" yields
                    // null and the next line throws; the catch below then turns that into a
                    // blocked event.
                    var itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctotItemPhrase) as IItemPhrase;
                    (itemPhrase as UIUDOBean).LoadFromForm(form);
                    if (!(itemPhrase as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        this.SetBubbleEvent(false, itemPhrase.ErrorDescription);
                        return;
                    }
                    this.SetBubbleEvent(true);
                    return;
                }
                catch (Exception ex)
                {
                    // Exceptions inside the frozen section block the add with their message
                    // instead of propagating.
                    this.SetBubbleEvent(false, ex.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)

            {
                // Only errors outside the inner try, such as reading ActiveForm or unfreezing,
                // reach here and are rethrown to the caller.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // After a completed add, the "GroupName" user data source is reset to an empty
                // string.
                form.DataSources.UserDataSources.Item("GroupName").Value = "";

                return;
            }
            catch (Exception)

            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctotItemPhrase) as IItemPhrase;
                    (itemPhrase as UIUDOBean).LoadFromForm(form);
                    if (!(itemPhrase as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        this.SetBubbleEvent(false, itemPhrase.ErrorDescription);
                        return;
                    }
                    this.SetBubbleEvent(true);
                    return;
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)

            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This handler finds the form by the FormUID carried in the event instead of
                // taking the active form.
                var form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    var itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctotItemPhrase) as IItemPhrase;
                    (itemPhrase as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Item throws if "Load" does not exist yet, so the catch creates it as a
                        // short number of size 5 and then sets the same value.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    // There is no inner catch here, so a failure is not reported through
                    // SetBubbleEvent and goes on to the outer rethrow.
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)

            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try, so a factory failure skips the
                // freeze and is rethrown by the outer catch.
                var itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctotItemPhrase) as IItemPhrase;
                try
                {
                    form.Freeze(true);
                    (itemPhrase as UIUDOBean).LoadFromForm(form);
                    // When CanDelete is true, SetBubbleEvent is not called and the delete proceeds
                    // without an explicit result.
                    if (!itemPhrase.CanDelete())
                    {
                       // The status bar shows a message by resource key before the delete is
                       // blocked with the document's own error text.
                       StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        this.SetBubbleEvent(false, itemPhrase.ErrorDescription);
                    }
                    return;
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)

            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // Reads the loaded values into the document and then writes them back, so the
                    // document can refresh the form after a record loads.
                    var itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctotItemPhrase) as IItemPhrase;
                    (itemPhrase as UIUDOBean).LoadFromForm(form);
                    (itemPhrase as UIUDOBean).LoadToForm(form);
                    return;
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)

            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type "DORBEFEN_OIPhra" are handled; this matches the
                // EnableEvent attribute on the class.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
            }
            catch (Exception)

            {
                // A null FormTypeEx makes Equals throw, and that exception is rethrown here.
                throw;
            }
        }
    }
}

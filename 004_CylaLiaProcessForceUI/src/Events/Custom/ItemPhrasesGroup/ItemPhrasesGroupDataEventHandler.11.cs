/*
 * Routes the add, update, delete and load events of the item phrase group form through an item
 * phrase group document object. Each handler creates a new document through the UDO factory and
 * fills it from the form with LoadFromForm. It then either checks the data (add, update, delete)
 * or writes the document back onto the form (update-after, load-after). A failed check or a caught
 * exception cancels the event through SetBubbleEvent(false, message). The form stays frozen while
 * the document works and is unfrozen in a finally block. HandleEvent decides which forms reach
 * these handlers.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// Registers the handler for this form type. The same string appears in HandleEvent and
    /// FormTypeEx, so changing the form type means changing all three.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler() : base()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Takes the active form rather than looking it up by businessObjectInfo.FormUID,
                // so it relies on the form raising the event being the active one.
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads and writes
                    // it. The finally block unfreezes it even when an exception is caught.
                    form.Freeze(true);
                    CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.IItemPhraseGroup document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPhraseGroup) as CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                    document.LoadFromForm(form);
                    // LoadToFormBeforeAdd returns false when the add must not go ahead, and
                    // ErrorDescription then holds the message shown with the cancelled event.
                    if (!document.LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception exception)
                {
                    // Any exception from the document cancels the add and shows its message
                    // instead of passing the exception on.
                    SetBubbleEvent(false, exception.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Only rethrows. Errors raised before the inner try, such as reading the active
                // form, reach the caller without freezing or cancelling.
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.IItemPhraseGroup document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPhraseGroup) as CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                    document.LoadFromForm(form);
                    // Same flow as the add handler, but checked by the update rule
                    // LoadToFormBeforeUpdate.
                    if (!document.LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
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

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the before-events, this looks the form up by the UID carried in the event
                // info.
                SAPbouiCOM.Form form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                // There is no catch here, so exceptions after the update go up to the caller
                // rather than becoming a cancelled event.
                try
                {
                    form.Freeze(true);
                    CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.IItemPhraseGroup document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPhraseGroup) as CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                    document.LoadFromForm(form);
                    // Writes the document back onto the form after the saved update.
                    document.LoadToForm(form);
                    try
                    {
                        // Item throws when the "Load" user data source does not exist yet. The
                        // catch then adds it as a short number of size 5 and sets it, so later
                        // calls only overwrite the value.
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
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a factory error skips the
                // cancel path and propagates.
                CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.IItemPhraseGroup document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPhraseGroup) as CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                try
                {
                    form.Freeze(true);
                    document.LoadFromForm(form);
                    // SetBubbleEvent is called only on failure. When CanDelete returns true, the
                    // bubble state is left as it already was.
                    if (!document.CanDelete())
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                    }
                }
                catch (Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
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

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.IItemPhraseGroup document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPhraseGroup) as CylaLia.ProcessForce.API.Documents.ItemPhraseGroup.IItemPhraseGroup;
                    document.LoadFromForm(form);
                    document.LoadToForm(form);
                }
                catch (Exception exception)
                {
                    // A load error is reported by cancelling the event with the exception message.
                    SetBubbleEvent(false, exception.Message);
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

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_ItemPhGrp" are handled by this class; this
            // must match the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
        }

        /// <summary>
        /// Holds the same form type string that the attribute and HandleEvent use as literals.
        /// </summary>
        private const string FormTypeEx = "DORBEFEN_ItemPhGrp";
    }
}

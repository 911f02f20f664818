/*
 * Handles data events (add, update, delete and load) for item text forms of type "DORBEFEN_IText".
 * Each handler builds a fresh item text document through the factory and moves data between it and
 * the form. Before-events copy the form into the document and cancel the operation through
 * SetBubbleEvent(false, message) when validation fails or anything throws. After-events push
 * document data back into the form. Every handler freezes the form while it works and unfreezes it
 * in a finally block.
 */
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{

    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ItemText;

    /// <summary>
    /// The same form type string is matched again in HandleEvent, which decides per event whether
    /// these handlers run.
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
    internal class ItemTextDataEventHandler : ApplicationDataEvent
    {
        public ItemTextDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is taken from the active form, not from businessObjectInfo.FormUID, so
                // this relies on the item text form being the active one when the add starts.
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);
                    // A new document is created with an empty string key on every event, so no
                    // document state carries over between events.
                    var ItemText = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText);
                    (ItemText as UIUDOBean).LoadFromForm(activeForm);
                    // A false result cancels the add and passes on the document's
                    // ErrorDescription. An exception in the block above also cancels it, with the
                    // exception message.
                    if (!(ItemText as UIUDOBean).LoadToFormBeforeAdd(activeForm))
                    {
                        SetBubbleEvent(false, (ItemText as IUDOBean).ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (System.Exception xcpt)
                {
                    SetBubbleEvent(false, xcpt.Message);
                }
                finally
                {
                    // This runs whether the add was accepted, vetoed or threw, so the form is
                    // never left frozen.
                    activeForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                // Failures outside the inner try, such as reading the active form, are rethrown
                // unchanged and do not cancel the event through SetBubbleEvent.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the "Load" handling in OnFormDataUpdateAfter, there is no fallback if
                // "GroupName" is missing. Any error here propagates to the caller.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);
                    var ItemText = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText);
                    (ItemText as UIUDOBean).LoadFromForm(activeForm);
                    // This follows the same validate-or-cancel pattern as the add, but the check
                    // is LoadToFormBeforeUpdate.
                    if (!(ItemText as UIUDOBean).LoadToFormBeforeUpdate(activeForm))
                    {
                        SetBubbleEvent(false, (ItemText as IUDOBean).ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (System.Exception xcpt)
                {
                    SetBubbleEvent(false, xcpt.Message);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is looked up by the event's FormUID rather than taken from the active
                // form.
                var form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);

                    var ItemText = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText);
                    (ItemText as UIUDOBean).LoadToForm(form);

                    // If reading "Load" throws, the data source is added as a short number of size
                    // 5 and then set to "4". The first update creates it and later updates only
                    // overwrite it.
                    try
                    {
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
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a factory failure is rethrown
                // rather than cancelling the delete.
                var ItemText = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText);
                try
                {
                    form.Freeze(true);
                    (ItemText as UIUDOBean).LoadFromForm(form);
                    // When CanDelete returns true, SetBubbleEvent is not called, so the delete
                    // proceeds with whatever default the base class holds.
                    if (!ItemText.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, ItemText.ErrorDescription);
                    }
                }
                catch (System.Exception xcpt)
                {
                    SetBubbleEvent(false, xcpt.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var ItemText = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText);
                    (ItemText as UIUDOBean).LoadFromForm(form);
                    (ItemText as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception xcpt)
                {
                    // An exception is reported through SetBubbleEvent(false, message) even though
                    // the load has already happened.
                    SetBubbleEvent(false, xcpt.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool performEvent = false;
            try
            {
                // Only events from forms of type "DORBEFEN_IText" are handled; events from every
                // other form type are passed over.
                performEvent = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
            }
            catch (System.Exception)
            {
                throw;
            }
            return performEvent;
        }
    }
}

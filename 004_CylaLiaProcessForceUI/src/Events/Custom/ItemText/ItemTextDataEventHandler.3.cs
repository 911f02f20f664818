/*
 * Checks and refreshes item-text forms around their data events. Before an add or update, a new
 * item-text document is created through the factory and filled from the form. The bean's
 * before-add or before-update step then runs, and if it returns false the event is cancelled with
 * the bean's error text. After an update the form is reloaded and its "Load" user data source is
 * set to "4". A delete is blocked when the document reports it cannot be deleted. Each handler
 * freezes the form while it works and unfreezes it in a finally block.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemText;
using System;
using SAPbouiCOM;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// The handler is registered for the "DORBEFEN_IText" form type. HandleEvent checks the same type
    /// again.
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
    internal class ItemTextDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemTextDataEventHandler()
        { }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form comes from the application's active form, not from businessObjectInfo,
                // so the handler relies on the event's form being the active one.
                Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops redraws while values move between the form and the document;
                    // the finally block unfreezes the form even when an exception occurs.
                    form.Freeze(true);
                    // A fresh document is built on every event, so nothing carries over between
                    // calls.
                    IItemText item = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udoItemText)) as IItemText;
                    (item as UIUDOBean).LoadFromForm(form);
                    // A false result cancels the add and shows the bean's ErrorDescription; any
                    // exception in these steps also cancels it, with the exception message.
                    if (!(item as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, ((IUDOBean)item).ErrorDescription);
                    else SetBubbleEvent(true);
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
            catch
            {
                // Failures outside the inner try, such as reading the active form, are rethrown
                // unchanged instead of cancelling the event.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Item throws when "GroupName" does not exist on the form, and that exception is
                // rethrown.
                CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemText item = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udoItemText)) as IItemText;
                    (item as UIUDOBean).LoadFromForm(form);
                    // Same flow as the add handler, but the decision comes from the before-update
                    // step.
                    if (!(item as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, ((IUDOBean)item).ErrorDescription);
                    else SetBubbleEvent(true);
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
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one finds the form by the event's FormUID.
                Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udoItemText) as IItemText as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Item throws when "Load" is missing; the catch then adds it as a short
                        // number of length 5 and sets the value.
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
                    // This handler has no catch that calls SetBubbleEvent, so errors here reach
                    // the outer rethrow.
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try, so a factory failure is rethrown
                // rather than cancelling the delete, and the form is not yet frozen.
                IItemText documentdata = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udoItemText)) as IItemText;
                try
                {
                    form.Freeze(true);
                    (documentdata as UIUDOBean).LoadFromForm(form);
                    // When CanDelete returns false, a status-bar message is shown by key and the
                    // delete is cancelled; when it returns true, SetBubbleEvent is not called at
                    // all.
                    if (!((IUDOBean)documentdata).CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, ((IUDOBean)documentdata).ErrorDescription);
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
            catch
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // Reading the form and writing it back in one pass lets the bean update the
                    // freshly loaded form from its own values.
                    IItemText documentdata = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udoItemText) as IItemText);
                    (documentdata as UIUDOBean).LoadFromForm(form);
                    (documentdata as UIUDOBean).LoadToForm(form);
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
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Returns false for any other form type, so the overrides above run only for
        /// "DORBEFEN_IText" forms.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type "DORBEFEN_IText" are handled, which matches the
                // EnableEvent attribute.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
            }
            catch
            {
                throw;
            }
        }
    }
}

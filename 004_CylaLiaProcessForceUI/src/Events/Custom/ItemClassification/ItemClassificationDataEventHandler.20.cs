/*
 * Handles data events for the DORBEFEN_ItemClass form. Before an add, update or delete, it copies
 * the form into a new item classification document, and that document's checks decide whether the
 * action goes ahead. A refusal or exception is reported through SetBubbleEvent. After an update or
 * load, the document writes back into the form, and after an add the GroupName user data source is
 * cleared. Each handler creates its own document through the UDO factory, so no state is kept
 * between events, while HandleEvent filters events by form type.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using SAPbouiCOM;
using CylaLia.ProcessForce.Core.Services;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    /// <summary>
    /// The attribute's string is the same form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClass")]
    internal class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationDataEventHandler()
        {
        }
        /// <summary>
        /// The add goes ahead only when LoadToFormBeforeAdd returns true. On false, the add is
        /// cancelled with the document's ErrorDescription. An exception also cancels it, using the
        /// exception's message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The active form is used, not businessObjectInfo.FormUID, so this relies on the
                // event's form being the one in focus.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops redraws while the document reads and writes the form, and it
                    // must be undone in finally or the form stays frozen.
                    form.Freeze(true);
                    IItemClassification Document = Factory.UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.o_ItemClassification) as IItemClassification;
                    (Document as UIUDOBean).LoadFromForm(form);
                    // LoadFromForm has to run first, so the check sees the form's current values.
                    if (!(Document as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Document.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception)
            {
                // Errors from fetching the active form are rethrown to the caller instead of
                // cancelling the event.
                throw;
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // If the form has no GroupName user data source, the lookup fails and the rethrow
                // passes the error on.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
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
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // This follows the add pattern, but LoadToFormBeforeUpdate makes the decision.
                    IItemClassification Document = Factory.UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.o_ItemClassification) as IItemClassification;
                    (Document as UIUDOBean).LoadFromForm(form);
                    if (!(Document as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, Document.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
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
                // This handler alone looks up the form by the event's FormUID. It has no general
                // catch, so a failure here propagates after the form is unfrozen instead of
                // reaching SetBubbleEvent.
                Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    // LoadToForm runs on a new document without a prior LoadFromForm, so only what
                    // the document itself supplies is written to the form.
                    IItemClassification Document = Factory.UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.o_ItemClassification) as IItemClassification;
                    (Document as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // The first time, the Load source does not exist, so the catch adds it as
                        // a short number of size 5 and then sets it. Later updates just overwrite
                        // the value.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        ((IUserDataSources)form.DataSources.UserDataSources).Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try, so a factory failure skips
                // SetBubbleEvent and is rethrown by the outer catch.
                IItemClassification Document = Factory.UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.o_ItemClassification) as IItemClassification;
                try
                {
                    form.Freeze(true);
                    (Document as UIUDOBean).LoadFromForm(form);
                    // When CanDelete is true, nothing is set here and the delete goes on as
                    // normal. When it is false, the status bar shows a message by key and the
                    // delete is cancelled with ErrorDescription.
                    if (!Document.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, Document.ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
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

        /// <summary>
        /// After a record loads, the form is read into the document and written straight back. This
        /// lets the document rewrite the form from the values just loaded.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemClassification Document = Factory.UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.o_ItemClassification) as IItemClassification;
                    (Document as UIUDOBean).LoadFromForm(form);
                    (Document as UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // A failure during load is recorded through SetBubbleEvent with its message.
                    SetBubbleEvent(false, e.Message);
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
            bool result;

            try
            {
                // Only events from the DORBEFEN_ItemClass form type are handled. The comparison is
                // ordinal and case-sensitive, and a null FormTypeEx throws.
                result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
            }
            catch (Exception)
            {
                throw;
            }
            // True means this event belongs to the item classification form and the overrides
            // above apply to it.
            return result;
        }
    }
}

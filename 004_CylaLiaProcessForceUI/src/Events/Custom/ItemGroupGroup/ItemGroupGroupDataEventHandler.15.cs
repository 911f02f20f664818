/*
 * Handles the data events of one form type by building a fresh ItemGroupGroup document from the
 * factory with an empty key and linking it to the form. Most handlers freeze the form, copy its
 * values into the document with LoadFromForm, then either let the document check them (add,
 * update, delete) or write it back with LoadToForm (after load and update). A failed check calls
 * SetBubbleEvent(false) with the document's ErrorDescription. Each handler unfreezes the form in a
 * finally block, so a failure does not leave it frozen.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using System;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Handles data events only for forms of type DORBEFEN_ItemGrpGrp. Add and update are cancelled
    /// when the check fails, delete is cancelled when the record cannot be deleted, and the display
    /// is refreshed after load and update.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler()
        {

        }

        /// <summary>
        /// LoadToFormBeforeAdd returning false cancels the add and shows ErrorDescription.
        /// Returning true sets the bubble flag explicitly, so the add goes ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing holds back redraws while the document reads and writes many form
                    // fields.
                    form.Freeze(true);
                    IItemGroupGroup ItemGroupGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    (ItemGroupGroup as UIUDOBean).LoadFromForm(form);
                    if (!(ItemGroupGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, ItemGroupGroup.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // An exception in the check cancels the add and shows its message. The outer
                    // catch only rethrows, so it gets only failures from reading ActiveForm or
                    // from the unfreeze.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Empty body, so nothing is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Same order as the add handler: copy from the form, then check with
        /// LoadToFormBeforeUpdate. A false result or an exception cancels the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemGroupGroup ItemGroupGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    (ItemGroupGroup as UIUDOBean).LoadFromForm(form);
                    if (!(ItemGroupGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, ItemGroupGroup.ErrorDescription);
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
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// The form is taken from the event's FormUID, not from ActiveForm. LoadToForm runs on a
        /// new document without LoadFromForm first. There is no inner catch, so a failure here
        /// reaches the caller instead of being reported through SetBubbleEvent.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // If reading the "Load" user data source throws, the catch assumes it is
                        // absent. It adds "Load" as a short number of size 5, then sets it to "4".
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
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// The document is created outside the inner try, so a factory failure is rethrown rather
        /// than cancelling the delete. Only a false CanDelete or an exception cancels. Otherwise
        /// the bubble flag is left unchanged.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                IItemGroupGroup ItemGroupGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                try
                {
                    form.Freeze(true);
                    (ItemGroupGroup as UIUDOBean).LoadFromForm(form);
                    if (!ItemGroupGroup.CanDelete())
                        SetBubbleEvent(false, ItemGroupGroup.ErrorDescription);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Round trip after a load: form values go into the document, then LoadToForm writes it
        /// back to the form. An exception is reported through SetBubbleEvent(false) with its
        /// message.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemGroupGroup ItemGroupGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    (ItemGroupGroup as UIUDOBean).LoadFromForm(form);
                    (ItemGroupGroup as UIUDOBean).LoadToForm(form);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// string.Equals compares ordinally and is case-sensitive, so only the exact text
        /// "DORBEFEN_ItemGrpGrp" is accepted.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}

/*
 * Handles add, update, delete and load data events for forms whose FormTypeEx is "DORBEFEN_IText",
 * passing each through a new IItemText document from the UDO factory. Each handler freezes the
 * form, copies its values into the document with LoadFromForm, and then either validates
 * (LoadToFormBeforeAdd, LoadToFormBeforeUpdate, CanDelete) or writes document state back with
 * LoadToForm. The form is unfrozen in a finally block. Validation outcomes go to SetBubbleEvent,
 * with the document's ErrorDescription or the exception message when false. HandleEvent decides
 * which forms reach these handlers.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using System.Security.Permissions;
using NLog;
using PostSharp.Patterns.Diagnostics;
using LogLevel = PostSharp.Patterns.Diagnostics.LogLevel;



namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// The event name here is the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
  
    internal class ItemTextDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Holds no state, so every handler builds a fresh document and reads everything it needs
        /// from the form.
        /// </summary>
        public ItemTextDataEventHandler() : base()
        {

        }
        [Log(AttributePriority = 3)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Declared outside the inner try so the finally block can reach it to unfreeze.
            SAPbouiCOM.Form form;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Paired with Freeze(false) in the finally block, so the form is unfrozen even
                    // when loading or validation throws.
                    form.Freeze(true);
                    IItemText itemText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemText) as IItemText;
                    (itemText as UIUDOBean).LoadFromForm(form);
                    // The Boolean from LoadToFormBeforeAdd decides the bubble value; on false, the
                    // reason comes from the document's ErrorDescription.
                    if (!(itemText as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, itemText.ErrorDescription);
                    }
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Errors during loading or validation become a false bubble with the message.
                    // Only a failure to read ActiveForm reaches the outer catch, which rethrows.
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
        [Log(AttributePriority = 3)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After the add, clears the "GroupName" user data source on the active form. Item
                // throws if that source does not exist, and the exception is rethrown.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log(AttributePriority = 3)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemText itemText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemText) as IItemText;
                    (itemText as UIUDOBean).LoadFromForm(form);
                    // Same validation path as the add handler, but it uses the update check.
                    if (!(itemText as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, itemText.ErrorDescription);
                    }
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

        [Log(AttributePriority = 3)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form;
                // Unlike the other handlers, the form is found by businessObjectInfo.FormUID
                // rather than taken from ActiveForm.
                form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);

                    IItemText itemText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemText) as IItemText;
                    (itemText as UIUDOBean).LoadFromForm(form);
                    (itemText as UIUDOBean).LoadToForm(form);
                    // Item throws when "Load" is missing. The catch then adds it as a short number
                    // of length 5 and sets it to "4", so the value ends the same either way.
                    try
                    {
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

        [Log(AttributePriority = 3)]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                // Created before the inner try, so a factory failure goes to the outer catch and
                // is rethrown rather than turned into a false bubble.
                IItemText itemText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemText) as IItemText;
                try
                {
                    form.Freeze(true);
                    (itemText as UIUDOBean).LoadFromForm(form);
                    // When CanDelete is false, a status bar message is shown by key and the delete
                    // is refused. When it is true, SetBubbleEvent is not called here.
                    if (!(itemText.CanDelete()))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, itemText.ErrorDescription);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log(AttributePriority = 3)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            try
            {
                form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // Reloads the document from the form and writes it back. No bubble value is
                    // set on success.
                    IItemText itemText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemText) as IItemText;
                    (itemText as UIUDOBean).LoadFromForm(form);
                    (itemText as UIUDOBean).LoadToForm(form);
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

        [Log(AttributePriority = 3)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals(string) is ordinal and case-sensitive, and a null FormTypeEx would
            // throw here.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
        }
    }
}

/*
 * Runs validation and form refresh for the item-text UDO form around data add, update, delete and
 * load events. Before an add or update, it builds an item-text document from the form and cancels
 * the operation with the document's error description if the document rejects it. After an update
 * or load, it writes document values back onto the form, and after an add it clears a user data
 * source. The form is frozen while each handler works and unfrozen in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemText;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// This identifier matches the FormTypeEx string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
    internal class ItemTextDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken from the active form, whereas OnFormDataUpdateAfter looks it up by
            // businessObjectInfo.FormUID.
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing suspends redraw while the document reads and writes fields, and the
                // finally block unfreezes the form even when an exception was caught.
                form.Freeze(true);
                // The document is created with an empty key and filled from the form, so the check
                // runs against the values entered on the form.
                IItemText document = Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.otItemText) as IItemText;
                (document as UIUDOBean).LoadFromForm(form);

                // A false result cancels the add by clearing the bubble flag, with the document's
                // error description as the message.
                if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, document.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add and shows the exception message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After a successful add, the "GroupName" user data source is reset to an empty
            // string.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value =
                string.Empty;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemText document = Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, ObjectTypes.otItemText) as IItemText;
                (document as UIUDOBean).LoadFromForm(form);
                // This is the same check as before an add, but it uses the update variant.
                if (!(document as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, document.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent(true);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one looks up the form by the event's FormUID.
                SAPbouiCOM.Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

                try
                {
                    form.Freeze(true);
                    IItemText document = Factory.UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.otItemText) as IItemText;
                    (document as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // If Item throws, the catch adds "Load" as a short-number data source of
                        // size 5 and assigns "4" again.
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
                // Exceptions are rethrown unchanged to the caller instead of cancelling the event.
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created before the try, so an exception here bypasses the catch and
            // is not turned into a cancelled event.
            IItemText document = Factory.UdoFactoryClass
                .CreateDocument(string.Empty, ObjectTypes.otItemText) as IItemText;
            try
            {
                form.Freeze(true);
                (document as UIUDOBean).LoadFromForm(form);
                // When deletion is refused, a status bar message is shown by key and the event is
                // cancelled. On success, the bubble flag is left untouched.
                if (!document.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, document.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);
                    // The document reads the loaded record from the form and writes it straight
                    // back, applying whatever LoadToForm sets.
                    var document = Factory.UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.otItemText) as IItemText;
                    (document as UIUDOBean).LoadFromForm(form);
                    (document as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Errors inside the frozen block are reported here. The outer rethrow only
                    // sees failures from getting the active form.
                    SetBubbleEvent(false, ex.Message);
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
            // The comparison is ordinal and case-sensitive, so only this exact form type is
            // handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
        }
    }
}

/*
 * Checks and refreshes item-group form data around SAP Business One form data events. The add,
 * update, delete and load handlers share one pattern. Each takes the active form, freezes it, and
 * creates a fresh item-group document from the factory. It loads that document from the form and
 * calls one document hook. If the hook fails or anything throws, SetBubbleEvent(false, message)
 * cancels the event and reports the error. A finally block unfreezes the form even when a step
 * throws.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    /// <summary>
    /// Registers this handler for data events of the DORBEFEN_OIGroup form type; HandleEvent narrows
    /// it to that form type again at runtime.
    /// </summary>
    [EnableEvent("DORBEFEN_OIGroup")]
    internal class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupDataEventHandler() { }

        /// <summary>
        /// Before an add, the form is loaded into the document with the flag true, and
        /// LoadToFormBeforeAdd decides the result; false cancels the add with the document's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freeze(true) must be matched by the Freeze(false) in finally, or the form
                    // stays frozen after an error.
                    form.Freeze(true);
                    var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                    (document as UIUDOBean).LoadFromForm(form, true);
                    if (!(document as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                        return;
                    }
                    // Allows the add only after the hook has returned true.
                    SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Exceptions from the factory or the hooks cancel the add with their message
                    // instead of reaching the outer catch.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception)
            {
                // Only failures outside the inner try reach this point and are rethrown unchanged,
                // such as reading ActiveForm or the Freeze(false) in finally.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After a successful add, sets the "GroupName" user data source on the active form
                // to an empty string.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Mirrors the add path but calls LoadToFormBeforeUpdate; a false result or an exception
        /// cancels the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                    (document as UIUDOBean).LoadFromForm(form, true);
                    if (!(document as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, document.ErrorDescription);
                        return;
                    }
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The try block is empty, so nothing happens after an update.
            try
            { }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike add and update, this handler creates the document before the inner try. A factory
        /// failure therefore skips the unfreeze and is rethrown by the outer catch rather than
        /// cancelling the delete. LoadFromForm is called here without the second argument.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                try
                {
                    form.Freeze(true);
                    (document as UIUDOBean).LoadFromForm(form);
                    if (!document.CanDelete())
                    {
                        // Shows the status bar message identified by this key, then cancels the
                        // delete with the document's own ErrorDescription. When CanDelete returns
                        // true, SetBubbleEvent is not called here.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the form is read into a new document and LoadToFormAfterLoad
        /// writes back to the form. An exception still calls SetBubbleEvent(false) with its
        /// message.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var form1 = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                    (form1 as UIUDOBean).LoadFromForm(form);
                    (form1 as UIUDOBean).LoadToFormAfterLoad(form);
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
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Compares FormTypeEx with case-sensitive ordinal equality, so only exactly
            // "DORBEFEN_OIGroup" is handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}

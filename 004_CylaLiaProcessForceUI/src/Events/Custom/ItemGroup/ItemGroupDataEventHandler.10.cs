/*
 * Handles data events of the item group form. Before add and update, a new item group document is
 * created, filled from the active form and validated, and the result goes to SetBubbleEvent, which
 * lets the operation go ahead or stops it with a message. Before delete, the document's CanDelete
 * check decides. After load, the document is written back to the form, and after add a user data
 * source is cleared. Each handler that touches the document freezes the form during the work.
 * Errors inside that work become a stopped event with the exception text, and errors outside it
 * are rethrown.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    /// <summary>
    /// The class is registered for the form type "DORBEFEN_OIGroup", and HandleEvent repeats the
    /// same test at run time.
    /// </summary>
    [EnableEvent("DORBEFEN_OIGroup")]
    [LogAspect(AttributeExclude = true)]
    internal class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        [ApplEventLogger]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form comes from ActiveForm rather than from businessObjectInfo, so the
                // handler works on whichever form is active when the event fires.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads and writes
                    // it, and the finally block unfreezes it even after an exception.
                    form.Freeze(true);
                    // A fresh document is created for each event with an empty first argument,
                    // then filled from the form. linesActiveRowAlignment is set to true here and
                    // in the update path, but not in the delete or load paths.
                    IItemGroup mainDocument =
                       UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ItemGroup) as IItemGroup;
                    (mainDocument as UIUDOBean).LoadFromForm(form, linesActiveRowAlignment: true);
                    // A false result stops the add and passes the document's ErrorDescription as
                    // the message, while true lets the add proceed.
                    if (!(mainDocument as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, mainDocument.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    // Any exception from creating, loading or validating the document stops the
                    // add with its message instead of propagating.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                // Only failures outside the inner try, such as reading ActiveForm, reach this
                // catch, and they are rethrown unchanged.
                throw;
            }
        }

        [ApplEventLogger]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // After an add, the GroupName user data source on the active form is set to an
                // empty string.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        [ApplEventLogger]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemGroup mainDocument =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ItemGroup) as IItemGroup;
                    (mainDocument as UIUDOBean).LoadFromForm(form, linesActiveRowAlignment: true);
                    // This follows the add pattern, but validation runs through
                    // LoadToFormBeforeUpdate.
                    if (!(mainDocument as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, mainDocument.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {

                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {

                throw;
            }
        }

        [ApplEventLogger]

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // No work is done after an update, so the override only keeps the event handled.
            try
            {
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        [ApplEventLogger]

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try here, so a factory failure reaches
                // the outer catch and is rethrown instead of stopping the delete.
                IItemGroup mainDocument =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ItemGroup) as IItemGroup;
                try
                {
                    form.Freeze(true);
                    (mainDocument as UIUDOBean).LoadFromForm(form);
                    // When CanDelete is false, a status bar message is shown by its key and the
                    // delete is stopped. When it is true, SetBubbleEvent is not called here.
                    if (!mainDocument.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, mainDocument.ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {

                throw;
            }
        }

        [ApplEventLogger]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemGroup mainDocument =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ItemGroup) as IItemGroup;
                    (mainDocument as UIUDOBean).LoadFromForm(form);
                    (mainDocument as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {

                throw;
            }
        }


        [ApplEventLogger]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type "DORBEFEN_OIGroup" are routed to this handler, matching the
                // EnableEvent attribute on the class.
                return (businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup"));
            }
            catch (System.Exception ex)
            {

                // A null FormTypeEx would throw on Equals, and that exception is rethrown here.
                throw;
            }
        }
    }
}

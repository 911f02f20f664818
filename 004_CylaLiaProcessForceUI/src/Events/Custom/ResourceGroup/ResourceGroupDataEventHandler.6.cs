/*
 * Runs data-event checks for the form whose FormTypeEx is "DORBEFEN_ResourceGroup". Before an add
 * or update, it builds a new resource group document through the UDO factory and fills it from the
 * current form. The document's before-add or before-update result then decides, through
 * SetBubbleEvent, whether the save goes on. Before a delete, it reads the active form into a new
 * document and cancels when CanDelete fails. After a load, it writes the document back to the form
 * and sets whether grpCodBox is editable from CanDelete. Each handler creates its own document,
 * and the class keeps no fields between events.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using SAPbouiCOM.Framework;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events.Core;
using CylaLia.Core.UI.Forms.Core;
using CylaLia.Core.Messaging;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.SystemData;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.Core.Collections;
using CylaLia.Core.Interfaces;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    /// <summary>
    /// The attribute uses the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        public ResourceGroupDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form parentForm = businessObjectInfo.CurrentForm;
                // The document starts empty and only gets values from the form on the next line,
                // so the check below works on what is on screen, including unsaved edits.
                var resourceGroupBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CT_ResourceGroup) as IResourceGroup;
                (resourceGroupBean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(parentForm);
                try
                {
                    // The boolean result becomes the bubble flag: false stops the add, and true
                    // lets it continue.
                    SetBubbleEvent((resourceGroupBean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(parentForm));
                }
                catch (Exception ex)
                {
                    // An exception here is shown on the status bar and cancels the add.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form parentForm = businessObjectInfo.CurrentForm;
                // This is the same build-then-fill sequence as the add path, so both paths check
                // the same data.
                var resourceGroupBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CT_ResourceGroup) as IResourceGroup;
                (resourceGroupBean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(parentForm);
                try
                {
                    // Here the before-update result decides whether the update goes on.
                    SetBubbleEvent((resourceGroupBean as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(parentForm));
                }
                catch (Exception ex)
                {
                    // As with add, an exception is reported and cancels the update.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one takes whichever form is active when the
                // event fires, not businessObjectInfo.CurrentForm.
                var form = ConnectionHolder.Application.Forms.ActiveForm;

                IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CT_ResourceGroup);
                try
                {
                    // The freeze is paired with the finally block, so the form is unfrozen on
                    // every path, including both early returns.
                    form.Freeze(true);
                    (resourceGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    if (!resourceGroup.CanDelete())
                    {
                        // A failed CanDelete cancels the delete and passes the document's
                        // ErrorDescription as the message shown with the cancellation.
                        SetBubbleEvent(false, resourceGroup.ErrorDescription);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // An exception while reading the form or checking the document also cancels
                    // the delete, carrying the exception text.
                    SetBubbleEvent(false, ex.Message);
                    return;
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

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var parentForm = businessObjectInfo.CurrentForm;
                // The document is read from the form and then written back, so the form shows the
                // document's view of the loaded record.
                var bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CT_ResourceGroup) as IResourceGroup;
                (bean as UIUDOBean).LoadFromForm(parentForm);
                (bean as UIUDOBean).LoadToForm(parentForm);
                // Both branches set the attribute explicitly. Without this, a locked grpCodBox
                // from a group that could not be deleted would stay locked when a deletable group
                // is loaded next.
                if (!bean.CanDelete())
                    parentForm.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                else
                    parentForm.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
            }
            catch (Exception)
            {

                throw;
            }

        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This returns true only for this exact form type string, so events from other
                // forms give false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
            }
            catch (Exception)
            {

                throw;
            }
        }

    }
}

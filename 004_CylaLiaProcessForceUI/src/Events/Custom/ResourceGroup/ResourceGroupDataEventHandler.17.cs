/*
 * Checks and loads resource group data as the matching SAP Business One form adds, updates,
 * deletes or loads a record. Each handler asks the factory for a fresh resource group document and
 * fills it from the form. The add and update handlers then let the document decide whether the
 * action may go on, and any exception cancels it with a status-bar message. The delete handler
 * cancels when the document reports it cannot be deleted. The load handler pushes the document
 * back into the form and locks the code field when deletion is not allowed.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    /// <summary>
    /// The same form type string is compared in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                // A new document is built on every event, so no state carries over between calls;
                // it reflects only what the form holds right now.
                IResourceGroup obj = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ResourceGroup) as IResourceGroup;
                (obj as UIUDOBean).LoadFromForm(form);

                try
                {
                    // The boolean returned by LoadToFormBeforeAdd decides whether the add goes on;
                    // false stops it.
                    this.SetBubbleEvent((obj as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // If that call throws, the error is shown on the status bar and the
                    // add is stopped.
                    ConnectionHolder.Application.StatusBar.SetText(
                        $"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}",
                        (BoMessageTime)BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace intact.
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) 
        {
            // Nothing happens after an add; the wrapper only rethrows.
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) 
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                IResourceGroup obj = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ResourceGroup) as IResourceGroup;
                (obj as UIUDOBean).LoadFromForm(form);

                try
                {
                    // Mirrors the add path, with LoadToFormBeforeUpdate deciding whether the
                    // update goes on.
                    this.SetBubbleEvent((obj as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(
                        $"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}",
                        (BoMessageTime)BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                    // Any exception from the update check cancels the update, after the translated
                    // error is shown.
                    this.SetBubbleEvent(false);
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
                // The form comes from the application's active form, not from
                // businessObjectInfo.CurrentForm as in the other handlers.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                IResourceGroup obj = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ResourceGroup);
                
                try
                {
                    // The form stays frozen while data is read, and the finally block unfreezes it
                    // even when loading or the check throws.
                    form.Freeze(true);
                    (obj as UIUDOBean).LoadFromForm(form);

                    // When CanDelete is false, the delete is cancelled and the document's
                    // ErrorDescription goes with the cancel.
                    if (!obj.CanDelete())
                        this.SetBubbleEvent(false, obj.ErrorDescription);
                }
                catch (Exception ex)
                {
                    // An exception here also cancels the delete, passing its message instead.
                    this.SetBubbleEvent(false, ex.Message);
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
                var form = businessObjectInfo.CurrentForm;
                IResourceGroup obj = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ResourceGroup) as IResourceGroup;
                (obj as UIUDOBean).LoadFromForm(form);
                (obj as UIUDOBean).LoadToForm(form);

                // The code box's editable attribute for mode mask 1 follows CanDelete: true makes
                // it editable, false locks it.
                if (obj.CanDelete())
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                else
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);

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
                // Exact, case-sensitive match; any other form type yields false.
                var isformtypeex = businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
                return isformtypeex;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

/*
 * Gates the data events of one resource group form. Each handler builds a fresh resource group
 * document from the factory, fills it from the form, and reads the outcome from that document, so
 * nothing carries over between events. Before add or update, the document's own pre-save step
 * decides whether the save goes ahead; before delete, its CanDelete check decides. After a load,
 * the form is refilled and the group code field is locked or unlocked by the same CanDelete check.
 * HandleEvent limits all of this to forms of the matching type.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using CylaLia.ProcessForce.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Events.Common;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using Application = System.Windows.Forms.Application;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    /// <summary>
    /// The same form type string is matched again in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // The current form values are the only input, since the document starts empty and is
            // filled by LoadFromForm.
            var rsg = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoResourceGroup) as IResourceGroup;
            (rsg as UIUDOBean).LoadFromForm(form);
            try
            {
                // The boolean from LoadToFormBeforeAdd is passed on to SetBubbleEvent, so a false
                // result stops the add just as an exception would.
                SetBubbleEvent((rsg as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // An exception here reports on the status bar and cancels the add.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// No work is needed once the add has gone through.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            var rsg = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoResourceGroup) as IResourceGroup;
            (rsg as UIUDOBean).LoadFromForm(form);
            try
            {
                // This mirrors the add path, using the pre-update step of the document.
                SetBubbleEvent((rsg as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                // Errors are reported as in the add path, under the update message key.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // This reads the application's active form rather than CurrentForm from the event
            // data.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IResourceGroup rsg = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoResourceGroup);
            try
            {
                // Freezing holds back redraws while the document reads the form, and the finally
                // block unfreezes it even after a failure.
                form.Freeze(true);
                (rsg as UIUDOBean).LoadFromForm(form);
                if (!rsg.CanDelete())
                {
                    // Refusal cancels the delete and shows the document's ErrorDescription as the
                    // reason.
                    SetBubbleEvent(false, rsg.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the delete, with its message shown.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            var rsg = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoResourceGroup) as IResourceGroup;
            (rsg as UIUDOBean).LoadFromForm(form);
            (rsg as UIUDOBean).LoadToForm(form);
            // A group that cannot be deleted gets its code box made read-only, so the code cannot
            // be changed while it is in use; otherwise the box is left editable.
            if (!rsg.CanDelete())
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
            else
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Returning false leaves events from other form types to other handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
        }
    }
}

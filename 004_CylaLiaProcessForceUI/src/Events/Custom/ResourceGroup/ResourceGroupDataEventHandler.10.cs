/*
 * Handles data events for forms of type "DORBEFEN_ResourceGroup". Before add and update it builds
 * a resource group object from the form and lets that object's result decide whether the event
 * goes on. Before delete it cancels the event when the object reports it cannot be deleted. After
 * load it refills the form from the object and locks or unlocks the "grpCodBox" field. Each
 * handler creates a fresh object through the factory and loads it from the form, so no state is
 * shared between events.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {                
                var form = businessObjectInfo.CurrentForm;
                // The `as` casts give null on a type mismatch, so the next line would then throw;
                // that exception reaches the outer catch, which rethrows it.
                var resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.rlUDOAssemblyTimeRecording) as API.Documents.ResourceGroup.IResourceGroup;
                (resourceGroup as API.Core.UIUDOBean).LoadFromForm(form);
                
                try
                {
                    // The Boolean returned by LoadToFormBeforeAdd becomes the bubble flag, so
                    // false stops the add. An exception also stops it and shows the translated
                    // "DORBEFEN_AddError" text, then the exception message, as a short status bar
                    // error.
                    SetBubbleEvent((resourceGroup as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                { SetBubbleEvent(false); ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex .Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error); }
                
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after an add; the update-after handler is likewise empty.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.rlUDOAssemblyTimeRecording) as API.Documents.ResourceGroup.IResourceGroup;
                (resourceGroup as API.Core.UIUDOBean).LoadFromForm(form);
               
                try
                {
                    // Same pattern as the add: LoadToFormBeforeUpdate's result decides the update,
                    // and failures show the translated "DORBEFEN_UpdateError" text.
                    SetBubbleEvent((resourceGroup as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                { SetBubbleEvent(false); ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error); }
                
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one takes the form from the application's active
                // form rather than from businessObjectInfo.
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                API.Documents.ResourceGroup.IResourceGroup bean = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.rlUDOAssemblyTimeRecording);
                try
                {
                    // The form stays frozen while it is read. The finally block unfreezes it
                    // whether CanDelete passes, refuses or throws.
                    form.Freeze(true);
                    (bean as API.Core.UIUDOBean).LoadFromForm(form);
                    // A refusal cancels the delete with the bean's ErrorDescription as the
                    // message. An exception while loading cancels it with the exception text.
                    if (!bean.CanDelete())
                        SetBubbleEvent(false, bean.ErrorDescription);
                }
                catch (Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.rlUDOAssemblyTimeRecording) as API.Documents.ResourceGroup.IResourceGroup;
                (bean as API.Core.UIUDOBean).LoadFromForm(form);
                (bean as API.Core.UIUDOBean).LoadToForm(form);
                // Editability of "grpCodBox" for mode 1 follows CanDelete: the field is locked
                // when deletion is refused and editable otherwise.
                if (!bean.CanDelete())
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                else
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form type must match this string exactly, case included, for the handlers above
            // to run.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
        }
    }
}

/*
 * Handles the data events of forms whose type is "DORBEFEN_ResourceGroup". For add, update and
 * delete, each handler creates a new resource group document through the factory and fills it from
 * the form, and the document's answer decides whether the event goes on. After a load, the
 * document is read from the form and written back to it, and the grpCodBox field is made editable
 * only when CanDelete allows it. No state is kept between events, because every call builds its
 * own document.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using PostSharp;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                // A new document is created for each event and must be filled by LoadFromForm
                // before the check runs, since the check works on the values just read from the
                // form.
                IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceGroup) as IResourceGroup;
                (resourceGroup as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The boolean returned by the check becomes the bubble flag, so a false result
                    // stops the add the same way a thrown exception does.
                    SetBubbleEvent((resourceGroup as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // A throw inside the check writes to the status bar and cancels the add.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch(Exception ex)
            {
                throw;
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceGroup) as IResourceGroup;
                (resourceGroup as UIUDOBean).LoadFromForm(form);
                try
                {
                    SetBubbleEvent((resourceGroup as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    // This follows the add path but uses the update error key, and the exception
                    // text comes after the translated prefix and a colon.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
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
                // Delete reads from the application's active form, not from
                // businessObjectInfo.CurrentForm as the other handlers do.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;

                IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceGroup);

                try
                {
                    // The form stays frozen while it is read, and the finally block unfreezes it
                    // even when loading or CanDelete throws.
                    form.Freeze(true);
                    (resourceGroup as UIUDOBean).LoadFromForm(form);
                    if (!resourceGroup.CanDelete())
                    {
                        // The document's ErrorDescription goes with the cancel as its message.
                        SetBubbleEvent(false, resourceGroup.ErrorDescription);
                    }



                }
                catch (Exception ex)
                {
                    // Here the exception message goes into the cancel itself, whereas add and
                    // update write it to the status bar.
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                  IResourceGroup resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceGroup) as IResourceGroup;
                    (resourceGroup as UIUDOBean).LoadFromForm(form);

                (resourceGroup as UIUDOBean).LoadToForm(form);

                // grpCodBox is locked when deletion would be refused and left editable otherwise.
                if (!resourceGroup.CanDelete())
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                else
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact string comparison against the same name given in the attribute, so any
            // other form type is ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
        }
    }
}

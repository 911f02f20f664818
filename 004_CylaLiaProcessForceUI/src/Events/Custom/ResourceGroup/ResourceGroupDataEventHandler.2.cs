/*
 * Checks resource group form data before add, update and delete, and sets the group code field's
 * editability after a load. Each handler gets a new resource group document from the factory,
 * fills it from the form with LoadFromForm, and then calls one more method on it. That method's
 * result, passed to SetBubbleEvent, decides whether the platform's event goes on. Add and update
 * failures are shown in the status bar, while delete failures are passed along with the cancelled
 * event. HandleEvent restricts all of this to forms whose FormTypeEx equals the string given in
 * the EnableEvent attribute.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public ResourceGroupDataEventHandler() : base()
        {

        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                // The document is created with an empty key and gets its state only from the form,
                // so the checks see what the user entered.
                var rg = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceGroup) as CylaLia.ProcessForce.API.Documents.ResourceGroup.IResourceGroup;
                ((UIUDOBean)rg).LoadFromForm(form);
                try
                {
                    // The bool from LoadToFormBeforeAdd becomes the bubble flag: false stops the
                    // add and true lets it proceed.
                    SetBubbleEvent(((UIUDOBean)rg).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // An exception here is shown in the status bar and cancels the add.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    // Without this, the add would go ahead even though the check failed.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        /// <summary>
        /// Nothing runs after a successful add.
        /// </summary>
        [Log]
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
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                var rg = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceGroup) as CylaLia.ProcessForce.API.Documents.ResourceGroup.IResourceGroup;
                ((UIUDOBean)rg).LoadFromForm(form);
                try
                {
                    // The bool from LoadToFormBeforeUpdate is the bubble flag here, so false
                    // cancels the update.
                    SetBubbleEvent(((UIUDOBean)rg).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    // As with add, an exception is shown as a status bar error and cancels the
                    // update.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        /// <summary>
        /// Nothing runs after a successful update.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {


            }
            catch (Exception ex)
            {
                throw;
            }

        }
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form comes from the application's active form here, not from
                // businessObjectInfo as in add and update.
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                var rg = (CylaLia.ProcessForce.API.Documents.ResourceGroup.IResourceGroup)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceGroup);

                try
                {
                    // Freezing stops redraws while the document reads the form. The finally block
                    // unfreezes it even if LoadFromForm or CanDelete throws, so the form is not
                    // left frozen.
                    form.Freeze(true);
                    ((UIUDOBean)rg).LoadFromForm(form);
                    if (!rg.CanDelete())
                    {
                        // The document's ErrorDescription goes out with the cancel as the message
                        // the user sees.
                        SetBubbleEvent(false, rg.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    // A thrown exception also cancels the delete, with its message passed along
                    // the same way.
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


        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var rg = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceGroup) as CylaLia.ProcessForce.API.Documents.ResourceGroup.IResourceGroup;
                ((UIUDOBean)rg).LoadFromForm(form);
                ((UIUDOBean)rg).LoadToForm(form);
                // The same CanDelete rule sets the code box's editability for mode value 1. If the
                // group cannot be deleted, grpCodBox becomes non-editable; otherwise it becomes
                // editable.
                if (!rg.CanDelete())
                {
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any other form type returns false, so none of the handlers above run for it.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
            }
            catch (Exception ex)
            {
                throw;
            }

        }
    }
}

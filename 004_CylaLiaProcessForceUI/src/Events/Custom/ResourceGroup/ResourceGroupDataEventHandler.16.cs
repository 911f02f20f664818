/*
 * Guards adding, updating and deleting resource group records on forms of type
 * DORBEFEN_ResourceGroup by running checks on a document built from the form. HandleEvent admits
 * only that form type. Each before-handler creates a new resource group document through
 * UdoFactoryClass, fills it from the form, and sets the bubble flag from its check, which lets the
 * action proceed or cancels it. After a record loads, the document is written back into the form,
 * and the group code field is made editable only if the record can be deleted. No state is kept
 * between calls.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {

        public ResourceGroupDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                // LoadFromForm sits outside the inner try, so a failure while building or filling
                // the document is rethrown to the caller instead of being shown in the status bar.
                IResourceGroup UDOBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceGroup) as IResourceGroup;
                (UDOBean as UIUDOBean).LoadFromForm(form);

                try
                {
                    // The result of the pre-add check decides whether the add goes ahead. If the
                    // check throws, the error is shown in the status bar and the add is cancelled.
                    SetBubbleEvent((UDOBean as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (System.Exception AddException)
                {
                    // The message combines the translated DORBEFEN_AddError text with the
                    // exception message, for example "<translated text>: <exception message>".
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {AddException.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }

            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // No post-add work is done, so a successful add needs no follow-up here.
            try
            {

            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                // Each call builds a new document, so no values carry over from an earlier add or
                // update.
                IResourceGroup UDOBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceGroup) as IResourceGroup;
                (UDOBean as UIUDOBean).LoadFromForm(form);

                try
                {
                    // Same rule as on add: the pre-update check decides the bubble flag, and an
                    // exception is reported and cancels the update.
                    SetBubbleEvent((UDOBean as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (System.Exception UpdateException)
                {
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {UpdateException.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // No post-update work is done.
            try
            {

            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one reads the application's active form instead
                // of businessObjectInfo.CurrentForm.
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                IResourceGroup UDOBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceGroup);
                try
                {
                    // The form stays frozen only while the document is filled and checked. The
                    // finally block always unfreezes it, even when LoadFromForm or CanDelete
                    // throws.
                    form.Freeze(true);
                    (UDOBean as UIUDOBean).LoadFromForm(form);
                    if (!UDOBean.CanDelete())
                    {
                        // The delete is cancelled with the document's own ErrorDescription as the
                        // message.
                        SetBubbleEvent(false, UDOBean.ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    // Here the exception text goes to SetBubbleEvent instead of the status bar,
                    // and the delete is cancelled.
                    SetBubbleEvent(false, ex.Message);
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


        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                IResourceGroup UDOBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceGroup) as IResourceGroup;
                (UDOBean as UIUDOBean).LoadFromForm(form);
                (UDOBean as UIUDOBean).LoadToForm(form);

                // The CanDelete result sets whether grpCodBox is editable: false locks the code
                // field and true unlocks it, so a group that cannot be deleted also cannot have
                // its code changed.
                if (!UDOBean.CanDelete())
                {
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This is an exact, case-sensitive string comparison, so only events from forms
                // with exactly this FormTypeEx are handled.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
            }

            catch
            {
                throw;
            }
        }
    }
}

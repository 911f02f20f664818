/*
 * Checks and prepares resource group records on the DORBEFEN_ResourceGroup form as form data
 * events fire, and HandleEvent limits the handler to that form type. Each before-event builds a
 * new resource group document from the factory, fills it from the form and passes its verdict to
 * SetBubbleEvent, where false cancels the add, update or delete. After a load, the document is
 * filled from the form, written back, and its CanDelete result sets whether the group code box is
 * editable. No state is kept between events.
 */
using System;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using CylaLia.ProcessForce.API.Documents.ResourceTransfer;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI;
using CylaLia.Core.DI.UDO;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        public ResourceGroupDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
            IResourceGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OResourceGroup) as IResourceGroup;

            (udo as UIUDOBean).LoadFromForm(Form);
            try
            {
                // The boolean from LoadToFormBeforeAdd decides whether the add goes ahead.
                // LoadFromForm must run first so the document holds the form's values.
                SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeAdd(Form));
            }
            catch (Exception exc)
            {
                // An exception writes a status bar message and cancels the add.
                SetBubbleEvent(false);
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {exc.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
            IResourceGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OResourceGroup) as IResourceGroup;

            (udo as UIUDOBean).LoadFromForm(Form);
            try
            {
                SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeUpdate(Form));
            }
            catch (Exception exc)
            {
                // Shows the translated update error with the exception text, then cancels the
                // update.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {exc.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the application's active form instead of the form in businessObjectInfo.
            SAPbouiCOM.Form Form = ConnectionHolder.Application.Forms.ActiveForm;
            IResourceGroup udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OResourceGroup);
            try
            {
                // Freezing stops redraws while the document reads the form. The finally block
                // unfreezes it even when loading or CanDelete throws.
                Form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(Form);
                // A refused delete is cancelled with the document's ErrorDescription as the
                // message.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception exc)
            {
                // Any exception also cancels the delete, with the exception text as the message.
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;

            IResourceGroup objOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OResourceGroup) as IResourceGroup;
            (objOrder as UIUDOBean).LoadFromForm(Form);
            (objOrder as UIUDOBean).LoadToForm(Form);
            // grpCodBox is editable only while the loaded group can still be deleted, and is
            // read-only otherwise.
            if (objOrder.CanDelete())
                Form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
            else
                Form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Accepts only an exact FormTypeEx match, so events from every other form are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
        }
    }
}

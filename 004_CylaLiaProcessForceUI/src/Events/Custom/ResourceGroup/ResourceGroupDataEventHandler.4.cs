/*
 * Handles the SAP Business One data events for the form type DORBEFEN_ResourceGroup. Each handler
 * creates a new IResourceGroup document from the UDO factory and fills it from the form. Before
 * add, update or delete, the document's result sets the bubble flag, which lets the action go
 * ahead or cancels it. After a load, the document is written back to the form, and the group code
 * field is made editable or locked depending on whether the document can be deleted. No state is
 * kept between events.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.DBUpgrades;
using CylaLia.Core.Translations;
using System;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Forms.Master.UOM;
using CylaLia.ProcessForce.UI.Forms.Master.Employee;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
    [EnableEvent("DORBEFEN_ResourceGroup")]
    public class ResourceGroupDataEventHandler : ApplicationDataEvent
    {
        public ResourceGroupDataEventHandler() : base()
        {

        }

        /// <summary>
        /// The document's LoadToFormBeforeAdd result becomes the bubble flag, so a false return
        /// cancels the add without showing an error message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            var form = businessObjectInfo.CurrentForm;
            var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResourceGroup;
            (doc as UIUDOBean).LoadFromForm(form);
            try
            {
                base.SetBubbleEvent((doc as UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // On an exception the bubble is set to false, so the add is cancelled and a status
                // bar error is shown.
                base.SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError", ConnectionHolder.DIApplication), ex.Message), BoMessageTime.bmt_Short,
                BoStatusBarMessageType.smt_Error);
                return;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// Works like the add handler, but calls LoadToFormBeforeUpdate and uses the
        /// DORBEFEN_UpdateError message key when an exception occurs.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResourceGroup;
            (doc as UIUDOBean).LoadFromForm(form);
            try
            {
                base.SetBubbleEvent((doc as UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false);
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError", ConnectionHolder.DIApplication), ex.Message), BoMessageTime.bmt_Short,
                BoStatusBarMessageType.smt_Error);
                return;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {


        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the application's active form rather than the form in businessObjectInfo.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            IResourceGroup doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResourceGroup;
            try
            {
                // The form stays frozen while the document reads it; the finally block unfreezes
                // it on every path, including the early returns.
                form.Freeze(true);
                (doc as UIUDOBean).LoadFromForm(form);
                if (!doc.CanDelete())
                {
                    // Cancels the delete and passes the document's own ErrorDescription as the
                    // message.
                    SetBubbleEvent(false, doc.ErrorDescription);
                    return;
                }

            }
            catch (Exception ex)
            {

                // Any exception from loading or checking also cancels the delete, using the
                // exception's message.
                base.SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }




        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var doc = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource) as IResourceGroup;
            (doc as UIUDOBean).LoadFromForm(form);
            (doc as UIUDOBean).LoadToForm(form);
            // The group code field is editable only while CanDelete returns true; otherwise it is
            // locked for the mode given by the flag value 1.
            if (!doc.CanDelete())
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
            else
                form.Items.Item("grpCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The ordinal, case-sensitive match limits these handlers to this one form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceGroup";
        }
    }
}

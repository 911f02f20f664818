/*
 * Handles SAP Business One data events for the resource property form by building a
 * resource-property UDO from the form for each event. Before add and update, the UDO's own check
 * decides whether the event goes on, and before delete, CanDelete does. After load, the UDO
 * refreshes the form and locks the code field when the record cannot be deleted. Update spans two
 * calls: OnFormDataUpdateBefore stores its UDO in resourcePropUdo, and OnFormDataUpdateAfter
 * reuses that same instance to record the outcome and reload the form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using SAP = SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    partial class ResourcePropertyDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The boolean returned by LoadToFormBeforeAdd becomes the bubble flag, so false cancels
        /// the add. An exception also cancels it and shows the translated add-error text followed
        /// by the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAP.Form form = businessObjectInfo.CurrentForm;

            IResourceProperty udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Resource) as IResourceProperty;
            (udo as UIUDOBean).LoadFromForm(form);
            try { SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeAdd(form)); } catch (Exception ex) { SetBubbleEvent(false); ConnectionHolder.Application.StatusBar.SetText(
                string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message),
                    SAP.BoMessageTime.bmt_Short, SAP.BoStatusBarMessageType.smt_Error); }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAP.Form form = businessObjectInfo.CurrentForm;

            // This goes in the resourcePropUdo field rather than a local because
            // OnFormDataUpdateAfter reads the same instance, so that handler depends on this one
            // having run first for the same update.
            resourcePropUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Resource) as IResourceProperty;
            ((((IResourceProperty)resourcePropUdo) as UIUDOBean)).LoadFromForm(form);
            try { SetBubbleEvent((((IResourceProperty)resourcePropUdo) as UIUDOBean).LoadToFormBeforeUpdate(form)); } catch (Exception ex) { ConnectionHolder.Application.StatusBar.SetText(
                string.Format("{0}: {1}", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
                    SAP.BoMessageTime.bmt_Short, SAP.BoStatusBarMessageType.smt_Error); }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This reads the active form instead of businessObjectInfo.CurrentForm, then passes
            // ActionSuccess to AfterUpdate before the UDO writes its state back.
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            ((((IResourceProperty)resourcePropUdo) as UIUDOBean)).AfterUpdate(businessObjectInfo.ActionSuccess);
            ((((IResourceProperty)resourcePropUdo) as UIUDOBean)).LoadToForm(form);

            // Item throws when the "Load" user data source does not exist yet, so the catch
            // creates it as a short number of size 5 and then sets it to "1".
            try
            {
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", SAP.BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            IResourceProperty udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Resource);

            try
            {
                // Freezing stops redraw while the UDO reads the form, and the finally block
                // unfreezes it even when an exception cancels the delete with its message.
                form.Freeze(true);
                (((IResourceProperty)udo) as UIUDOBean).LoadFromForm(form);

                // When CanDelete is false, the delete is cancelled and the UDO's ErrorDescription
                // is shown as the reason.
                if (!((API.Core.IUDOBean)(object)udo).CanDelete())
                    SetBubbleEvent(false, ((API.Core.IUDOBean)(object)udo).ErrorDescription);

            }
            catch (Exception ex) { SetBubbleEvent(false, ex.Message); }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAP.Form form = businessObjectInfo.CurrentForm;

            IResourceProperty udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Resource) as IResourceProperty;
            (udo as UIUDOBean).LoadFromForm(form);

            (udo as UIUDOBean).LoadToForm(form);
            // A form in view mode is left as it is. Otherwise it is set to OK mode, and rscCodBox
            // becomes editable under mode flag 1 only when CanDelete returns true.
            if (form.Mode != SAP.BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = SAP.BoFormMode.fm_OK_MODE;
                if (!((API.Core.IUDOBean)(object)udo).CanDelete())
                {
                    form.Items.Item("rscCodBox").SetAutoManagedAttribute(SAP.BoAutoManagedAttr.ama_Editable, 1, SAP.BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("rscCodBox").SetAutoManagedAttribute(SAP.BoAutoManagedAttr.ama_Editable, 1, SAP.BoModeVisualBehavior.mvb_True);
                }
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_ResourceProp form type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
        }
    }
}

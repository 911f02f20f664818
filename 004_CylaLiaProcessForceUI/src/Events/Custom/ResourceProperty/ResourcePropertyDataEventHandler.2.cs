/*
 * Handles data events of the resource property form, whose form type HandleEvent matches against
 * DORBEFEN_ResourceProp. Each handler builds a resource property object from the factory and fills
 * it from the form with LoadFromForm. The before-add and before-update handlers let that object's
 * checks decide whether the action goes ahead. The delete handler cancels the delete when
 * CanDelete is false. After an update or a load, the object's values are written back to the form.
 * The object created before an update is kept in a shared field and reused after the update, so
 * the before-update handler must run first.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Events.Validation;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.UI.Events.Custom.Interfaces;
using System;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty

{
    [global::PostSharp.Patterns.Diagnostics.LogAttribute()]
    [EnableEvent("DORBEFEN_ResourceProp")]
    partial class ResourcePropertyDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            // This local has the same name as the shared field and hides it, so an add never
            // changes the object that the update handlers share.
            IResourceProperty resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
            (resourcePropUdo as UIUDOBean).LoadFromForm(currentForm);
            try
            {
                // The result of the pre-add load decides whether the add goes ahead. If it throws,
                // a status bar error is shown and the add is cancelled.
                SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeAdd(currentForm));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"),e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            // Assigns the shared field rather than a local, because OnFormDataUpdateAfter reuses
            // this same object.
            resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
            (resourcePropUdo as UIUDOBean).LoadFromForm(currentForm);
            try
            {
                // The result of the pre-update load decides whether the update goes ahead. If it
                // throws, a status bar error is shown and the update is cancelled.
                SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeUpdate(currentForm));
            }
            catch (Exception e)
            {
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Takes the active form from the application rather than the form in
            // businessObjectInfo.
            Form currentForm = ConnectionHolder.Application.Forms.ActiveForm;
            (resourcePropUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            (resourcePropUdo as UIUDOBean).LoadToForm(currentForm);
            try
            {
                // Sets the Load user data source to 1. If Item throws, the catch treats the source
                // as absent, adds it as a short number of length 5, and then sets it.
                currentForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                currentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                currentForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reads the active form, not businessObjectInfo.CurrentForm, like the after-update
            // handler.
            Form currentForm = ConnectionHolder.Application.Forms.ActiveForm;
            IResourceProperty resourcePropertyToDelete = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty);
            try
            {
                // Freezes the form while it is read. The finally block unfreezes it even when
                // loading or CanDelete throws.
                currentForm.Freeze(true);
                (resourcePropertyToDelete as UIUDOBean).LoadFromForm(currentForm);
                if (!resourcePropertyToDelete.CanDelete())
                {
                    // Cancels the delete and passes on the object's own ErrorDescription as the
                    // reason.
                    SetBubbleEvent(false, resourcePropertyToDelete.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                // Any exception while loading or checking also cancels the delete, with the
                // exception message as the reason.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // Loads the object from the form and writes it straight back, so the object's own
            // loading logic fills the form after a record loads.
            IResourceProperty currentResourceProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
            (currentResourceProperty as UIUDOBean).LoadFromForm(form);
            (currentResourceProperty as UIUDOBean).LoadToForm(form);
            // View mode is left alone; in any other mode the form is set to OK mode.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = BoFormMode.fm_OK_MODE;
                // rscCodBox is made read-only while the record can't be deleted and editable once
                // it can.
                if (!currentResourceProperty.CanDelete())
                {
                    form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                }
                else
                {
                    form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for forms whose FormTypeEx equals DORBEFEN_ResourceProp, the same
            // name given to EnableEvent.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
            return result;
        }
    }
}

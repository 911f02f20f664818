/*
 * Handles SAP Business One data events for the resource property form. Before an add or update, it
 * creates a resource property document from the factory, fills it from the form, and passes the
 * document's before-add or before-update result to SetBubbleEvent. Update-before keeps that
 * document in resourcePropUdo, and update-after reuses it, so the two must run in that order for
 * the same update. Delete-before cancels the deletion when CanDelete is false. Load-after reloads
 * the form and sets whether the resource code field is editable.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]

    [Log]
    partial class ResourcePropertyDataEventHandler : ApplicationDataEvent
    {
        public ResourcePropertyDataEventHandler() { }

        /// <summary>
        /// The result of LoadToFormBeforeAdd is handed to SetBubbleEvent, so the document's own
        /// check decides whether the add continues.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                Form form = businessObjectInfo.CurrentForm;

                IResourceProperty resourceProperty =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UDO)
                    as IResourceProperty;

                ((resourceProperty) as API.Core.UIUDOBean).LoadFromForm(form);

                try
                {
                    SetBubbleEvent(((resourceProperty) as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // An error raised by the before-add step is shown on the status bar, prefixed
                    // with the translated "DORBEFEN_AddError" text, instead of being rethrown.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        { try { } catch (Exception ex) { throw; } }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                Form form = businessObjectInfo.CurrentForm;

                // This is assigned to the member rather than a local because OnFormDataUpdateAfter
                // reads resourcePropUdo to finish the same update.
                resourcePropUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UDO)
                    as IResourceProperty;

                ((resourcePropUdo) as API.Core.UIUDOBean).LoadFromForm(form);

                try
                {
                    SetBubbleEvent(((resourcePropUdo) as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    // As with add, an error here only shows a status bar message, using the
                    // "DORBEFEN_UpdateError" prefix.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This method takes the active form instead of businessObjectInfo.CurrentForm.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;

                (resourcePropUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                (resourcePropUdo as API.Core.UIUDOBean).LoadToForm(form);

                try
                {
                    // The "Load" user data source is set to "1". If looking it up throws, the
                    // catch adds it as a short number of size 5 and then sets it.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);

                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The delete is cancelled when the document loaded from the form reports that it cannot be
        /// deleted.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;

                IResourceProperty resourceProperty = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UDO);

                try
                {
                    // The finally block unfreezes the form even when loading or CanDelete throws.
                    form.Freeze(true);

                    (resourceProperty as API.Core.UIUDOBean).LoadFromForm(form);

                    // The document's ErrorDescription becomes the message shown with the
                    // cancellation.
                    if (!resourceProperty.CanDelete())
                        SetBubbleEvent(false, resourceProperty.ErrorDescription);                   
                }
                catch (Exception ex)
                {
                    // Any exception during the check also cancels the delete, with the exception
                    // text as the message.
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

                IResourceProperty resourceProperty =
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.UDO)
                    as IResourceProperty;

                ((resourceProperty) as API.Core.UIUDOBean).LoadFromForm(form); //to fill Resource UDO object in ResourceID
                ((resourceProperty) as API.Core.UIUDOBean).LoadToForm(form);

                // Outside view mode, the form is set back to OK mode after LoadToForm has written
                // its values.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;

                    // rscCodBox is made non-editable when the record cannot be deleted and
                    // editable otherwise.
                    if (!resourceProperty.CanDelete())
                    {
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    }
                    else
                    {
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The handler reacts only to the form type named in the EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}

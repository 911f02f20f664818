/*
 * Handles the data events of the resource property form: each handler creates an empty resource
 * property document through the factory, fills it from the form and lets it decide whether the
 * add, update or delete goes ahead. The handler passes the document's result to SetBubbleEvent,
 * where false cancels the action. An exception reports an error or cancels, rather than letting
 * the action continue. The update path keeps its document in the resourcePropUdo field, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter on the same handler.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Forms.Controls;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.DataEvents;
using CylaLia.Core.UI.ExtensionsMethods;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using System;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent(FormTypeEx: "DORBEFEN_ResourceProp")]
    internal partial class ResourcePropertyDataEventHandler : ApplicationDataEvent
    {
        public ResourcePropertyDataEventHandler()
            : base()
        {
            //Constructor
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // This local shadows the shared field, so the add path leaves resourcePropUdo
            // unchanged for the update handlers.
            IResourceProperty resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otResourceProperty) as IResourceProperty;
            (resourcePropUdo as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {

                // LoadToFormBeforeAdd returns a bool; true lets the add continue and false cancels
                // it.
                SetBubbleEvent((resourcePropUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
            }
            catch (Exception ex)
            {
                // An exception reports to the status bar and cancels the add.
                ConnectionHolder.Application.StatusBar.SetText($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}",
                                                                  SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike the add path, this stores the document in the shared field, so the after-update
        /// handler works on the same instance that was validated here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otResourceProperty) as IResourceProperty;
            (resourcePropUdo as API.Core.UIUDOBean).LoadFromForm(form);
            try
            {

                // The returned bool decides whether the update reaches the database.
                SetBubbleEvent((resourcePropUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
            }
            catch (Exception ex)
            {
                // The message is the translated "DORBEFEN_UpdateError" text, a colon, then the
                // exception text.
                ConnectionHolder.Application.StatusBar.SetText($"{Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}",
                                                                  SAPbouiCOM.BoMessageTime.bmt_Short,
                                                                  SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                // Cancelling after an exception keeps a failed validation from being treated as
                // success.
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses businessObjectInfo.CurrentForm, and depends on
            // resourcePropUdo having been set in OnFormDataUpdateBefore.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            (resourcePropUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            (resourcePropUdo as API.Core.UIUDOBean).LoadToForm(form);
            // Marks the form by setting the "Load" user data source to "1"; Item throws when the
            // source doesn't exist yet.
            try
            {
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
                // The first time, the source is created as a short number of size 5, then set to
                // "1".
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "1";
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Deletion is cancelled with the document's ErrorDescription when CanDelete is false,
            // or with the exception message if loading fails; otherwise the delete proceeds.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            API.Documents.ResourceProperty.IResourceProperty resourceProp = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otResourceProperty);
            try
            {
                // Freezing stops redraws while the form is read; the finally block unfreezes it
                // even when loading throws, so the form is never left frozen.
                form.Freeze(true);
                (resourceProp as API.Core.UIUDOBean).LoadFromForm(form);
                if (!resourceProp.CanDelete())
                    SetBubbleEvent(false, resourceProp.ErrorDescription);
            }
            catch (Exception ex)
            {  SetBubbleEvent(false, ex.Message); }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // After a record loads, the document reads the form and writes its values back, so the
            // form shows what the document derives from the loaded data.
            API.Documents.ResourceProperty.IResourceProperty resourceProp = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otResourceProperty) as API.Documents.ResourceProperty.IResourceProperty;
            (resourceProp as API.Core.UIUDOBean).LoadFromForm(form);
            (resourceProp as API.Core.UIUDOBean).LoadToForm(form);
            // View mode is left as it is; any other mode is reset to OK mode, since freshly loaded
            // data has no unsaved changes.
            if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                // rscCodBox is made non-editable for mode flag 1 when the record cannot be
                // deleted, and editable otherwise.
                if (!resourceProp.CanDelete())
                    form.Items.Item("rscCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                else
                    form.Items.Item("rscCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_ResourceProp reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
        }
    }
}

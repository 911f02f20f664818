/*
 * Validates and synchronises a ResourceProperty document with forms of type
 * "DORBEFEN_ResourceProp" around add, update, delete and load data events. Each handler creates a
 * document through UdoFactoryClass and fills it from the form with LoadFromForm. It then either
 * checks the document, vetoing the event through SetBubbleEvent, or writes it back to the form.
 * The update handlers share the resourcePropUdo member: the before handler stores the document and
 * the after handler reads it, so they must run in that order.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    partial class ResourcePropertyDataEventHandler: ApplicationDataEvent
    {
        
        /// <summary>
        /// A failed check returns false through SetBubbleEvent and cancels the add. An exception
        /// shows a status bar error and also cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
                Form form = businessObjectInfo.CurrentForm;
                // A new document is created for each event and filled from the form's current
                // values, so no state carries over from earlier adds.
                IResourceProperty resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(form);
                try
                {
                    SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (System.Exception e)
                {
                    // The status text is the translated "DORBEFEN_AddError" message, a colon, then
                    // the exception message, shown briefly as an error.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}",Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
        }

        /// <summary>
        /// Nothing happens after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
                
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
                Form form = businessObjectInfo.CurrentForm;
                // This is assigned to the member rather than to a local, so that
                // OnFormDataUpdateAfter can use the same document.
                resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(form);
                try
                {
                    // This follows the add pattern: false from LoadToFormBeforeUpdate, or an
                    // exception, cancels the update.
                    SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (System.Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}",Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
                // The form comes from the application's active form, not from businessObjectInfo.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                (resourcePropUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (resourcePropUdo as UIUDOBean).LoadToForm(form);
                // If the "Load" user data source is missing, Item throws. The catch then creates
                // it as a short number of size 5 and sets it, so either path leaves it at "1".
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the try block, so a failure here is not caught by
                // the handler below.
                IResourceProperty resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty);
                try
                {
                    // Redraw is suspended while the form is read, and the finally block unfreezes
                    // it even after a veto or an exception.
                    form.Freeze(true);
                    (resourcePropUdo as UIUDOBean).LoadFromForm(form);
                    if (!resourcePropUdo.CanDelete())
                    {
                        // The delete is blocked, and the document's ErrorDescription is passed
                        // along as the reason.
                        SetBubbleEvent(false,resourcePropUdo.ErrorDescription);
                    }
                }
                catch(System.Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
                Form form = businessObjectInfo.CurrentForm;
                IResourceProperty resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(form);
                (resourcePropUdo as UIUDOBean).LoadToForm(form);
                // In view mode the form is left untouched. Otherwise it is set to OK mode so the
                // freshly loaded record shows as unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    // The rscCodBox field is made editable only when the loaded record can be
                    // deleted, and is locked otherwise.
                    if (!resourcePropUdo.CanDelete())
                    {
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    }

                    else
                    {
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                    }
                }
        }

        /// <summary>
        /// Only forms whose FormTypeEx is exactly "DORBEFEN_ResourceProp" reach these handlers; every
        /// other form's data events are left to the rest of the add-on.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
                // The comparison is an exact, case-sensitive string match.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
        }
    }
}

/*
 * Handles data events of the resource property form in the SAP Business One UI. Each add, update,
 * delete and load goes through an IResourceProperty document that UdoFactoryClass creates and
 * LoadFromForm fills from the form. Before an add or update, the result of LoadToFormBeforeAdd or
 * LoadToFormBeforeUpdate is passed to SetBubbleEvent. A failure there shows a translated
 * status-bar error and passes false. Update spans two calls that share the resourcePropUdo member:
 * the before handler creates and fills it, and the after handler reuses that instance, so the
 * after handler depends on a prior before call.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ResourceProp")]
    [Log]
    internal partial class ResourcePropertyDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ResourcePropertyDataEventHandler()
        {
        }

        /// <summary>
        /// Handles the moment before an add: the form is copied into a new document, and that
        /// document's LoadToFormBeforeAdd decides whether the add goes ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // This is a local variable with the same name as the member, so the add path
                // leaves the resourcePropUdo member used by the update handlers untouched.
                IResourceProperty resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UdoDocument) as IResourceProperty;
                (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    // The bool from LoadToFormBeforeAdd goes straight to SetBubbleEvent, so a
                    // false result stops the add.
                    SetBubbleEvent((resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (System.Exception ex)
                {
                    // An exception from LoadToFormBeforeAdd is shown as the translated add-error
                    // text, a colon and the exception message. The add is then blocked instead of
                    // the exception propagating.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from creating or filling the document are rethrown unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // This stores into the member rather than a local, because OnFormDataUpdateAfter
                // reads this same instance.
                resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UdoDocument) as IResourceProperty;
                (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                try
                {
                    SetBubbleEvent((resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (System.Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This uses the active form rather than businessObjectInfo.CurrentForm. It passes
                // ActionSuccess to AfterUpdate on the instance filled before the update, and only
                // then reloads the form from it.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when no "Load" user data source exists yet. The catch then adds
                    // one as a short number of size 5, so in both cases "Load" ends up holding
                    // "1".
                    form.DataSources.UserDataSources.Item("Load").Value = "1";

                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                IResourceProperty resourcePropertyUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UdoDocument);
                try
                {
                    // The form stays frozen while it is read and is unfrozen in finally, even when
                    // LoadFromForm or CanDelete throws.
                    form.Freeze(true);
                    (resourcePropertyUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // When CanDelete returns false, the delete is stopped and the document's
                    // ErrorDescription becomes the message.
                    if (!resourcePropertyUdo.CanDelete())
                        SetBubbleEvent(false, resourcePropertyUdo.ErrorDescription);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                IResourceProperty resourcePropertyUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UdoDocument) as IResourceProperty;
                (resourcePropertyUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (resourcePropertyUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                // Forms in view mode keep their mode and field settings. Otherwise the form is set
                // to OK mode, and rscCodBox is made non-editable for mode mask 1 when CanDelete is
                // false, or editable when it is true.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    if (!resourcePropertyUdo.CanDelete())
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    else
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // FormTypeEx is compared exactly with "DORBEFEN_ResourceProp", and any other form
                // type is not handled.
                bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
                return result;
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}

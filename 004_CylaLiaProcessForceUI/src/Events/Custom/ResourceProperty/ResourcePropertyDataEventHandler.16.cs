/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_ResourceProp", sending add,
 * update, delete and load through a document object made by the UDO factory. Each handler fills
 * that object from the form's current values. For add, update and delete it then asks the object
 * whether SAP may go on with the action; after update and after load it writes the object's state
 * back onto the form. The update pair shares one object: the before-update handler stores it in a
 * class member and the after-update handler reads it from there. Errors raised before add or
 * update appear as a translated status-bar message and do not propagate.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Shared;
using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    internal partial class ResourcePropertyDataEventHandler: ApplicationDataEvent
    {
        public ResourcePropertyDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var Form = businessObjectInfo.CurrentForm;
                var resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkCentre) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(Form);

                try
                {
                    // The object's result decides whether SAP goes on with the add. If this call
                    // throws, SetBubbleEvent is never reached and only the status-bar error
                    // appears.
                    SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeAdd(Form));
                }
                catch (Exception exBefore)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), exBefore.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var Form = businessObjectInfo.CurrentForm;
                // This assigns the class member rather than a local, so OnFormDataUpdateAfter
                // works on the same object that was loaded and checked here.
                resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkCentre) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(Form);


                try
                {
                    // Same pattern as the add path, but the status-bar text uses the
                    // "DORBEFEN_UpdateError" translation.
                    SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeUpdate(Form));
                }
                catch (Exception exBefore)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), exBefore.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                // Takes the active form rather than businessObjectInfo.CurrentForm. The object is
                // told whether the update succeeded before its state is reloaded onto the form.
                var Form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                (resourcePropUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (resourcePropUdo as UIUDOBean).LoadToForm(Form);
                try
                {
                    // Item throws when no "Load" data source exists yet. The catch then creates it
                    // as a short number of size 5 and sets it, so after any update it holds "1".
                    Form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    Form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    Form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var Form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                IResourceProperty resourcePropUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.WorkCentre);
                try
                {
                    // Freezing stops redrawing while the form is read. The finally block always
                    // unfreezes it, even when loading or CanDelete throws.
                    Form.Freeze(true);
                    (resourcePropUdo as UIUDOBean).LoadFromForm(Form);
                    // A refusal vetoes the delete and passes on the object's own error
                    // description.
                    if (!resourcePropUdo.CanDelete())
                        SetBubbleEvent(false, resourcePropUdo.ErrorDescription);
                }
                catch (Exception ex)
                {
                    // Any failure while loading or checking also blocks the delete, with the
                    // exception message as the reason.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    Form.Freeze(false);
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
                var Form = businessObjectInfo.CurrentForm;
                var resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkCentre) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(Form);
                (resourcePropUdo as UIUDOBean).LoadToForm(Form);
                // Forms in view mode are left as loaded. In other modes the form is set to OK
                // mode, so the data just loaded counts as unchanged.
                if (Form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    Form.Mode = BoFormMode.fm_OK_MODE;
                    // rscCodBox stays editable only while the loaded record can still be deleted.
                    if (!resourcePropUdo.CanDelete())
                        Form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    else
                        Form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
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
                // Only data events from this form type reach the handlers above; all other forms
                // are ignored.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}

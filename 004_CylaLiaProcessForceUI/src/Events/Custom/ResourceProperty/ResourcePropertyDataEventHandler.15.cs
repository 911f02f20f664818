/*
 * Handles the data events of the resource property form: before add, update and delete it builds a
 * resource property document from the factory, fills it from the form and lets the document decide
 * whether the event may go on; after load and after update it writes the document back to the
 * form. HandleEvent filters on form type, so only that form's events reach these handlers. The
 * update pair shares the resourcePropUdo member, which OnFormDataUpdateBefore fills and
 * OnFormDataUpdateAfter reuses, so update-before must run first. Add and update errors are only
 * reported in the status bar, while delete errors veto the delete.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    internal partial class ResourcePropertyDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                // A new document is made for each add, and this local variable hides the shared
                // member, so nothing carries over to the update handlers.
                var resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceProperty) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(form);

                try
                {

                    // The boolean from LoadToFormBeforeAdd becomes the bubble flag, so false stops
                    // the add.
                    SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                    // SetBubbleEvent is not called on this path, so an exception here is reported
                    // in the status bar but does not explicitly stop the add.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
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
                var form = businessObjectInfo.CurrentForm;

                // This assigns the shared member, not a local, so OnFormDataUpdateAfter acts on
                // the same document that was filled and checked here.
                resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceProperty) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(form);

                try
                {

                    // The boolean from LoadToFormBeforeUpdate decides whether the update goes on;
                    // an exception instead only reaches the status bar below.
                    SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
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
                // This reads the application's active form, not businessObjectInfo.CurrentForm as
                // the other handlers do.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                (resourcePropUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (resourcePropUdo as UIUDOBean).LoadToForm(form);
                try
                {
                    // This sets the "Load" user data source to "1". If reading that source throws,
                    // for example because it does not exist yet, the catch adds it as a short
                    // number of length 5 and sets it then.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                IResourceProperty resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceProperty);
                try
                {
                    // The form stays frozen while the document reads it, and the finally block
                    // unfreezes it even when reading or CanDelete throws.
                    form.Freeze(true);
                    (resourcePropUdo as UIUDOBean).LoadFromForm(form);
                    // The delete is vetoed with the document's ErrorDescription when CanDelete is
                    // false, and with the exception message when anything in the block throws.
                    if (!resourcePropUdo.CanDelete())
                    {
                        SetBubbleEvent(false, resourcePropUdo.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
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
                var form = businessObjectInfo.CurrentForm;
                var resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceProperty) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(form);
                (resourcePropUdo as UIUDOBean).LoadToForm(form);

                // A form in view mode is left as loaded. Any other mode is forced to OK mode, so
                // the record just loaded shows no pending changes.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    // The rscCodBox item is made editable only when CanDelete reports that the
                    // record can be deleted.
                    if (!resourcePropUdo.CanDelete())
                    {
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                    }
                    else
                    {
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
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
                // Only events from forms of type "DORBEFEN_ResourceProp" reach the handlers above.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}

/*
 * Handles data events for a business-object form, using a resource property document built from
 * the form's current values. Before add and before update, the document is filled from the form,
 * and its LoadToFormBeforeAdd or LoadToFormBeforeUpdate result decides whether the event goes on.
 * The update-before handler stores its document in the resourcePropUdo member, and update-after
 * reads that member, so update-after depends on update-before having run first. A delete is
 * cancelled when CanDelete fails, and after a load the same check sets whether rscCodBox can be
 * edited.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [Log]
    [EnableEvent("DORBEFEN_ResourceProp")]
    internal partial class ResourcePropertyDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                var form = businessObjectInfo.CurrentForm;
                // A local variable is used here, so the shared resourcePropUdo member that the
                // update handlers rely on is not changed by an add.
                var resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_Document) as IResourceProperty;

                (resourcePropUdo as UIUDOBean).LoadFromForm(form);

                // A failure here is shown on the status bar and cancels the add.
                try
                {
                    // The bean's boolean result becomes the bubble flag, so false cancels the add.
                    SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // A bare throw rethrows with the original stack trace, so errors from LoadFromForm
                // reach the caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // This assigns the member, not a local, so OnFormDataUpdateAfter works on this
                // same instance.
                resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_Document) as IResourceProperty;

                (resourcePropUdo as UIUDOBean).LoadFromForm(form);

                // An exception is reported on the status bar without cancelling the update.
                try
                {
                    // If LoadToFormBeforeUpdate throws, SetBubbleEvent is never called here, and
                    // the bubble flag keeps whatever value it had.
                    SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }

            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The active form is reloaded here, not businessObjectInfo.CurrentForm.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                (resourcePropUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (resourcePropUdo as UIUDOBean).LoadToForm(form);
                // Item throws when the "Load" user data source does not exist yet, and the catch
                // then creates it. Either way it ends up set to "1".
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    // The source is created as a short number of length 5, so later updates on
                    // this form find it through Item directly.
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The delete check reads the values from the active form.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                IResourceProperty obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_Document);
                try
                {
                    // The form is frozen while it is read, and the finally block unfreezes it even
                    // when loading or CanDelete throws.
                    form.Freeze(true);
                    (obj as UIUDOBean).LoadFromForm(form);
                    // When CanDelete fails, the document's ErrorDescription is passed along as the
                    // reason the delete is cancelled.
                    if (!obj.CanDelete())
                        SetBubbleEvent(false, obj.ErrorDescription);
                }
                catch (Exception e)
                {
                    // Any exception while loading or checking also cancels the delete, with the
                    // exception message as the reason.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_Document) as IResourceProperty;

                (resourcePropUdo as UIUDOBean).LoadFromForm(form);
                (resourcePropUdo as UIUDOBean).LoadToForm(form);

                // Forms in view mode keep their mode and editability.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    // OK mode marks the freshly loaded data as unchanged.
                    form.Mode = BoFormMode.fm_OK_MODE;

                    // When the record cannot be deleted, rscCodBox is made non-editable for the
                    // mode mask 1. The return skips the line that would make it editable again.
                    if (!resourcePropUdo.CanDelete())
                    {
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                        return;
                    }
                    // Otherwise rscCodBox is editable again for the same mode mask, undoing any
                    // lock left by a record loaded earlier.
                    form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }

            }
            catch (Exception)
            {
                throw;
            }

        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx equals "DORBEFEN_ResourceProp" are handled, which is the
            // same string given to EnableEvent.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
        }
    }
}

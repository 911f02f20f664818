/*
 * Checks and syncs resource-property form data around the add, update, delete and load events.
 * Each handler creates a resource-property document through the factory and fills it from the form
 * with LoadFromForm. It then either writes results back to the form or uses SetBubbleEvent to
 * decide whether the action goes on. The update-before handler keeps its document in the
 * class-level resourcePropUdo. The update-after handler reads that same object, so it relies on
 * update-before having run for the same update.
 */
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ResourceProp")]
    internal partial class ResourcePropertyDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ResourcePropertyDataEventHandler() 
        {
        }

        /// <summary>
        /// The boolean from LoadToFormBeforeAdd goes to SetBubbleEvent, so it decides whether the
        /// add proceeds.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IResourceProperty resourcePropUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceProperty) as IResourceProperty;
                (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                try
                {
                    // If LoadToFormBeforeAdd throws, the error only appears on the status bar as a
                    // short message, and this handler makes no SetBubbleEvent call.
                    SetBubbleEvent((resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception exept)
                {
                    Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), exept.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Works like the add path, but assigns the class-level resourcePropUdo rather than a
        /// local, so OnFormDataUpdateAfter can act on this same document.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                resourcePropUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceProperty) as IResourceProperty;
                (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                try
                {
                    SetBubbleEvent((resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception exept)
                {
                    // As with add, a failure here only shows a status-bar error and makes no
                    // SetBubbleEvent call from this handler.
                    Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), exept.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the document kept by update-before, reloads the form from that
        /// document, then sets the "Load" user data source to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Takes the application's active form instead of businessObjectInfo.CurrentForm.
                var form = Connection.ConnectionHolder.Application.Forms.ActiveForm;

                (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when the form has no "Load" data source yet. The catch then adds
                    // it as a short number of size 5 and sets it, so later updates on the same
                    // form take this first path.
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
        /// Cancels the delete in two cases. If CanDelete returns false, the cancel carries the
        /// document's ErrorDescription. If loading or checking throws, the cancel carries the
        /// exception message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = Connection.ConnectionHolder.Application.Forms.ActiveForm;
                IResourceProperty resourcePropUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceProperty);

                try
                {
                    // The freeze holds off redraw while the document reads the form, and the
                    // finally block unfreezes it even when loading fails.
                    form.Freeze(true);
                    (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    if (!resourcePropUdo.CanDelete())
                        SetBubbleEvent(false, resourcePropUdo.ErrorDescription);
                }
                catch (Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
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

        /// <summary>
        /// Round-trips the form through a fresh document so the form shows the document's view of
        /// the loaded record.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var resourcePropUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceProperty) as IResourceProperty;
                (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (resourcePropUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                // Forms in view mode keep their mode. Any other mode is forced to OK mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    // rscCodBox stays editable in OK mode only while the record can still be
                    // deleted. Otherwise it is locked in that mode.
                    if (resourcePropUdo.CanDelete())
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_True);
                    else
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, (int)BoAutoFormMode.afm_Ok, BoModeVisualBehavior.mvb_False);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The == comparison is ordinal and case-sensitive, so a type differing only in letter case
        /// is not handled.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_ResourceProp" reach these handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
        }
    }
}

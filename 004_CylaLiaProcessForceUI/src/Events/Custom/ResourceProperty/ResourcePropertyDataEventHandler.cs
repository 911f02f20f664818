/*
 * Handles SAP Business One data events for forms of type DORBEFEN_ResourceProp, and HandleEvent is
 * the filter that sends only those forms here. Before an add, update or delete, a resource
 * property object is built from the factory and filled from the form, and its answer sets the
 * bubble flag, so false cancels the action. The update-before handler stores that object in
 * resourcePropUdo, and the update-after handler reuses it, so the two must run as a pair in that
 * order. After a load, the form is refreshed, set to OK mode, and rscCodBox is made editable only
 * for deletable records.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using IResourceProperty = CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [EnableEvent("DORBEFEN_ResourceProp")]
    internal partial class ResourcePropertyDataEventHandler : ApplicationDataEvent
    {
        public ResourcePropertyDataEventHandler()
        {
        }

        /// <summary>
        /// The boolean from LoadToFormBeforeAdd becomes the bubble flag, so a false result stops
        /// the add without showing an error.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(form);
                try
                {
                    SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // On an exception, the error is shown in the status bar and the add is
                    // cancelled.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_AddError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // The bare throw rethrows the caught exception with its original stack trace.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        	try
            {
                var form = businessObjectInfo.CurrentForm;
                // This assigns to resourcePropUdo rather than to a local, so OnFormDataUpdateAfter
                // can later work on this same object.
                resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(form);
                try
                {           
                        // The boolean from LoadToFormBeforeUpdate becomes the bubble flag, so
                        // false cancels the update.
                        SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    // On an exception, the error is shown in the status bar and the update is
                    // cancelled.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// This relies on resourcePropUdo having been set by OnFormDataUpdateBefore for the same
        /// update. ActionSuccess is passed on so AfterUpdate can tell whether the save actually
        /// went through.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form comes from the application's active form here, not from
                // businessObjectInfo.CurrentForm.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                (resourcePropUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (resourcePropUdo as UIUDOBean).LoadToForm(form);
                try
                {
                    // This marks the form through the user data source "Load". If Item throws
                    // because the source does not exist yet, the catch adds it as a short number
                    // of size 5 and then sets it. So the first update on a form creates the
                    // source, and later updates only set it.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                } catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER,5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The delete is cancelled with the object's ErrorDescription when CanDelete is false, or
        /// with the exception message if loading fails. Otherwise the bubble flag is left as it
        /// was.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                IResourceProperty resourcePropUdo = (IResourceProperty)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty);

                try
                {
                    // The form is frozen while it loads. The finally block unfreezes it even when
                    // LoadFromForm or CanDelete throws, so the form is not left frozen.
                    form.Freeze(true);
                    (resourcePropUdo as UIUDOBean).LoadFromForm(form);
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
                var resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(form);
                (resourcePropUdo as UIUDOBean).LoadToForm(form);
                
                    // Forms in view mode are left alone. Any other mode is set to OK mode, so the
                    // record that was just loaded counts as unchanged.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                        // rscCodBox stays editable only while CanDelete reports true, and it is
                        // locked otherwise.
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// This returns true only when FormTypeEx equals DORBEFEN_ResourceProp, so events from
        /// other forms never reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Returns true only for events from the DORBEFEN_ResourceProp form type; all others
                // are ignored.
                var canceling = businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
                return canceling;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}

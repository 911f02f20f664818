/*
 * Handles data events for the DORBEFEN_ResourceProp form. Each handler gets a resource property
 * object from the factory, fills it from the form and lets that object decide whether add, update
 * or delete goes ahead. Before add and update, the object prepares the form, and its boolean
 * result becomes the bubble event, so a false result or an exception cancels the action. The
 * update handlers share state: OnFormDataUpdateBefore stores its object in the resourcePropUdo
 * member, and OnFormDataUpdateAfter reuses that same object, so the before handler must run first.
 * Delete and load use CanDelete to block deletion and to lock or unlock the code field.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Documents;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Initialization;
using CylaLia.ProcessForce.API.Documents.Materials;
using CylaLia.ProcessForce.API.Documents.Provisions;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.Documents.Resources;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ResourceProp")]
    partial class ResourcePropertyDataEventHandler : global::CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            global::SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // This local hides the resourcePropUdo member, so the object built for an add is never
            // seen by the update handlers.
            IResourceProperty resourcePropUdo = null;
            try
            {
                // A new object is created on every add, so no values carry over from an earlier
                // event.
                resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                ((UIUDOBean)resourcePropUdo).LoadFromForm(form);

                try
                {
                    // The bubble result comes from preparing the form before add; false cancels
                    // the add. If preparation throws, the message goes to the status bar and the
                    // add is cancelled.
                    this.SetBubbleEvent(((UIUDOBean)resourcePropUdo).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    global::CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                          string.Format("{0}: {1}", global::CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message),
                          global::SAPbouiCOM.BoMessageTime.bmt_Short,
                          global::SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    // The message alone does not stop the add; setting the bubble event to false
                    // is what cancels it after a preparation failure.
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Nothing runs after an add, because the add object lives only inside OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }


        /// <summary>
        /// Method run when updating based on windows message sent.
        /// </summary>
        /// <param name="businessObjectInfo">Standard form windows message object</param>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            global::SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                // This assigns the class member, not a local, so the loaded object lasts until
                // OnFormDataUpdateAfter. A second update before then replaces it.
                resourcePropUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as IResourceProperty;
                ((UIUDOBean)resourcePropUdo).LoadFromForm(form);

                try
                {
                    // Same pattern as add: a false result from preparing the form cancels the
                    // update, and an exception shows a status bar message and cancels it too.
                    this.SetBubbleEvent(((UIUDOBean)resourcePropUdo).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    global::CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(
                          string.Format("{0}: {1}", global::CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
                          global::SAPbouiCOM.BoMessageTime.bmt_Short,
                          global::SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }


        /// <summary>
        /// Method run when updating based on windows message sent.
        /// </summary>
        /// <param name="businessObjectInfo">Standard form windows message object</param>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // This takes the active form rather than businessObjectInfo.CurrentForm, so it acts on
            // whichever form has focus when the event arrives.
            global::SAPbouiCOM.Form form = global::CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                ((UIUDOBean)resourcePropUdo).AfterUpdate(businessObjectInfo.ActionSuccess);

                ((UIUDOBean)resourcePropUdo).LoadToForm(form);
                // The form's "Load" user data source is set to "1". If Item throws because the
                // source does not exist yet, the catch adds it as a short number of size 5 and
                // sets it. On the first update of a form the source is added; on later updates it
                // is only set.
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", global::SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }

            }
            catch (Exception)
            {

                throw;
            }
        }


        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Like the update-after handler, delete works on the active form.
            global::SAPbouiCOM.Form form = global::CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            IResourceProperty resProp = null;
            try
            {
                resProp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty);
                try
                {
                    // Freezing stops redraws while the object reads the form. The finally block
                    // unfreezes it even when LoadFromForm or CanDelete throws, so the form is not
                    // left frozen.
                    form.Freeze(true);
                    ((UIUDOBean)resProp).LoadFromForm(form);
                    // Only a false CanDelete cancels the delete, and it passes the object's
                    // ErrorDescription as the message. When CanDelete is true, the bubble event is
                    // left untouched.
                    if (!resProp.CanDelete())
                        this.SetBubbleEvent(false, resProp.ErrorDescription);
                }
                catch (Exception ex)
                {
                    // An exception while checking also cancels the delete and shows the exception
                    // text.
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Method run when user choose find or delete the data, after data are loaded and before being shown on windows.
        /// </summary>
        /// <param name="businessObjectInfo">Standard form windows message object</param>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            global::SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            global::CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty oCustomer = null;

            try
            {
                // The same object is filled from the form and then written straight back, so its
                // own loading logic shapes what the user sees.
                oCustomer = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as global::CylaLia.ProcessForce.API.Documents.ResourceProperty.IResourceProperty;
                ((UIUDOBean)oCustomer).LoadFromForm(form);
                ((UIUDOBean)oCustomer).LoadToForm(form);
                // Forms in view mode are left unchanged. Any other mode is switched to OK mode
                // after the reload.
                if (form.Mode != global::SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = global::SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    // This is the same CanDelete check that the delete handler uses. A record that
                    // cannot be deleted gets a non-editable rscCodBox, and one that can be deleted
                    // gets an editable rscCodBox.
                    if (!oCustomer.CanDelete())
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);

                    else
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_ResourceProp form type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";
        }

    }
}

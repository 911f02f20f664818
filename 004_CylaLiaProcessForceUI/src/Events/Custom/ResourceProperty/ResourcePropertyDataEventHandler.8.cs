/*
 * Handles add, update, delete and load data events for forms of type DORBEFEN_ResourceProp by
 * building a resource property document from the factory, filling it from the form and letting the
 * document decide the outcome. Each before-event handler passes a boolean into SetBubbleEvent,
 * where false cancels the action and may carry a message. The update-before handler keeps its
 * document in the resourcePropUdo field, and the update-after handler reuses that instance, so the
 * two must run in that order for the same update. After a load, the handler writes the data back
 * to the form, sets the form mode and enables or locks rscCodBox depending on whether the record
 * can be deleted.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ResourceProperty;
using CylaLia.ProcessForce.API.Documents.ProductionOrders.Operations;
using CylaLia.ProcessForce.API.Custom.Controller;
using CylaLia.Core.UI.Attributes;

using Resource = CylaLia.ProcessForce.API.Resource;
using CylaLia.Core.DataBinding;
using CylaLia.Core.DataBinding.Bindable;
namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceProperty
{
    /// <summary>
    /// Data event handler for Resource Property UDO form
    /// </summary>
    [EnableEvent("DORBEFEN_ResourceProp")]
    partial class ResourcePropertyDataEventHandler : ApplicationDataEvent
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public ResourcePropertyDataEventHandler() { }


        /// <summary>
        /// On add before handler
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // A blank document is created with an empty key and then filled from the form's
                // current values, so validation sees exactly what the user entered.
                IResourceProperty item = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceProperty) as IResourceProperty;

                (item as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The boolean returned by LoadToFormBeforeAdd decides whether the add goes
                    // ahead; false cancels it.
                    SetBubbleEvent((item as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // An exception here is reported on the status bar and the bubble flag is
                    // set to false in this path.
                    SetBubbleEvent(false);
                    // The message is the translated prefix, a colon and the exception text, for
                    // example "<translated AddError>: <ex.Message>".
                    ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message),
                                                                 BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);


                }
            }
            catch (Exception)
            {

                throw;
            }
        }


        /// <summary>
        /// On add after handler
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// On update before handler
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                Form form = businessObjectInfo.CurrentForm;

                // The document goes into the shared field rather than a local, because
                // OnFormDataUpdateAfter reads the same instance to finish the update and reload
                // the form.
                resourcePropUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceProperty) as IResourceProperty;
                (resourcePropUdo as UIUDOBean).LoadFromForm(form);
                try
                {
                    // The boolean returned by LoadToFormBeforeUpdate decides whether the update
                    // goes ahead; false cancels it.
                    SetBubbleEvent((resourcePropUdo as UIUDOBean).LoadToFormBeforeUpdate(form));
                }
                catch (Exception ex)
                {
                    // As with add, an exception here is reported on the status bar and the
                    // bubble flag is set to false.
                    SetBubbleEvent(false);
                    // The message is built as in the add path, but with the DORBEFEN_UpdateError
                    // prefix.
                    ConnectionHolder.Application.StatusBar.SetText(String.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message),
                                                                    BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);


                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// On update after handler
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is taken from the application's active form rather than from
                // businessObjectInfo. AfterUpdate receives whether the update succeeded before the
                // document is written back to the form.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                (resourcePropUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (resourcePropUdo as UIUDOBean).LoadToForm(form);
                try
                {
                    // Marks the form by setting the user data source "Load" to "1".
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    // Item throws when "Load" does not exist yet, so the data source is created
                    // here as a short number of size 5 and then set.
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// On delete before handler
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The delete check reads values from the active form.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                IResourceProperty item = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceProperty);
                try
                {
                    // Freezing stops redraws while the document loads. The finally block always
                    // unfreezes the form, even when loading or CanDelete throws.
                    form.Freeze(true);
                    (item as UIUDOBean).LoadFromForm(form);
                    // If the document refuses deletion, the delete is cancelled and the document's
                    // ErrorDescription is shown.
                    if (item.CanDelete() == false)
                        SetBubbleEvent(false, item.ErrorDescription);
                }
                catch (Exception ex)
                {
                    // Any exception while loading or checking also cancels the delete, using the
                    // exception text as the message.
                    SetBubbleEvent(false, ex.Message);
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
        /// On load after handler
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IResourceProperty item = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourceProperty) as IResourceProperty;
                (item as UIUDOBean).LoadFromForm(form);
                (item as UIUDOBean).LoadToForm(form);

                // In view mode the form is left as it is. Otherwise it is set to OK mode, so the
                // freshly loaded record counts as unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    // Editing of rscCodBox is turned off when the record cannot be deleted and
                    // turned on when it can.
                    if (item.CanDelete() == false)
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                                  1, BoModeVisualBehavior.mvb_False);
                    else
                        form.Items.Item("rscCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable,
                          1, BoModeVisualBehavior.mvb_True);

                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Handle Event
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        /// <returns></returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms whose FormTypeEx exactly matches DORBEFEN_ResourceProp,
                // case included, are handled by this class.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ResourceProp";

            }
            catch (Exception)
            {

                throw;
            }
        }


    }
}

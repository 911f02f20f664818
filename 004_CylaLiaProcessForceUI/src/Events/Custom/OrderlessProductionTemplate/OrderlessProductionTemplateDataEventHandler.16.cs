/*
 * Runs form data events for one form type by turning the form's contents into an orderless
 * production template document. Before an add or update, that document is stored in the shared
 * bomUDO field, and the event is cancelled with the document's error text if it rejects the data.
 * After an update, the stored document is reused to run its post-update step and refresh the form,
 * so this relies on a before-handler having set bomUDO. After a load, a separate local document is
 * filled from the form and written back to it.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Utils;
using ClientForm = CylaLia.ProcessForce.API.Core.ClientForm;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Items;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [EnableEvent("DORBEFEN_OlProdTepl")]
    partial class OrderlessProductionTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a fresh document, fills it from the form, then calls LoadToFormBeforeAdd; a false
        /// result or any exception inside cancels the add through SetBubbleEvent(false, message).
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OlProdTemplate) as API.Documents.OrderlessProductionTemplate.IOrderlessProductionTemplate;

                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(form, true);

                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, bomUDO.ErrorDescription);


                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Runs in finally so the form is unfrozen even when loading throws; otherwise
                    // it would stay frozen and stop redrawing.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so a failure in creating the document or reading CurrentForm
                // reaches the caller instead of cancelling the event.
                throw;
            }
        }

        /// <summary>
        /// Follows the same steps as the add handler, but uses LoadToFormBeforeUpdate, and the
        /// document it leaves in bomUDO is the one the after-update handler later uses.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bomUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OlProdTemplate) as API.Documents.OrderlessProductionTemplate.IOrderlessProductionTemplate;

                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(form, true);

                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        string err = bomUDO.ErrorDescription;
                        SetBubbleEvent(false, err);
                        // Unlike the add path, a rejected update also registers its error text
                        // with ExceptionHandler.
                        ExceptionHandler.RegisterError(err, true);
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Uses a local document, so a load never replaces the bomUDO set by a pending
                    // add or update.
                    API.Documents.OrderlessProductionTemplate.IOrderlessProductionTemplate tmp = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OlProdTemplate) as API.Documents.OrderlessProductionTemplate.IOrderlessProductionTemplate;
                    tmp.Clean();
                    (tmp as UIUDOBean).LoadFromForm(form);
                    (tmp as UIUDOBean).LoadToFormAfterLoad(form);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // AfterUpdate receives the success flag; a failure here is registered and
                // displayed but does not stop the form refresh below.
                try
                {
                    (bomUDO as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                try
                {
                    // Only a successful update pushes the document back to the form and returns it
                    // to OK mode; on failure the form is left as it is.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (bomUDO as UIUDOBean).LoadToForm(form);
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        try
                        {
                            // Item throws when the form has no "Load" data source yet, so the
                            // catch creates it as a short number of size 5 and then sets it; later
                            // updates take the first path.
                            form.DataSources.UserDataSources.Item("Load").Value = "1";
                        }
                        catch
                        {
                            form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                            form.DataSources.UserDataSources.Item("Load").Value = "1";
                        }
                    }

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
        /// Uses the same form type id as the EnableEvent attribute; string.Equals compares
        /// ordinally, so case must match exactly.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_OlProdTepl" are handled by this class.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");
        }
    }
}

/*
 * Handles data events for forms whose FormTypeEx is DORBEFEN_OlProdTepl by building a document
 * object through UdoFactoryClass and moving data between it and the form. Before an add or update,
 * the object is filled from the form and then checked through LoadToFormBeforeAdd or
 * LoadToFormBeforeUpdate. A failure passes false and the message to SetBubbleEvent. The object
 * made before an update is kept in bomUDO and reused after the update, so OnFormDataUpdateAfter
 * depends on OnFormDataUpdateBefore having run first. Every form change sits between Freeze(true)
 * and a Freeze(false) in a finally block.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CU = CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using CylaLia.ProcessForce.API.Core;
using CR = CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    /// <summary>
    /// Subscribes this handler to data events of the DORBEFEN_OlProdTepl object.
    /// </summary>
    [EnableEvent("DORBEFEN_OlProdTepl")]
    class OrderlessProductionTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a fresh object and copies the form values into it, then lets it check or prepare
        /// the form before the add. A false result, or any exception from these steps, sends false
        /// and the message to SetBubbleEvent.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bomUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OlProdTepl) as CU.IOrderlessProductionTemplate;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while values move, and the finally
                    // block unfreezes it even when loading throws.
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
                { form.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same flow as the add case, but a failed LoadToFormBeforeUpdate is also
        /// registered with ExceptionHandler. The object stays in bomUDO for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                bomUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OlProdTepl) as CU.IOrderlessProductionTemplate;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);


                    (bomUDO as UIUDOBean).LoadFromForm(form, true);

                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        string error = bomUDO.ErrorDescription;
                        SetBubbleEvent(false, error);
                        ExceptionHandler.RegisterError(error, true);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                { form.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses a local object rather than bomUDO, so loading a record leaves the object kept for
        /// an update untouched. Clean runs before the form values are read. Exceptions here are not
        /// caught, and they leave the method only after the form is unfrozen.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var saleBookingUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OlProdTepl) as CU.IOrderlessProductionTemplate;
                    saleBookingUDO.Clean();
                    (saleBookingUDO as UIUDOBean).LoadFromForm(form);
                    (saleBookingUDO as UIUDOBean).LoadToFormAfterLoad(form);
                }
                finally
                { form.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// AfterUpdate gets the action result first. Any exception it raises, including the null
        /// reference when bomUDO was never set, is displayed rather than thrown, so the form reload
        /// below still runs.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (bomUDO as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                var form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                try
                {
                    // Only a successful update reloads the form from bomUDO and puts the form back
                    // into OK mode.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (bomUDO as UIUDOBean).LoadToForm(form);
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        try
                        {
                            // Sets the Load flag to 1. When Item throws, the catch adds a
                            // short-number source named Load of size 5 and then sets it, so the
                            // flag exists afterwards either way.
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
                { form.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Limits this handler to forms whose FormTypeEx equals DORBEFEN_OlProdTepl
                // exactly. The comparison is case-sensitive.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");
            }
            catch (Exception)
            {
                throw;
            }

        }
    }
}

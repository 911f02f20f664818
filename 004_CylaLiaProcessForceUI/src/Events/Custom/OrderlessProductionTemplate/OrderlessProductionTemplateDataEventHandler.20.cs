/*
 * Handles data events for forms of type DORBEFEN_OlProdTepl, as filtered by HandleEvent. Before an
 * add or update, it creates a fresh orderless production template document, fills it from the form
 * and runs its before-add or before-update step; a failure cancels the event with the document's
 * error text. That document is kept in the bomUDO field so that OnFormDataUpdateAfter can finish
 * the update on it, so an update-before event must run first. After a load, a separate local
 * document is cleaned, filled from the form and written back. The form is frozen around each step
 * and always unfrozen in a finally block.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Extensions.SBO;
namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OlProdTepl")]
    partial class OrderlessProductionTemplateDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {

        /// <summary>
        /// Calling SetBubbleEvent(false, message) cancels the add and carries the message, and
        /// exceptions thrown while loading become a cancel rather than escaping.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // This is stored in the field rather than a local variable, so the handlers share
                // the document created here.
                bomUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while values move, and the finally block
                    // unfreezes it even if loading throws.
                    form.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(form, true);

                    // A false result means the document rejected the add, and ErrorDescription
                    // holds the reason.
                    if (!((bomUDO as UIUDOBean).LoadToFormBeforeAdd(form)))
                        this.SetBubbleEvent(false, bomUDO.ErrorDescription);

                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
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
        /// Follows the add path, but a rejected update is also passed to
        /// ExceptionHandler.RegisterError after the event is cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bomUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(form, true);

                    if (!((bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form)))
                    {
                        var error = bomUDO.ErrorDescription;
                        this.SetBubbleEvent(false, error);
                        ExceptionHandler.RegisterError(error, true);
                    }

                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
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
                try
                {
                    form.Freeze(true);
                    // This local variable shadows the field, so a load does not replace the
                    // document kept from an earlier before-update event.
                    var bomUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;
                    bomUDO.Clean();
                    (bomUDO as UIUDOBean).LoadFromForm(form);
                    (bomUDO as UIUDOBean).LoadToFormAfterLoad(form);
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
        /// Works on the document that OnFormDataUpdateBefore stored, telling it whether the update
        /// succeeded.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref  PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    
                    (bomUDO as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {

                    // The error is registered and displayed but not rethrown, so the form refresh
                    // below still runs.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }

                var form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                try
                {

                    // The form is reloaded from the document and set to OK mode only when the
                    // update succeeded.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (bomUDO as UIUDOBean).LoadToForm(form);
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        try
                        {
                            // If reading the "Load" user data source throws, the catch adds it as
                            // a short number of size 5 and then sets it to "1".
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
            catch (Exception ex)
            {
                throw;

            }
        }
        /// <summary>
        /// Only forms of type DORBEFEN_OlProdTepl are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive and uses the same form type as the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");

        }

    }
}

/*
 * Handles data events for the orderless production template form. Before an add or an update, it
 * creates a new template document, fills it from the form and lets it check and adjust the form; a
 * false result cancels the event with the document's error text. After a load, it fills a cleaned
 * document from the form and writes back to the form. After an update, it reuses the document that
 * the before-update step stored in bomUDO, so that step must run first on the same handler. On
 * success it reloads the form, switches to OK mode and sets the "Load" user data source to "1".
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    /// <summary>
    /// HandleEvent accepts only events from forms of this same type, so a change here needs the
    /// same change there.
    /// </summary>
    [EnableEvent("DORBEFEN_OlProdTepl")]
    internal class OrderlessProductionTemplateDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProductionTemplateString) as IOrderlessProductionTemplate;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes it;
                // the finally block unfreezes it even when loading throws.
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, bomUDO.ErrorDescription);
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, using the exception message as the reason.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProductionTemplateString) as IOrderlessProductionTemplate;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                (bomUDO as UIUDOBean).LoadFromForm(form, true);

                if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    string error = bomUDO.ErrorDescription;
                    SetBubbleEvent(false, error);
                    // Unlike the add path, a failed update also registers the error with
                    // ExceptionHandler.
                    ExceptionHandler.RegisterError(error, true);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IOrderlessProductionTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProductionTemplateString) as IOrderlessProductionTemplate;
                // Clean resets the document before it is filled from the form.
                udo.Clean();

                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)bomUDO).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // A failure in AfterUpdate is reported, but the form refresh below still runs.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }

            var form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    ((UIUDOBean)bomUDO).LoadToForm(form);
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // When "Load" does not exist yet, Item throws; the catch then creates it
                        // as a short number of size 5 and sets it.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so only events from this one form type
            // are handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");
        }
    }
}

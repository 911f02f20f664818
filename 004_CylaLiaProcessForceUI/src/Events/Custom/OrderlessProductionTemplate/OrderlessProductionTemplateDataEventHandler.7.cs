/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_OlProdTepl", moving values
 * between the form and an orderless production template document made by the UDO factory. Before
 * an add or update, the document is filled from the form and checked, and a failed check cancels
 * the event with the document's error text. After a load, a separate document reads the form and
 * writes back to it. After an update, the handler reuses the document kept in the bomUDO field by
 * the update-before handler, so the before event must run first.
 */
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using API.Core;

    [EnableEvent("DORBEFEN_OlProdTepl")]
    partial class OrderlessProductionTemplateDataEventHandler : ApplicationDataEvent
    {

        /// <summary>
        /// Puts a new template document in bomUDO and fills it from the form. If
        /// LoadToFormBeforeAdd returns false, or anything throws, the add is cancelled through
        /// SetBubbleEvent with the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bomUDO =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate) as API.Documents.OrderlessProductionTemplate.IOrderlessProductionTemplate;
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while values are copied. The finally
                    // block unfreezes it even after an error.
                    form.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(form, true);
                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, bomUDO.ErrorDescription);
                    }
                }
                catch (Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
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
        /// Works like the add path, but a failed check is also registered through ExceptionHandler.
        /// The bomUDO object created here is the one OnFormDataUpdateAfter uses.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bomUDO =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.OrderlessProductionTemplate) as API.Documents.OrderlessProductionTemplate
                        .IOrderlessProductionTemplate;
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(form, true);
                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        string errorDescription = bomUDO.ErrorDescription;
                        SetBubbleEvent(false, errorDescription);

                        Core.Exceptions.ExceptionHandler.RegisterError(errorDescription, true);
                    }
                }
                catch (Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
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
        /// Uses a local document instead of bomUDO, so loading a record does not replace the object
        /// kept for update-after. Exceptions here are not turned into a cancelled event. They
        /// propagate to the caller.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var modelUDO =
                        Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate) as
                            API.Documents.OrderlessProductionTemplate.IOrderlessProductionTemplate;
                    // Clean runs before LoadFromForm so the new document starts empty before it
                    // reads the form.
                    modelUDO.Clean();
                    (modelUDO as UIUDOBean).LoadFromForm(form);
                    (modelUDO as UIUDOBean).LoadToFormAfterLoad(form);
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
        /// Needs bomUDO from the matching OnFormDataUpdateBefore call. AfterUpdate gets the
        /// action's success flag. Its exceptions are registered and shown, but the form refresh
        /// below still runs.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (this.bomUDO as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                }
                catch (Exception exception)
                {
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
                Form form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                try
                {
                    // The form is refilled from the document and set to OK mode only when the
                    // update succeeded. On failure it is just frozen and unfrozen.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (bomUDO as UIUDOBean).LoadToForm(form);
                        form.Mode = BoFormMode.fm_OK_MODE;
                        try
                        {
                            // Item throws when the form has no "Load" data source yet. The catch
                            // then adds it as a short number of size 5 and sets it to "1".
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
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match on FormTypeEx, so events from any other form type
            // skip these handlers.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");
        }
    }
}

/*
 * Handles the add, update and load data events of the orderless production template form,
 * mirroring form contents into a template document object created through the factory. The add and
 * update "before" handlers create a new document, fill it from the form and let it validate. On
 * failure they report the error and stop the event. Either of them stores the document in the
 * shared bomUDO field. The update "after" handler then reuses that field, so it depends on a
 * before-update call having run first. Each handler freezes the form while it works.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [EnableEvent("DORBEFEN_OlProdTepl")]
    internal partial class OrderlessProductionTemplateDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A fresh document is created on every add, replacing whatever bomUDO held from an
                // earlier event.
                bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;

                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing suspends redraw while many fields change; the finally block
                    // unfreezes even when loading or validation throws, so the form is never left
                    // frozen.
                    form.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(form, true);
                    // A false result cancels the add through SetBubbleEvent, carrying the
                    // document's own error description rather than an exception message.
                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form)) SetBubbleEvent(false, bomUDO.ErrorDescription);
                }
                catch (Exception ex)
                {
                    // Any exception while reading or validating also cancels the add, using the
                    // exception text.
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;

                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(form, true);
                    // Unlike the add path, a failed before-update check is both returned with the
                    // event and registered with the exception handler.
                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        var errorMessage = bomUDO.ErrorDescription;
                        SetBubbleEvent(false, errorMessage);
                        ExceptionHandler.RegisterError(errorMessage, true);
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
                try
                {
                    form.Freeze(true);
                    // The loaded form gets its own local document, so bomUDO is left as it was.
                    var udoType = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;
                    // Cleaning first keeps values from a previous state out of what is read from
                    // the form.
                    udoType.Clean();
                    (udoType as UIUDOBean).LoadFromForm(form);
                    (udoType as UIUDOBean).LoadToFormAfterLoad(form);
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
                    // Only a successful update reloads the form from the document and puts it back
                    // in OK mode; on failure the form keeps what the user entered.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (bomUDO as UIUDOBean).LoadToForm(form);
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        try
                        {
                            // Item throws when the "Load" user data source does not exist yet. The
                            // catch then creates it as a short number of size 5 and sets it to
                            // "1", so after the first update the source always exists.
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {                
                // Only the "DORBEFEN_OlProdTepl" form type is handled, matching the EnableEvent
                // attribute.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}

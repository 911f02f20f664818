/*
 * Handles SAP Business One data events for the form type "DORBEFEN_OlProdTepl". Before an add or
 * update, it creates a template document through the factory, loads the form's values into it and
 * lets the document validate and write back to the form. If that fails, the event is cancelled
 * with the document's error text. The update-after step reuses the document stored in the shared
 * field bomUDO, so it depends on an earlier before-step having set that field. Each step freezes
 * the form while it works and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [EnableEvent("DORBEFEN_OlProdTepl")]
    partial class OrderlessProductionTemplateDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // Stored in the field rather than a local so that OnFormDataUpdateAfter can reuse
                // this same instance.
                bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_TPL_UDO) as IOrderlessProductionTemplate;
                var form = businessObjectInfo.CurrentForm;
                try
                {

                    // Freezing stops the form from redrawing while many values are read and
                    // written, and the finally block always reverses it.
                    form.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(form, true);
                    // A false result means the document rejected the data. Passing false with its
                    // error description stops the add from going ahead.
                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, bomUDO.ErrorDescription);
                    }
                  

                }
                catch(Exception ex)
                {
                    // Any exception while loading or validating also cancels the add, using the
                    // exception message as the reason.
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_TPL_UDO) as IOrderlessProductionTemplate;
                var form = businessObjectInfo.CurrentForm;
                try
                {

                    form.Freeze(true);
                    (bomUDO as UIUDOBean).LoadFromForm(form, true);
                    if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        var err = bomUDO.ErrorDescription;
                        SetBubbleEvent(false, err);
                        // Unlike the add path, an update rejection is also registered with the
                        // exception handler.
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
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // This local variable shadows the field, so loading a record leaves the
                    // document held for the update-after step untouched.
                    var bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_TPL_UDO) as IOrderlessProductionTemplate;
                    // Clean clears the new document's data before the form's values are read into
                    // it.
                    bomUDO.Clean();
                    (bomUDO as UIUDOBean).LoadFromForm(form);
                    (bomUDO as UIUDOBean).LoadToFormAfterLoad(form);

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
                try
                {
                    (bomUDO as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    // Errors from AfterUpdate are registered and shown, but they do not stop the
                    // form refresh below.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                var form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                try
                {
                    // The form is reloaded and returned to OK mode only when the update actually
                    // succeeded.
                    if (businessObjectInfo.ActionSuccess)
                    {

                        (bomUDO as UIUDOBean).LoadToForm(form);
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        try
                        {

                            // Item throws when no "Load" user data source exists. The catch then
                            // creates it as a short number of length 5 and sets it to "1".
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // Returns true only for an exact match of the form type, the same string given in
                // the EnableEvent attribute.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");
            }
            catch (Exception)
            {
                throw;
            }

        }
    }
}

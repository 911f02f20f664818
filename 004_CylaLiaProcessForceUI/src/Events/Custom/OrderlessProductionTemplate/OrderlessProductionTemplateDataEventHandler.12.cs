/*
 * Connects the data events of the "DORBEFEN_OlProdTepl" form to an orderless production template
 * business object. Before add or update it creates a new object, fills it from the form and lets
 * it check or rewrite the form, cancelling the event with the object's error text if that fails.
 * After load it builds a separate object to refresh the form. After update it reuses the object
 * stored by the update-before handler, so that handler must run first for the same form.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Certificate;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [EnableEvent("DORBEFEN_OlProdTepl")]
    class OrderlessProductionTemplateDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The object is kept in a field so that later handlers can reach it, and each add
            // replaces it.
            bomUDO = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;
       
          
            var _form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing happens inside the try so the finally block always unfreezes the form,
                // even after an exception.
                _form.Freeze(true);
                ((UIUDOBean)(bomUDO)).LoadFromForm(_form, true);
                // A false result cancels the add and shows the object's ErrorDescription as the
                // message.
                if (!((UIUDOBean)(bomUDO)).LoadToFormBeforeAdd(_form))
                    SetBubbleEvent(false, ((IUDOBean)bomUDO).ErrorDescription);
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, using its message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;
          


            var _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);
                ((UIUDOBean)(bomUDO)).LoadFromForm(_form, true);
                if (!((UIUDOBean)(bomUDO)).LoadToFormBeforeUpdate(_form))
                {
                    var errorDescription = ((IUDOBean)bomUDO).ErrorDescription;
                    SetBubbleEvent(false, errorDescription);
                    // Unlike the add path, a failed update is also passed to the exception
                    // handler.
                    ExceptionHandler.RegisterError(errorDescription, true);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                _form.Freeze(false);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);

                // A local object is used here, so loading a record leaves the field set by the
                // before-handlers unchanged.
                IOrderlessProductionTemplate _obj = (UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate);
                ((IUDOBean)_obj).Clean();
                ((UIUDOBean)_obj).LoadFromForm(_form);
                ((UIUDOBean)_obj).LoadToFormAfterLoad(_form);
            }
            finally
            {
                _form.Freeze(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            // The object is told the outcome whether the update succeeded or not. An exception
            // here is shown to the user, but the form refresh below still runs.
            try
            {
                ((UIUDOBean)bomUDO).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }

            var _form = businessObjectInfo.CurrentForm;
            
            _form.Freeze(true);

            try
            {
                // The form is reloaded and set to OK mode only when the update succeeded.
                if (businessObjectInfo.ActionSuccess)
                {
                    ((UIUDOBean)bomUDO).LoadToForm(_form);
                    _form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws if "Load" does not exist yet. The catch creates it as a
                        // short number of length 5 and then sets it to "1".
                        _form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        _form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        _form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }

            }
            finally
            {
                _form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the form type named in EnableEvent are handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");
        }
    }
}

/*
 * Handles SAP Business One data events for the form type "DORBEFEN_OlProdTepl" by building an
 * orderless production template object from the factory and moving data between it and the form.
 * Before add and update, the object is filled from the form and checked through its before-add or
 * before-update step, and a failure cancels the event. The bomUDO field carries the object from
 * the before-update handler into the after-update handler. After a load, a fresh object is filled
 * from the form and written back.
 */
using System;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Logger;
namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [EnableEvent("DORBEFEN_OlProdTepl")]
    partial class OrderlessProductionTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Creates a new object on every add, reads the form into it, and cancels the add with the
        /// object's error description if its before-add step returns false.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the form is read and written, and the finally block
                // unfreezes it even when an exception is thrown.
                form.Freeze(true);
                ((UIUDOBean)bomUDO).LoadFromForm(form, true);
                if (!((UIUDOBean)bomUDO).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, bomUDO.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, using the exception's message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Stores the new object in bomUDO so the after-update handler can use it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ((UIUDOBean)bomUDO).LoadFromForm(form, true);
                if (!((UIUDOBean)bomUDO).LoadToFormBeforeUpdate(form))
                {
                    var message = bomUDO.ErrorDescription;
                    SetBubbleEvent(false, message);
                    // Unlike the add path, a failed update is also registered with the exception
                    // handler.
                    ExceptionHandler.RegisterError(message, true);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Has no catch block, so exceptions propagate after the form is unfrozen.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var bObj = UdoFactoryClass.CreateDocument("", ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;
                // Clears the object before it is filled from the form.
                bObj.Clean();
                ((UIUDOBean)bObj).LoadFromForm(form);
                ((UIUDOBean)bObj).LoadToFormAfterLoad(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Passes the update's success flag to the object's after-update step. An exception there
        /// is registered and displayed but does not stop the form refresh below.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)(bomUDO)).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            var form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    ((UIUDOBean)bomUDO).LoadToForm(form);
                    // After a successful update, the form is reloaded from the object and set to
                    // OK mode.
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // If reading the "Load" user data source throws, the catch adds it as a
                        // short number of size 5 and then sets it to "1".
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch { 
                        form.DataSources.UserDataSources.Add("Load",BoDataType.dt_SHORT_NUMBER,5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }

                }
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Only the exact, case-sensitive form type "DORBEFEN_OlProdTepl" returns true.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");      
            return result;
        }
    }
}

/*
 * Handles SAP Business One data events for the form type named in the attribute, sending add,
 * update and load through a new orderless production template object that reads from the form and
 * writes back to it. Before add and before update, a failed check on that object cancels the event
 * with its error text. After update, the handler uses the bomUDO field that the update-before
 * handler set on this instance, so the two must run in that order. Each handler freezes the form
 * while it works and releases the freeze in a finally block.
 */
using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OlProdTepl")]
    partial class OrderlessProductionTemplateDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;

            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                ((bomUDO as UIUDOBean)).LoadFromForm(form, true);
                // The second argument to LoadFromForm is true here, while the load-after path
                // calls it without one; a false result from LoadToFormBeforeAdd stops the add and
                // shows ErrorDescription.
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, bomUDO.ErrorDescription);
                
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;

            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    var message = bomUDO.ErrorDescription;
                    SetBubbleEvent(false, message);
                    // Unlike the add path, a failed update also registers the message with the
                    // central exception handler.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(message, true);
                }
            }
            catch (System.Exception ex)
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
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                // This local variable hides the bomUDO field, so loading a record does not replace
                // the object that OnFormDataUpdateAfter later uses.
                IOrderlessProductionTemplate bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;

                bomUDO.Clean();
                ((bomUDO as UIUDOBean)).LoadFromForm(form);
                (bomUDO as UIUDOBean).LoadToFormAfterLoad(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// AfterUpdate runs whether or not the update succeeded and receives the success flag. Its
        /// exceptions are shown to the user, but they do not stop the form refresh below.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (bomUDO as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);                    
            }                
            Form form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    (bomUDO as UIUDOBean).LoadToForm(form);
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // This sets the "Load" user data source to "1". If setting it throws for
                        // any reason, the catch adds a short-number source of size 5 and sets it
                        // again.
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
            // The ordinal, case-sensitive match keeps this handler to the form type named in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");
        }
    }
}

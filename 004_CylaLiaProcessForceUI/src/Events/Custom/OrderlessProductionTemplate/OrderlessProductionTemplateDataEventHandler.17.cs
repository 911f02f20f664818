/*
 * Handles data events for forms of type "DORBEFEN_OlProdTepl". Before an add or update, it builds
 * a document from the factory, fills it from the form, and lets the document's check cancel the
 * action through SetBubbleEvent. After a load, it refreshes the form from a fresh document. After
 * an update, it passes the outcome to the document kept in bomUDO and, on success, reloads the
 * form. The update-after handler uses the object the update-before handler stored in bomUDO, so it
 * relies on that call order.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using IUDOBean = CylaLia.ProcessForce.API.Core.IUDOBean;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [EnableEvent("DORBEFEN_OlProdTepl")]
    internal class OrderlessProductionTemplateDataEventHandler : ApplicationDataEvent
    {
        #region Implementation of BeforeAction
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A new document is created on every add, replacing whatever bomUDO held before.
            bomUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;

            var form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops repaints while the document reads and writes form fields; the
                // finally block always unfreezes the form, even after an exception.
                form.Freeze(true);

                ((bomUDO as UIUDOBean)).LoadFromForm(form, true);

                // A false result cancels the add, and the document's ErrorDescription becomes the
                // message.
                if (!((bomUDO as UIUDOBean)).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, ((IUDOBean)bomUDO).ErrorDescription);

            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, using the exception's message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This instance stays in bomUDO so that OnFormDataUpdateAfter can call AfterUpdate on
            // the same object.
            bomUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;

            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                ((bomUDO as UIUDOBean)).LoadFromForm(form, true);

                // Unlike the add path, a failed check here is also registered with
                // ExceptionHandler, as well as cancelling the event.
                if (!((bomUDO as UIUDOBean)).LoadToFormBeforeUpdate(form))
                {
                    var message = ((IUDOBean)bomUDO).ErrorDescription;
                    SetBubbleEvent(false, message);
                    ExceptionHandler.RegisterError(message, true);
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
        #endregion Implementation of BeforeAction

        #region Implementation of AfterAction
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A local document is used here, so a load leaves bomUDO untouched. With no catch,
                // exceptions propagate once the form is unfrozen.
                CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate.IOrderlessProductionTemplate dorbefen_OlProdTepl = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.OrderlessProductionTemplate) as IOrderlessProductionTemplate;
                ((IUDOBean)dorbefen_OlProdTepl).Clean();
                (dorbefen_OlProdTepl as UIUDOBean).LoadFromForm(form);
                (dorbefen_OlProdTepl as UIUDOBean).LoadToFormAfterLoad(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterUpdate receives the success flag even when the update failed; its errors are
            // registered and displayed, and the form handling below still runs.
            try
            {
                (bomUDO as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            var form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                // The form is reloaded from bomUDO only when the update succeeded.
                if (businessObjectInfo.ActionSuccess)
                {
                    (bomUDO as UIUDOBean).LoadToForm(form);
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    try
                    {
                        // If Item throws, for example because no "Load" user data source exists,
                        // the catch adds one as a short number of size 5 and then sets it.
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

        #endregion Implementation of AfterAction

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String.Equals(string) is an ordinal, case-sensitive comparison, so only this exact
            // form type is handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");
        }
    }
}

/*
 * Handles data events of orderless production template forms. Before an add or update, a new
 * document object from the factory is filled from the form and asked to check and write back, and
 * a failure cancels the event with an error text. The object made before an update is kept in
 * bomUDO and used again after the update, so those two steps must run in that order. After a load,
 * a separate local object refreshes the form. Each step freezes the form and unfreezes it in
 * finally.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [EnableEvent("DORBEFEN_OlProdTepl")]
    internal class OrderlessProductionTemplateDataEventHandler : ApplicationDataEvent
    {

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = Factory.UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.otOrderlessProductionTemplate) as IOrderlessProductionTemplate;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);
                // A false result refuses the add, with the document's ErrorDescription as the
                // message.
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, bomUDO.ErrorDescription);
            }
            catch (System.Exception e)
            {
                // Any exception while loading or checking also refuses the event, with the
                // exception's message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = Factory.UdoFactoryClass.CreateDocument(System.String.Empty, ObjectTypes.otOrderlessProductionTemplate) as IOrderlessProductionTemplate;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);

                if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    var err = bomUDO.ErrorDescription;
                    SetBubbleEvent(false, err);
                    // Unlike the add path, a failed update check is also registered with the
                    // exception handler.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(err, true);
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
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
                // A local object is used here, so a load leaves bomUDO untouched.
                var oUdo = Factory.UdoFactoryClass.CreateDocument(System.String.Empty,
                    ObjectTypes.otOrderlessProductionTemplate) as IOrderlessProductionTemplate;
                oUdo.Clean();
                (oUdo as UIUDOBean).LoadFromForm(form);
                (oUdo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterUpdate is told whether the update succeeded; its exceptions are shown but do
            // not stop the form refresh below.
            try
            {
                (bomUDO as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }

            var form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                // Only a successful update reloads the form and sets it to OK mode.
                if (businessObjectInfo.ActionSuccess)
                {
                    (bomUDO as UIUDOBean).LoadToForm(form);
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when "Load" does not exist yet; the catch then adds it as a
                        // short number of size 5 and sets it, so later updates find it.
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
            // Only forms of this type are handled, the same id as in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");
        }
    }
}

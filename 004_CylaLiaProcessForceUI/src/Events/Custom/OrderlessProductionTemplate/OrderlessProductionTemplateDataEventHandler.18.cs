/*
 * Handles data events for forms of type DORBEFEN_OlProdTepl. Before an add or update, it creates a
 * fresh orderless production template from the factory, fills it from the form and runs its
 * pre-save check; a failure cancels the event with the object's error text. The object from the
 * before-update step is kept in the field bomUDO and reused after the update. After a load, a
 * throwaway object is filled from the form and writes its after-load state back. Each step freezes
 * the form and unfreezes it in a finally block.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce;
using CylaLia.Core;
using CylaLia.Core.DataBinding;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.UDO;
using CylaLia.ProcessForce.API.Documents.BillOfMaterialTemplate;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [EnableEvent("DORBEFEN_OlProdTepl")]
    partial class OrderlessProductionTemplateDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Each add replaces whatever bomUDO held with a new object, so no state carries over
            // from an earlier add or update.
            bomUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OrderlessProductionTemplates) as IOrderlessProductionTemplate;

            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);
                // A false result from the pre-add check makes SetBubbleEvent(false, …) stop the
                // add and show the object's ErrorDescription; exceptions are reported the same
                // way.
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
                    this.SetBubbleEvent(false, bomUDO.ErrorDescription);
            }
            catch (Exception ex) { this.SetBubbleEvent(false, ex.Message); }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OrderlessProductionTemplates) as IOrderlessProductionTemplate;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    string error = bomUDO.ErrorDescription;
                    this.SetBubbleEvent(false, error);
                    // Unlike the add path, an update failure is also registered with
                    // ExceptionHandler as well as cancelling the event.
                    ExceptionHandler.RegisterError(error, true);
                }
            }
            catch (Exception ex) { this.SetBubbleEvent(false, ex.Message); }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempBom = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OrderlessProductionTemplates) as IOrderlessProductionTemplate;
                // This method has no catch, so an exception here propagates after the form is
                // unfrozen.
                tempBom.Clean();
                (tempBom as UIUDOBean).LoadFromForm(form);
                (tempBom as UIUDOBean).LoadToFormAfterLoad(form);
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterUpdate works on the object stored by OnFormDataUpdateBefore and receives the
            // action's success flag; its errors are displayed but do not skip the form refresh
            // below.
            try
            {
                (bomUDO as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e) { ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e); }

            var form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                // Only after a successful update is the form refilled from the object, switched to
                // OK mode and given a Load value of 1.
                if (businessObjectInfo.ActionSuccess)
                {
                    (bomUDO as UIUDOBean).LoadToForm(form);

                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    try
                    {
                        // If reading the "Load" user data source throws, the catch creates it as a
                        // short number of length 5 and then sets it to 1.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally { form.Freeze(false); }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_OlProdTepl are handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) { return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl"); }
    }
}

/*
 * Validates and refreshes orderless production template data for the form type
 * "DORBEFEN_OlProdTepl", around SAP Business One add, update and load events. The before-add and
 * before-update handlers each create a fresh template document, fill it from the form while the
 * form is frozen, and call SetBubbleEvent(false, ...) with the error text when the document's
 * check fails or throws. They store that document in the bomUDO field, which OnFormDataUpdateAfter
 * reads, so an update-before must precede each update-after. After a load, a separate local
 * document is used, leaving bomUDO untouched.
 */
using CylaLia.Core.Transaction;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.UI.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Form.Events;
    using CylaLia.Core.UI.MenuManagement;
    using CylaLia.ProcessForce.UI.Forms.Orderless;
    using CylaLia.ProcessForce.UI.Menu.Manufacturing.Orderless;
    using CylaLia.Core.UI.Events.EventsArgs;
    using CylaLia.Core.Logging;
    using CylaLia.Core.UI;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.Core.UI.Items;
    using FormBuilderEvent = CylaLia.Core.UI.Events.FormBuilderEvent;
    using CylaLia.Core.Helpers.PostSharp;
    using SAPbouiCOM;
    using CylaLia.Core.Exceptions;

    [EnableEvent("DORBEFEN_OlProdTepl")]
    [ExtreemeLog]
    internal partial class OrderlessProductionTemplateDataEventHandler : ApplicationDataEvent
    {

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A new document is created on every add, so nothing from an earlier add or update
            // carries over.
            bomUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_P_OlTemplate) as IOrderlessProductionTemplate;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraw while the document reads the form; the finally block
                // unfreezes even when loading throws.
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, bomUDO.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Replaces bomUDO, and OnFormDataUpdateAfter later reads this same instance.
            bomUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_P_OlTemplate) as IOrderlessProductionTemplate;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    var message = bomUDO.ErrorDescription;
                    SetBubbleEvent(false, message);
                    // Unlike the add path, a failed update check also registers the message with
                    // ExceptionHandler.
                    ExceptionHandler.RegisterError(message, true);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A local document is used here so that the bomUDO field kept for
                // OnFormDataUpdateAfter is not overwritten by a load.
                var bomUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_P_OlTemplate) as IOrderlessProductionTemplate;
                // Clean is called before LoadFromForm, so the document starts empty before it
                // reads the form.
                bomUdo.Clean();
                (bomUdo as UIUDOBean).LoadFromForm(form);
                (bomUdo as UIUDOBean).LoadToFormAfterLoad(form);                
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (bomUDO as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // An AfterUpdate failure is registered and displayed, but the form is still
                // refreshed below.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            var form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                // On a failed update, the form is left as it is and only unfrozen.
                if (businessObjectInfo.ActionSuccess)
                {
                    (bomUDO as UIUDOBean).LoadToForm(form);
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when the "Load" data source does not exist, so any failure
                        // here falls into the catch.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        // Creates "Load" as a short number of size 5, then sets it to "1", so the
                        // flag exists on later updates.
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally { form.Freeze(false); }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Ordinal, case-sensitive comparison, so only this exact form type is handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");
        }
    }
}

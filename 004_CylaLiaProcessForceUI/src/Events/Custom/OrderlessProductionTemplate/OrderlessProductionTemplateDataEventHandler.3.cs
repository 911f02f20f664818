/*
 * Handles SAP Business One form data events for the orderless production template form. Before an
 * add or update, it builds a template document from the form and cancels the event if the document
 * rejects the data. After a load or update, it writes the document's state back to the form. The
 * before-add and before-update handlers each store a new document in the shared bomUDO field,
 * which the after-update handler then reads, so before-update must run before after-update for the
 * same save. Each handler freezes the form while it works and unfreezes it in a finally block.
 */
using System;
using System.Windows.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.Core;
using CylaLia.Core.UI.DataEvents;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using CylaLia.Core.Helpers;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    [EnableEvent("DORBEFEN_OlProdTepl")]
   internal class OrderlessProductionTemplateDataEventHandler :  ApplicationDataEvent{

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Replaces bomUDO with a new document, so state from an earlier event does not carry
            // into this add.
            bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_OlProdTepl) as IOrderlessProductionTemplate;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);
                // If the check fails, the add is cancelled by stopping the event from bubbling,
                // with the document's error text as the message.
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
                    base.SetBubbleEvent(false, bomUDO.ErrorDescription);
            }
            catch (Exception ex)
            {
                // Any exception while reading or checking the form also cancels the add and shows
                // the exception's message.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }



        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_OlProdTepl) as IOrderlessProductionTemplate;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    var error = bomUDO.ErrorDescription;
                    base.SetBubbleEvent(false, error);
                    // Unlike the add path, a failed update check is also registered with
                    // ExceptionHandler as well as cancelling the event.
                    ExceptionHandler.RegisterError(error, true);
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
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
                // Uses a local document rather than bomUDO, so a document kept from a
                // before-update is not replaced by a load.
                var template = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_OlProdTepl) as IOrderlessProductionTemplate;
                template.Clean();
                (template as UIUDOBean).LoadFromForm(form);
                (template as UIUDOBean).LoadToFormAfterLoad(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterUpdate gets the success flag whether or not the save worked. An exception here
            // is displayed but does not stop the form refresh below.
            try
            {
                (bomUDO as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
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
                    (bomUDO as UIUDOBean).LoadToForm(form);
                    // After a successful update, the form is put back into OK mode.
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws if the "Load" user data source does not exist yet. The catch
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matches FormTypeEx exactly and case-sensitively against the same form type that the
            // class attribute names.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");
        }
    }
}

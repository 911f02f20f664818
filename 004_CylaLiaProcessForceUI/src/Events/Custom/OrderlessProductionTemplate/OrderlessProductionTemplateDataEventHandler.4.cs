/*
 * Handles form data events for the "DORBEFEN_OlProdTepl" form, which HandleEvent selects. Before
 * add or update, it builds a fresh orderless production template document, fills it from the form
 * and lets it validate and write back to the form. The document built before an update is kept in
 * bomUDO and reused after the update to finish the work and reload the form. Each handler freezes
 * the form while it works and unfreezes it in a finally block, so the form is not left frozen
 * after an exception.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_OlProdTepl")]
    internal class OrderlessProductionTemplateDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Replaces the document in bomUDO on every add, so nothing carries over from an
            // earlier event.
            bomUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otOrderlessProductionTemplate) as API.Documents.OrderlessProductionTemplate.IOrderlessProductionTemplate;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);
                // A false result signals failure through SetBubbleEvent with the document's
                // ErrorDescription.
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false,bomUDO.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is turned into a failure signal carrying only its message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bomUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otOrderlessProductionTemplate) as API.Documents.OrderlessProductionTemplate.IOrderlessProductionTemplate;
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (bomUDO as UIUDOBean).LoadFromForm(form, true);
                // Unlike the add path, a failed update is also registered with ExceptionHandler as
                // well as signalled.
                if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    var error = bomUDO.ErrorDescription;
                    SetBubbleEvent(false, error);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(error,true);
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
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var currentXOrd = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otOrderlessProductionTemplate) as API.Documents.OrderlessProductionTemplate.IOrderlessProductionTemplate;
                // Clean runs before loading, and LoadFromForm is called here without the true flag
                // used by the add and update paths. There is no catch, so exceptions still
                // propagate once the form is unfrozen.
                currentXOrd.Clean();
                (currentXOrd as UIUDOBean).LoadFromForm(form);

                (currentXOrd as UIUDOBean).LoadToFormAfterLoad(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the bomUDO set by OnFormDataUpdateBefore, so that handler must have run first
            // for the same update.
            try
            {
                (bomUDO as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                // The error is shown, but execution continues to the reload step below.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message,true,ex);
            }
            var form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    (bomUDO as UIUDOBean).LoadToForm(form);
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when "Load" does not exist yet, so the catch adds it as a
                        // short number of size 5 and then sets "1".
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Must match the EnableEvent string exactly, since Equals is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");
        }
    }
}

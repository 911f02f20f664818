/*
 * Keeps SAP Business One form data events for the batch-template form in step with an
 * IBatchTemplate document built by UdoFactoryClass. Each handler freezes the form, copies the form
 * into the document through UIUDOBean, and unfreezes the form in a finally block. The
 * before-handlers block the add, update or delete by passing false and an error text to
 * SetBubbleEvent. Update is split across two calls: OnFormDataUpdateBefore stores the document in
 * the shared udo member, and OnFormDataUpdateAfter writes that same object back to the form, so it
 * depends on the before-handler having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Base;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using CylaLia.ProcessForce.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    partial class BatchTemplateDataEventHanlder : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Builds a new document from the form, then lets LoadToFormBeforeAdd validate and prepare
        /// it; a false result vetoes the add with udo.ErrorDescription, and any exception vetoes it
        /// with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The freeze is paired with the unfreeze in finally, so the form is redrawn even
                // when loading or validation throws.
                form.Freeze(true);
                var udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate);
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent();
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

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Assigns the shared udo rather than a local variable, so OnFormDataUpdateAfter
                // can write this same prepared object back to the form.
                udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate);
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent();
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

        /// <summary>
        /// There is no catch here, so an exception from LoadToForm or the data source calls
        /// propagates to the caller; only the unfreeze is guaranteed.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when the form has no "Load" user data source yet; the catch then
                    // adds it as a short number of size 5 and sets it, so either path leaves it at
                    // "0".
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            finally
            {
                form.Freeze(false);
            }

        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The document is created outside the try, so a failure in the factory is not turned
            // into a veto; on success SetBubbleEvent is never called, and only a failed CanDelete
            // or an exception blocks the delete.
            var udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate);
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Reads the freshly loaded record into a new document and writes it straight back,
                // so the document's LoadToForm decides what the form shows.
                var udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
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

        /// <summary>
        /// Only forms of type "DORBEFEN_BatchTemplate" reach these handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
    }
}

/*
 * Handles SAP Business One data events for the batch template form by running each add, update,
 * delete and load through a batch template UDO built fresh from the form. Each handler gets the
 * UDO from the factory and copies the form's contents into it with LoadFromForm. Add, update and
 * delete then validate it, while after-update and after-load write it back to the form. Failures
 * reach the UI through SetBubbleEvent(false, message). HandleEvent limits all handlers to forms
 * whose FormTypeEx matches the template form type.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using CylaLia.ProcessForce.API.Utils;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    internal partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        /// <summary>
        /// LoadToFormBeforeAdd returning false vetoes the add, and the UDO's ErrorDescription
        /// becomes the message shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while values move between form and UDO. The finally block
                // unfreezes the form even when a step throws.
                form.Freeze(true);
                IBatchTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm((form));
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                    // The add is allowed explicitly only after validation passes.
                    this.SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Uses the same sequence as the add handler, but runs the update-specific check
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IBatchTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                    this.SetBubbleEvent(true);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After an update, the form is refreshed from the UDO and the "Load" user data source is
        /// reset to "0".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // The UDO is created outside the try block, so an exception from the factory here is
            // not turned into a SetBubbleEvent message.
            IBatchTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBatchTemplate) as IBatchTemplate;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // Item throws when the "Load" data source does not exist yet. The catch then
                // creates it as a short number of size 5 set to "0", so later runs take the first
                // branch.
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5).Value = "0";
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // As in the update handler, a factory failure here escapes the catch below.
            IBatchTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBatchTemplate) as IBatchTemplate;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete is the only check before a delete. When it passes, this method makes
                // no SetBubbleEvent call.
                if (!(udo.CanDelete()))
                {
                    this.SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a record is loaded, the UDO reads it from the form and writes it back with
        /// LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IBatchTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals is an ordinal, case-sensitive comparison, so the form type must match
            // exactly.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
        }
    }
}

/*
 * Moves batch template data between the SAP Business One form and a UDO bean around add, update,
 * delete and load. Each handler freezes the form, creates a bean through the factory and copies
 * the form values into it. It then either lets the bean write values back or asks the bean to
 * approve the action, and reports failure through SetBubbleEvent with the bean's or the
 * exception's message. The update pair shares the udo field: the before-handler creates and fills
 * it, and the after-handler writes it back, so the after-handler relies on the before-handler
 * having run first.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        public BatchTemplateDataEventHanlder() : base() { }

        /// <summary>
        /// LoadToFormBeforeAdd both writes the bean's values back to the form and says whether the
        /// add may go ahead. When it returns false, the bean's ErrorDescription becomes the
        /// message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while many fields change. The finally unfreezes the form
                // on every path, including exceptions.
                _form.Freeze(true);
                // Load UDO class
                IBatchTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                // Load data from form to udo bean
                (udo as UIUDOBean).LoadFromForm(_form);
                // Load data to form from udo bean
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(_form))
                    SetBubbleEvent(false, (udo as IUDOBean).ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception from the factory, the casts or the bean becomes a false bubble
                // carrying the exception text.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = businessObjectInfo.CurrentForm;
            try
            {
                // This assigns the shared udo field rather than a local, so OnFormDataUpdateAfter
                // can reuse this same bean.
                _form.Freeze(true);
                // Load UDO class
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                // Load data from form to udo bean
                (udo as UIUDOBean).LoadFromForm(_form);
                // Load data to form from udo bean
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(_form))
                    SetBubbleEvent(false, (udo as IUDOBean).ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = businessObjectInfo.CurrentForm;
            try
            {
                // The bean left by OnFormDataUpdateBefore is reused, not recreated. This handler
                // has no catch, so an exception propagates once the finally has unfrozen the form.
                _form.Freeze(true);
                // Load data to form from udo bean
                (udo as UIUDOBean).LoadToForm(_form);
                try
                {
                    // Item throws when no "Load" user data source exists on the form yet. The
                    // catch then adds it as a short number of size 5 and sets it to "0", so both
                    // paths end with the value "0".
                    _form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    _form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    _form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = businessObjectInfo.CurrentForm;
            // The bean is created before the try, so an exception from the factory is not turned
            // into a bubble message.
            IBatchTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
            try
            {
                _form.Freeze(true);
                // Load data from form to udo bean
                (udo as UIUDOBean).LoadFromForm(_form);
                // SetBubbleEvent is only called when CanDelete refuses or an exception occurs; on
                // approval nothing is set here.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = businessObjectInfo.CurrentForm;
            try
            {
                // Reading the form into a fresh bean and writing it straight back lets the bean
                // apply its own values to the newly loaded form.
                _form.Freeze(true);
                // Load UDO class
                IBatchTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                // Load data from form to udo bean
                (udo as UIUDOBean).LoadFromForm(_form);
                // Load data to form from udo bean
                (udo as UIUDOBean).LoadToForm(_form);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        /// <summary>
        /// Restricts these handlers to the DORBEFEN_BatchTemplate form type; the comparison is exact
        /// and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
        }
    }
}

/*
 * Validates batch template records on a SAP Business One form around add, update, delete and load.
 * HandleEvent limits handling to the one form type. Each handler freezes the form, builds a batch
 * template document through the factory and fills it from the form. It then validates the document
 * or writes it back to the form. Failures go to SetBubbleEvent with a message. The update-before
 * handler keeps its document in the udo field, which the update-after handler reuses, so the two
 * must run in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using CylaLia.ProcessForce.UI.Extensions;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    internal partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        public BatchTemplateDataEventHanlder() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suppresses redraws while fields change, and the finally block always
                // unfreezes, even after an exception.
                form.Freeze(true);
                IBatchTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.private_OBBT) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false when the document rejects the form data, and
                // its ErrorDescription is passed on so the add is blocked.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // This assigns the udo field rather than a local, because OnFormDataUpdateAfter
                // reads it after the update is saved.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.private_OBBT) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// There is no catch here, so an exception from LoadToForm or the data source calls
        /// propagates after the form is unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadToForm(form);
                // Item throws when the "Load" data source is missing, so the catch adds it as a
                // short number of size 5 before setting "0".
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // This is created outside the try, so a factory failure is not turned into a
            // SetBubbleEvent message.
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.private_OBBT) as IBatchTemplate;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // SetBubbleEvent is only called on refusal, so a deletable record leaves the event
                // untouched.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception e)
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
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Reading the loaded values and writing them straight back lets the document
                // refresh any fields it derives from them.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.private_OBBT) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Equals is ordinal and case-sensitive, so only the exact form type string is handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
        }
    }
}

/*
 * Checks and refreshes batch template records on a form as the form's data events fire. Each
 * handler gets a batch template object from the UDO factory and copies the form's values into it.
 * The Before handlers report a result through SetBubbleEvent, and an exception becomes a failure
 * carrying its message. The update path keeps its object in the instance member udo from
 * OnFormDataUpdateBefore to OnFormDataUpdateAfter, so the After handler relies on the Before
 * handler having run first. Each handler freezes the form while it works and unfreezes it in
 * finally.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{

    [EnableEvent("DORBEFEN_BatchTemplate")]
    partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        public BatchTemplateDataEventHanlder()
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // This local udo hides the instance member, so an add does not change the object
                // kept for the update pair.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PF_BatchTemplate) as IBatchTemplate;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // When LoadToFormBeforeAdd returns false, the failure carries the object's own
                // ErrorDescription instead of an exception message.
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // The finally block runs on success, refusal and exception alike, so this handler
                // does not leave the form frozen.
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // There is no var here, so the object is stored in the instance member that
                // OnFormDataUpdateAfter reads once the update completes.
                udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PF_BatchTemplate) as IBatchTemplate;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // This handler has no catch, so an exception from LoadToForm passes to the caller
                // after finally unfreezes the form.
                form.Freeze(true);

                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                // This resets the "Load" user data source to "0". If Item throws because the form
                // has no such source yet, the catch adds it as a short number of size 5 and then
                // sets it.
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
            var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PF_BatchTemplate) as IBatchTemplate;
            try
            {
                form.Freeze(true);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // Only a refusal from CanDelete calls SetBubbleEvent, and an allowed delete makes
                // no SetBubbleEvent call at all.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);


            }
            catch (Exception ex)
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
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A new object reads the freshly loaded record from the form and then writes it
                // back to the form through LoadToForm.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PF_BatchTemplate) as IBatchTemplate;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only forms whose FormTypeEx is exactly "DORBEFEN_BatchTemplate" reach these handlers. The
        /// comparison is case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
        }
    }
}

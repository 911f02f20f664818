/*
 * Runs validation and form refresh for the batch template form around SAP Business One data
 * events. For add, update, delete and load, a batch template object comes from UdoFactoryClass and
 * is filled with LoadFromForm. Its result then either cancels the event with an error text through
 * SetBubbleEvent or is written back to the form. OnFormDataUpdateBefore stores its object in the
 * class-level udo, and OnFormDataUpdateAfter writes that same object back, so the before step must
 * run first. Every handler freezes the form and unfreezes it in a finally block.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    internal partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        /// <summary>
        /// A fresh template is read from the form, and LoadToFormBeforeAdd decides the outcome. If
        /// it returns false, the add is cancelled with the object's ErrorDescription. Any exception
        /// also cancels it, with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Because the matching Freeze(false) sits in finally, the form is unfrozen even
                // when loading or validation throws.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfBatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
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
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // This assigns the class-level udo rather than a local, because
                // OnFormDataUpdateAfter reuses this exact instance.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfBatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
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
        /// There is no catch here, so an exception from LoadToForm or the data source calls reaches
        /// the caller, after the form is unfrozen.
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
                    // If Item throws, the catch adds "Load" as a short number of size 5 and sets
                    // it again. Either way the value ends as 0.
                    form.DataSources.UserDataSources.Item("Load").Value = string.Format("{0}", 0);
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = string.Format("{0}", 0);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The template is created outside the try, so an exception from the factory is not
            // turned into a cancelled event by this handler.
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfBatchTemplate) as IBatchTemplate;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // SetBubbleEvent is called only when CanDelete returns false; a passing check
                // leaves the event untouched.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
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
        /// The form is read into a new template and then written straight back, so the displayed
        /// data is refreshed through the object after each load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfBatchTemplate) as IBatchTemplate;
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
        /// Restricts this handler to forms whose FormTypeEx is "DORBEFEN_BatchTemplate".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        => businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
    }
}

/*
 * Validates and synchronizes batch template documents on the "DORBEFEN_BatchTemplate" form around
 * add, update, delete and load. Each handler freezes the form, creates a document object of type
 * DORBEFEN_OBatchTemplate through the factory and copies the form's data into it. The object's
 * checks then decide whether the bubble event goes on; if not, the handler passes on the object's
 * ErrorDescription or the exception message. Update is split in two: OnFormDataUpdateBefore stores
 * its document in the shared member udo, and OnFormDataUpdateAfter reuses that object, so the
 * after handler depends on the before handler having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using IBatchTemplate = CylaLia.ProcessForce.API.Documents.BatchTemplate.IBatchTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    internal partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var background = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraw while the form is read and written. The finally block
                // releases it even when the checks throw.
                background.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBatchTemplate) as IBatchTemplate;
               (udo as UIUDOBean).LoadFromForm(background);
                // When LoadToFormBeforeAdd returns false, bubbling is set to false so the add is
                // cancelled, with udo.ErrorDescription as the message.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(background)) SetBubbleEvent(false, udo.ErrorDescription);
                else SetBubbleEvent();
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                background.Freeze(false);
            }
            
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var background = businessObjectInfo.CurrentForm;
            try
            {
                background.Freeze(true);
                // There is no var here, so this assigns the class member udo, which
                // OnFormDataUpdateAfter later writes back to the form.
                udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(background);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(background)) SetBubbleEvent(false, udo.ErrorDescription);
                else SetBubbleEvent();
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                background.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var background = businessObjectInfo.CurrentForm;
            try
            {
                // This try has no catch, so an exception from LoadToForm propagates to the caller
                // after the form is unfrozen.
                background.Freeze(true);
                (udo as UIUDOBean).LoadToForm(background);

                try
                {
                    // Sets the user data source "Load" to "0". If Item throws because the source
                    // does not exist yet, the catch adds it as a short number of length 5 and then
                    // sets it.
                    background.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    background.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    background.DataSources.UserDataSources.Item("Load").Value = "0";

                }
            }
            finally
            {
                background.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var background = businessObjectInfo.CurrentForm;
            var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBatchTemplate) as IBatchTemplate;
            try
            {
                background.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(background);
                // Bubbling is set only when CanDelete fails. When it succeeds, the handler leaves
                // the event as it is.
                if (!udo.CanDelete())SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                background.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var background = businessObjectInfo.CurrentForm;
            try
            {
                background.Freeze(true);
                // A fresh object is filled from the form and written straight back, so the form
                // receives whatever LoadToForm produces from the just-loaded values.
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(background);
                (udo as UIUDOBean).LoadToForm(background);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                background.Freeze(false);
            }
           
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_BatchTemplate" reach these handlers. The match is exact
            // and case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
        }
    }
}

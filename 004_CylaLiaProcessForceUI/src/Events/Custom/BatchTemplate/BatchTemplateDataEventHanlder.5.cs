/*
 * Validates and refreshes batch template forms of type "DORBEFEN_BatchTemplate" around add,
 * update, delete and load. Each handler freezes the form, builds a batch template document from
 * the form's current data, runs a check or reload step on it, and unfreezes the form in a finally
 * block. A failed check or a thrown exception cancels the pending action through
 * SetBubbleEvent(false, message). The update handlers share the udo field: OnFormDataUpdateBefore
 * fills it, and OnFormDataUpdateAfter reuses that same document.
 */
#region

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using SAPbouiCOM;
using PFFactory = CylaLia.ProcessForce.API.Core.Factory;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    internal partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        public BatchTemplateDataEventHanlder()
        {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd reports failure, passing the document's
        /// ErrorDescription as the message; otherwise the add goes ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var uiApplicationForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while it is read and rewritten, and the
                // finally block unfreezes it even after an exception.
                uiApplicationForm.Freeze(true);

                // A new document is created on every call with an empty string key, so no state
                // carries over between adds.
                var UDO = PFFactory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                (UDO as UIUDOBean).LoadFromForm(uiApplicationForm);
                if (!(UDO as UIUDOBean).LoadToFormBeforeAdd(uiApplicationForm))
                {
                    SetBubbleEvent(false, UDO.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent();
                }
            }
            catch (System.Exception e)
            {
                // Any exception, including one thrown by the cast or load steps, cancels the add
                // with the exception text.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                uiApplicationForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var uiApplicationForm = businessObjectInfo.CurrentForm;
            try
            {
                uiApplicationForm.Freeze(true);

                // Kept in the udo field rather than a local, so OnFormDataUpdateAfter can write
                // this same document back to the form.
                udo = PFFactory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(uiApplicationForm);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(uiApplicationForm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
                else
                {
                    SetBubbleEvent();
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                uiApplicationForm.Freeze(false);
            }
        }

        /// <summary>
        /// Relies on OnFormDataUpdateBefore having set udo. There is no catch here, so an exception
        /// propagates after the form is unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var uiApplicationForm = businessObjectInfo.CurrentForm;
            try
            {
                uiApplicationForm.Freeze(true);

                (udo as UIUDOBean).LoadToForm(uiApplicationForm);

                // Resets the "Load" user data source to "0". If it does not exist yet, Item
                // throws, and the catch adds it as a short number of size 5 before setting it.
                try
                {
                    uiApplicationForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    uiApplicationForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    uiApplicationForm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            finally
            {
                uiApplicationForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var uiApplicationForm = businessObjectInfo.CurrentForm;
            var UDO = PFFactory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
            try
            {
                uiApplicationForm.Freeze(true);
                (UDO as UIUDOBean).LoadFromForm(uiApplicationForm);
                // The delete is cancelled only when CanDelete returns false; otherwise
                // SetBubbleEvent is not called at all.
                if (!UDO.CanDelete())
                { SetBubbleEvent(false, UDO.ErrorDescription); }
            }
            catch (System.Exception ex)
            { SetBubbleEvent(false, ex.Message); }
            finally
            { uiApplicationForm.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var uiApplicationForm = businessObjectInfo.CurrentForm;
            try
            {
                uiApplicationForm.Freeze(true);

                // Reading the form into a document and writing it straight back refreshes the form
                // from the document's view of the loaded record.
                var UDO = PFFactory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                (UDO as UIUDOBean).LoadFromForm(uiApplicationForm);
                (UDO as UIUDOBean).LoadToForm(uiApplicationForm);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                uiApplicationForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Ordinal, case-sensitive match, so only forms of exactly this type reach the handlers
            // above.
            return (businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate"));
        }
    }
}

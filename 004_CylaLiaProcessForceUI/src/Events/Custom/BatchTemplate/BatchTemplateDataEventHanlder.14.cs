/*
 * Handles SAP Business One data events for the DORBEFEN_BatchTemplate form by moving the form's
 * data through a batch template document object. Before add and update, a document is loaded from
 * the form, and its before-add or before-update pass decides through SetBubbleEvent whether the
 * action goes ahead. Before delete, CanDelete makes that decision. The update-before handler
 * stores its document in the shared udo, and the update-after handler reads that udo to refill the
 * form, so those two handlers must run in that order. Every handler freezes the form while it
 * works and unfreezes it in finally.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using CylaLia.ProcessForce.UI.Events.Extensions;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        public BatchTemplateDataEventHanlder()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes it.
                // The finally block releases the freeze even when an exception is thrown.
                form.Freeze(true);

                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                    ((UIUDOBean)udo).LoadFromForm(form);

                    // A false result cancels the add and shows the document's ErrorDescription. A
                    // true result lets the add go through.
                    if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                    else
                        SetBubbleEvent(true);
                   
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, and the exception message is shown.
                SetBubbleEvent(false, ex.Message);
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

                    // This assigns the shared udo rather than a local variable, so
                    // OnFormDataUpdateAfter works with this same document once the update has
                    // happened.
                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                    ((UIUDOBean)udo).LoadFromForm(form);

                    if (!((UIUDOBean)udo).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                ((UIUDOBean)udo).LoadToForm(form);
                try
                {
                    // Item throws when the form has no "Load" user data source. The catch then
                    // adds it as a short number of size 5 and sets it to "0", so the value ends up
                    // "0" either way.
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
            try
            {
                form.Freeze(true);
                ((UIUDOBean)udo).LoadFromForm(form);
                // Only a failed CanDelete cancels the delete. Otherwise the bubble state is left
                // as it was.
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // The loaded record makes a round trip through a new document: it is read from the
                // form, then written back to it.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                ((UIUDOBean)udo).LoadFromForm(form);
                ((UIUDOBean)udo).LoadToForm(form);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits these handlers to forms whose FormTypeEx is exactly "DORBEFEN_BatchTemplate",
            // the same type named in EnableEvent. The comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
        }
    }
}

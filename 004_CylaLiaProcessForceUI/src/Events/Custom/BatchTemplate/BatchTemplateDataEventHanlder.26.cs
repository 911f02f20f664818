/*
 * Drives the batch template form's data events through an IBatchTemplate document from
 * UdoFactoryClass, which is used as a UIUDOBean to read the form with LoadFromForm and write it
 * back with LoadToForm. Before add and update, the document prepares and checks the form, and the
 * event is let through with SetBubbleEvent(true) or cancelled with SetBubbleEvent(false, message)
 * carrying the document's ErrorDescription or the exception text. Update is split across two
 * events: OnFormDataUpdateBefore stores the document in the udo field, and OnFormDataUpdateAfter
 * writes that same document back and resets the "Load" user data source to 0. Every handler
 * freezes the form and unfreezes it in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    internal partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        public BatchTemplateDataEventHanlder()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_BatchTemplate) as IBatchTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd both prepares and validates; on false, the two-argument
                // SetBubbleEvent cancels the add and passes the document's ErrorDescription with
                // it.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, (udo as API.Core.IUDOBean).ErrorDescription);
                }
                else
                    SetBubbleEvent(true);
            }
            catch (Exception Ex)
            {
                // Any exception, including a null document from a failed cast, cancels the add and
                // passes the exception message.
                SetBubbleEvent(false, Ex.Message);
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
                // Stored in the udo field rather than a local variable, so OnFormDataUpdateAfter
                // can write back the same document after the save.
                udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_BatchTemplate) as IBatchTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, (udo as API.Core.IUDOBean).ErrorDescription);
                }
                else
                    SetBubbleEvent(true);
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Must follow OnFormDataUpdateBefore on this instance, because it relies on the udo field
        /// set there; there is no catch here, so an exception passes to the caller after the form
        /// is unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (udo as API.Core.UIUDOBean).LoadToForm(form);
                try
                {
                    // Setting the value throws when "Load" does not exist yet; the catch then
                    // creates it as a short number of size 5 and sets it to 0.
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
            var form = businessObjectInfo.CurrentForm;
            // The document is created before the try block, so an exception from the factory is
            // not caught by this handler.
            var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_BatchTemplate) as IBatchTemplate;
            try
            {
                form.Freeze(true);
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // A false CanDelete result cancels the delete with the document's reason; success
                // leaves the bubble flag unchanged.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, (udo as API.Core.IUDOBean).ErrorDescription);
                }
            }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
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
                // Round-trips the loaded record through the document, so values set by LoadToForm
                // appear on the form; a failure is passed on through SetBubbleEvent(false,
                // message).
                var uDO = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_BatchTemplate) as IBatchTemplate;
                (uDO as API.Core.UIUDOBean).LoadFromForm(form);
                (uDO as API.Core.UIUDOBean).LoadToForm(form);
        }
            catch (Exception Ex)
            {
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Only forms of type DORBEFEN_BatchTemplate reach these handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, and it throws if FormTypeEx is null.
            return (businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate"));
        }
    }
}

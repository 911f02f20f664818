/*
 * Handles data events for SerialTemplate forms in the SAP Business One UI; HandleEvent admits only
 * forms of type DORBEFEN_SerialTemplate. Each handler freezes the form while it works, rebuilds a
 * SerialTemplate document object from the form's fields, and unfreezes the form in a finally
 * block. Before add, update and delete, a failed check or an exception calls SetBubbleEvent(false,
 * message) to cancel the action and pass on the message. OnFormDataUpdateBefore stores its
 * document in the shared udo member, and OnFormDataUpdateAfter reads it back, so the before step
 * must run first on the same handler.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_SerialTemplate")]
    partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler() : base() { }

        /// <summary>
        /// Builds a fresh document from the active form and lets LoadToFormBeforeAdd decide whether
        /// the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Document_SerialTemplate) as API.Documents.SerialTemplate.ISerialTemplate;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    // A false result cancels the add with the document's ErrorDescription; a true
                    // result lets the add continue.
                    if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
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
                    // Unfreezing in finally means the form is released even when loading or
                    // validation throws.
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Works like the add check but reads the form from businessObjectInfo rather than the
        /// active form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Assigns the shared udo rather than a local, so the validated object is still
                    // there when OnFormDataUpdateAfter runs.
                    udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Document_SerialTemplate) as API.Documents.SerialTemplate.ISerialTemplate;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the object kept by OnFormDataUpdateBefore back onto the form; if no update-before
        /// ran first, udo may be unset.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (udo as API.Core.UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Sets the form's "Load" user data source to "1", creating the data source
                        // on first use.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        // Reaching here means reading "Load" threw, so it is added as a short
                        // number of length 5 and then set.
                        form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The document is created outside the inner try, so a failure in CreateDocument is not
        /// turned into a cancelled event.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Document_SerialTemplate) as API.Documents.SerialTemplate.ISerialTemplate;
                try
                {
                    form.Freeze(true);
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    // Only a failed CanDelete cancels the delete; on success the handler makes no
                    // SetBubbleEvent call.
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the form's values go through the document object and are written
        /// back, so the object's LoadToForm decides what the form shows.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Document_SerialTemplate) as API.Documents.SerialTemplate.ISerialTemplate;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as API.Core.UIUDOBean).LoadToForm(form);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_SerialTemplate reach the handlers above.
                bool result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");

                return result;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}

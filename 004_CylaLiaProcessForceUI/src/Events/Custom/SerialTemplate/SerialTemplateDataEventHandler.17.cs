/*
 * Validates and refreshes serial template forms around their add, update, delete and load data
 * events. Each handler freezes the form, builds a serial template document from the factory, and
 * loads it from the form. Depending on the event, it then validates the document, checks whether
 * it can be deleted, or writes it back to the form. Failures cancel the event through
 * SetBubbleEvent with an error text, and the form is unfrozen in a finally block. Update-before
 * stores its document in the shared udo field, and update-after reads that field, so update-after
 * must run after update-before.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    internal partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        [Log(AttributeExclude = true)]
        public SerialTemplateDataEventHandler() : base() { }

        #region Event hanlders

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form comes from the application's active form, not from
                // businessObjectInfo.CurrentForm as in the update handlers.
                var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // This local udo hides the shared field, so the document built for an add is
                    // not kept for any later handler.
                    ISerialTemplate udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Document.SerialTemplate) as ISerialTemplate;
                    ((udo as API.Core.UIUDOBean)).LoadFromForm(form);
                    // If LoadToFormBeforeAdd returns false, the add is cancelled with the
                    // document's ErrorDescription; if it returns true, the event is allowed to
                    // continue.
                    if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, (udo as API.Core.IUDOBean).ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception exc)
                {
                    // Any exception from the factory, the load or the validation cancels the add
                    // with the exception message instead of propagating.
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form usable even when validation fails or
                    // throws.
                    form.Freeze(false);
                }
            }
            catch { throw; }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing is done after a successful add.
            try { }
            catch { throw; }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Assigns the shared udo field rather than a local, so OnFormDataUpdateAfter
                    // can write this same document back to the form.
                    udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Document.SerialTemplate) as ISerialTemplate;

                    ((udo as API.Core.UIUDOBean)).LoadFromForm(form);
                    if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, (udo as API.Core.IUDOBean).ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch { throw; }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Depends on udo set by OnFormDataUpdateBefore; if it is null, this call
                    // throws and, with no inner catch, the exception propagates after the form is
                    // unfrozen.
                    form.Freeze(true);
                    (udo as API.Core.UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Item("Load") throws when the user data source does not exist yet. The
                        // catch then adds it as a short number of size 5 and sets it, so the first
                        // update creates it and later updates only set it.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch { throw; }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try and before freezing, so a factory
                // failure is rethrown rather than turned into a cancelled delete.
                ISerialTemplate udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Document.SerialTemplate) as ISerialTemplate;
                try
                {
                    form.Freeze(true);
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    // The bubble event is only changed when deletion is refused; otherwise the
                    // delete continues untouched.
                    if (!(udo as API.Core.IUDOBean).CanDelete())
                        SetBubbleEvent(false, (udo as CylaLia.ProcessForce.API.Core.IUDOBean).ErrorDescription);
                }
                catch (Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch { throw; }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // On load, the document is filled from the form and written straight back with
                    // no validation step; exceptions are reported through SetBubbleEvent.
                    ISerialTemplate _udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Document.SerialTemplate) as ISerialTemplate;

                    (_udo as API.Core.UIUDOBean).LoadFromForm(form);
                    (_udo as API.Core.UIUDOBean).LoadToForm(form);

                }
                catch (Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch { throw; }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type "DORBEFEN_SerialTemplate" are handled; the
                // comparison is case-sensitive.
                bool result = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
                // Returning false means none of the handlers above run for that event.
                return result;
            }
            catch { throw; }
        }
        #endregion

    }
}

/*
 * Validates and syncs serial template documents when forms of type DORBEFEN_SerialTemplate are
 * added, updated, deleted or loaded. Each handler takes a form, freezes it, builds a serial
 * template document from the factory, copies form data into it, and then either checks it or
 * writes it back to the form. A failed check or a caught exception cancels the event through
 * SetBubbleEvent with a message. The document created in OnFormDataUpdateBefore is kept on the
 * instance and reused by OnFormDataUpdateAfter, so those two must run in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    internal partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before an add is committed. If LoadToFormBeforeAdd reports failure, the add is
        /// cancelled with the document's ErrorDescription. Otherwise the event is allowed to
        /// continue.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    // Freezing stops the form from redrawing while its fields are read and
                    // rewritten. The matching unfreeze is in the finally block, so the form is
                    // thawed even when an exception is caught.
                    form.Freeze(true);

                    ISerialTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;

                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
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
                // The bare throw rethrows the exception unchanged and keeps its original stack
                // trace.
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    // This assigns the instance-level udo rather than a new local. That lets
                    // OnFormDataUpdateAfter write back this same document after the update.
                    udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;

                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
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
        /// This handler uses the udo left by OnFormDataUpdateBefore and does not create a new one.
        /// It catches nothing except on the Load flag, so errors propagate instead of cancelling
        /// the event.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    (udo as UIUDOBean).LoadToForm(form);

                    // Item throws when the "Load" user data source does not exist yet. The catch
                    // then creates it as a short number of size 5 and sets it, so the flag ends up
                    // "1" on both the first update and later ones.
                    try
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                // The document is created outside the inner try, so a factory failure propagates
                // instead of cancelling the delete.
                ISerialTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;

                try
                {
                    form.Freeze(true);

                    (udo as UIUDOBean).LoadFromForm(form);

                    // A failed CanDelete cancels the delete with the document's message. When
                    // CanDelete succeeds, SetBubbleEvent is not called and the event keeps its
                    // default outcome.
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);

                    // Reading the loaded form into a fresh document and writing it straight back
                    // lets LoadToForm refresh the form from the newly loaded record.
                    ISerialTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;

                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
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
                // Equals is a case-sensitive ordinal match, so only the exact form type string is
                // handled. A null FormTypeEx would throw and be rethrown.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}

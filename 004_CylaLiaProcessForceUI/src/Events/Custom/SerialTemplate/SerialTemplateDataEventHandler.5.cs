/*
 * Validates and refreshes serial template records on the form whose type is
 * "DORBEFEN_SerialTemplate", hooking the add, update, delete and load data events. Each handler
 * freezes the form, builds an empty serial template document through UdoFactoryClass, fills it
 * from the form and then validates it or writes it back. A validation failure or exception cancels
 * the event through SetBubbleEvent(false, message). The update handlers share the udo member:
 * OnFormDataUpdateBefore stores the document there and OnFormDataUpdateAfter writes it back, so
 * the after event relies on the before event having run first.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.SerialTemplate;
    using SAPbouiCOM;
    using System;

    [EnableEvent("DORBEFEN_SerialTemplate")]
    internal partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Runs before an add is saved; the form's values are loaded into a fresh document, which
        /// decides whether the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is taken from the application's active form, not from
                // businessObjectInfo.CurrentForm as the update handlers do.
                Form fp = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops redraws while values move between form and document; the
                    // finally block unfreezes it even after the early return or an exception.
                    fp.Freeze(true);
                    ISerialTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otSerialTemplate) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(fp);
                    // A false result rejects the add, and the document's ErrorDescription becomes
                    // the message shown with the cancelled event.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(fp))
                    {
                        this.SetBubbleEvent(false, udo.ErrorDescription); return;
                    };
                    SetBubbleEvent(true);
                }
                catch (Exception e)
                {
                    // Any exception while loading or validating cancels the add with its message
                    // instead of propagating.
                    this.SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    fp.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form fp = businessObjectInfo.CurrentForm;
                try
                {
                    fp.Freeze(true);
                    // The document goes into the udo member rather than a local, so
                    // OnFormDataUpdateAfter can write back this same validated instance.
                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otSerialTemplate) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(fp);
                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(fp))
                    {
                        this.SetBubbleEvent(false, udo.ErrorDescription); return;
                    };
                    SetBubbleEvent(true);
                }
                catch (Exception e)
                {
                    this.SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    fp.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the document kept by OnFormDataUpdateBefore back to the saved form, then sets the
        /// "Load" user data source to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form fp = businessObjectInfo.CurrentForm;
                try
                {
                    fp.Freeze(true);
                    (udo as UIUDOBean).LoadToForm(fp);
                    // Item throws while the "Load" data source doesn't exist yet; the catch adds
                    // it as a short number of length 5 and sets it, so later updates reach the
                    // first branch.
                    try
                    {
                        // "force" loading
                        fp.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        fp.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        fp.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
                finally
                {
                    fp.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels the delete when CanDelete on the form's current data returns false or any step
        /// throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form fp = ConnectionHolder.Application.Forms.ActiveForm;
                ISerialTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otSerialTemplate) as ISerialTemplate;
                try
                {
                    fp.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(fp);
                    if (!udo.CanDelete()) { this.SetBubbleEvent(false, udo.ErrorDescription); return; };
                }
                catch (Exception e)
                {
                    this.SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    fp.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, its values are read into a new document and written straight back
        /// to the same form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form fp = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    fp.Freeze(true);
                    ISerialTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otSerialTemplate) as ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(fp);
                    (udo as UIUDOBean).LoadToForm(fp);
                }
                catch (Exception e)
                {
                    this.SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    fp.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events whose FormTypeEx exactly matches the id in the EnableEvent attribute are
        /// handled; string.Equals here is case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}

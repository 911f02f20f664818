/*
 * Handles form data events for the DORBEFEN_SerialTemplate form by handing each one to a serial
 * template object built by the UDO factory. Before add, update and delete, the form's values are
 * read into a fresh object, and its checks decide through SetBubbleEvent whether the operation
 * goes ahead; on refusal the error text is passed along. The object built before an update is
 * stored in the class-level udo and reused after the update, so the after-update handler relies on
 * the before-update handler having run first. Each handler freezes the form while it works and
 * unfreezes it in finally.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using SAPbouiCOM;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler()
            : base()
        {
        }

        #region Form Event

        /// <summary>
        /// Takes the application's active form rather than businessObjectInfo.CurrentForm, which
        /// the update handlers use.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;


            try
            {
                form.Freeze(true);
                ISerialTemplate udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.SerialTemplate) as ISerialTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // LoadFromForm must run first so the check sees the values on screen; a false
                // result cancels the add and passes on the object's ErrorDescription.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                // Any exception while building or checking the object also cancels the add and
                // reports its message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen after a failed check or
                // an exception.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        { }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Assigns the shared field rather than a local, so OnFormDataUpdateAfter writes
                // back through this same object.
                udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.SerialTemplate) as ISerialTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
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
                // There is no catch here, so an exception propagates to the caller once the form
                // has been unfrozen.
                form.Freeze(true);

                (udo as API.Core.UIUDOBean).LoadToForm(form);
                try
                {
                    // Sets the "Load" user data source to "1". If Item throws because the source
                    // is absent, the catch adds it as a short number of size 5 and then sets it.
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            ISerialTemplate udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.SerialTemplate) as ISerialTemplate;
            try
            {
                form.Freeze(true);
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, SetBubbleEvent is not called, so the delete goes on
                // with the bubble state unchanged.
                if (!(udo as API.Core.UIUDOBean).CanDelete())
                {
                    SetBubbleEvent(false, (udo as API.Core.UIUDOBean).ErrorDescription);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // After a record loads, the form is read into a fresh object and at once written
                // back to the form through LoadToForm.
                ISerialTemplate udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.SerialTemplate) as ISerialTemplate;
                ((udo as API.Core.UIUDOBean)).LoadFromForm(form);
                
                ((udo as API.Core.UIUDOBean)).LoadToForm(form);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion Form Event

        #region Handle Events

        /// <summary>
        /// Answers only for the form type DORBEFEN_SerialTemplate; data events of every other form are
        /// passed over.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
        }

        #endregion
    }
}

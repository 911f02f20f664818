/*
 * Handles data events for the DORBEFEN_SerialTemplate form through a serial-template UDO. Before
 * an add or update, the UDO is read from the form, and its LoadToFormBeforeAdd or
 * LoadToFormBeforeUpdate result decides whether the operation proceeds; a refusal carries the
 * UDO's ErrorDescription. Before a delete, CanDelete decides in the same way. After a load, the
 * UDO is read from the form and written back. An update spans two calls sharing the udo field, and
 * its after step sets the user data source Load to 1 for the item handler. Each step freezes the
 * form and unfreezes it in finally.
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
    internal class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Set by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter on the same instance, so
        /// the after step needs the before step to have run first.
        /// </summary>
        private ISerialTemplate udo;

        public SerialTemplateDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tmpForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                tmpForm.Freeze(true);

                // This is a local variable, not the field, so an add never replaces the UDO kept
                // for the update pair.
                ISerialTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_SerialTmpl) as ISerialTemplate;
                udo.LoadFromForm(tmpForm);

                // A false result cancels the add and shows the UDO's ErrorDescription. A true
                // result lets the add continue.
                if (!udo.LoadToFormBeforeAdd(tmpForm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
                }

                SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                tmpForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tmpForm = businessObjectInfo.CurrentForm;

            try
            {
                tmpForm.Freeze(true);

                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_SerialTmpl) as ISerialTemplate;
                udo.LoadFromForm(tmpForm);

                // Same gate as for add, but using the update check.
                if (!udo.LoadToFormBeforeUpdate(tmpForm))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
                }

                SetBubbleEvent(true);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                tmpForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tmpForm = businessObjectInfo.CurrentForm;

            try
            {
                tmpForm.Freeze(true);

                // Writes the UDO stored before the update back onto the form once the update has
                // gone through.
                udo.LoadToForm(tmpForm);

                try
                {
                    // Sets the counter that OnMatrixLoadBefore in SerialTemplateEventHandler
                    // reads. With the value 1, the next matrix load on this form is blocked once
                    // and the counter drops to 0.
                    tmpForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    // Item throws when the form has no Load data source yet. In that case the
                    // source is created as a short number of size 5 and then set.
                    tmpForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    tmpForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                tmpForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tmpForm = ConnectionHolder.Application.Forms.ActiveForm;
            ISerialTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_SerialTmpl) as ISerialTemplate;

            try
            {
                tmpForm.Freeze(true);

                udo.LoadFromForm(tmpForm);

                // When CanDelete is false, the delete is cancelled with the UDO's message.
                // Otherwise the bubble flag is left unchanged.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                tmpForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tmpForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                tmpForm.Freeze(true);

                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_SerialTmpl) as ISerialTemplate;

                udo.LoadFromForm(tmpForm);
                udo.LoadToForm(tmpForm);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                tmpForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
        }
    }
}

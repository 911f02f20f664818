/*
 * Validates and refreshes serial template records on forms of type DORBEFEN_SerialTemplate around
 * add, update, delete and load. Each handler freezes the form, builds a serial template object
 * from the factory, reads the form into it, and then either validates it or writes it back. The
 * form is unfrozen again in a finally block. A validation failure or exception cancels the action
 * through SetBubbleEvent, using the object's error text or the exception message. The
 * update-before handler keeps its object in the udo member, which the update-after handler then
 * writes back to the form, so the two must run in that order.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.UDOObjects;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using CylaLia.Core.UI.Attributes;
using SapBo.PostSharp.Extension.Logging;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        #region Constructors

        public SerialTemplateDataEventHandler() : base() { }

        #endregion

        #region Events

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Add and delete take the application's active form rather than
            // businessObjectInfo.CurrentForm, as the update handlers do.
            Form f = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Freezing stops the form redrawing while it is read and written, and the finally
                // block unfreezes it even when loading throws.
                f.Freeze(true);
                ISerialTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;
                ((udo as UIUDOBean)).LoadFromForm(f);
                // If LoadToFormBeforeAdd returns false, the add is cancelled with the object's
                // error description; if it returns true, the add proceeds.
                if (!((udo as UIUDOBean)).LoadToFormBeforeAdd(f))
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
                f.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form f = businessObjectInfo.CurrentForm;
            try
            {
                f.Freeze(true);
                // This assigns the shared udo member, not a local variable, so that
                // OnFormDataUpdateAfter reuses this loaded object.
                udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;
                ((udo as UIUDOBean)).LoadFromForm(f);
                if (!((udo as UIUDOBean)).LoadToFormBeforeUpdate(f))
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
                f.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form f = businessObjectInfo.CurrentForm;
            try
            {
                f.Freeze(true);
                (udo as UIUDOBean).LoadToForm(f);
                try
                {
                    // Sets the user data source Load to "1". If Item throws, for example when the
                    // source does not exist yet, it is added as a short number of length 5 and
                    // then set.
                    f.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    f.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    f.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            }
            finally
            {
                f.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form f = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            // The object is created before the try, so an exception from the factory here is not
            // turned into a cancelled event.
            ISerialTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;
            try
            {
                f.Freeze(true);
                ((udo as UIUDOBean)).LoadFromForm(f);
                // Only a failed CanDelete cancels the delete; otherwise the bubble setting is left
                // untouched.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                f.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form f = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                f.Freeze(true);
                // Reading the form into the object and writing it straight back passes the loaded
                // record through the object's load logic.
                ISerialTemplate udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialTemplate) as ISerialTemplate;
                ((udo as UIUDOBean)).LoadFromForm(f);
                ((udo as UIUDOBean)).LoadToForm(f);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                f.Freeze(false);
            }
        }

        #endregion

        #region EventsHandlers

        [LogAttribute(LogLevel = LogLevel.Extreme)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_SerialTemplate are routed to this handler.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
        }

        #endregion
    }
}

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API.Core.Factory;

    using PostSharp.Patterns.Diagnostics;

    using SAPbouiCOM;

    /// <summary>
    /// Enables a data event that handles serial number templates.
    /// </summary>
    [EnableEvent("DORBEFEN_SerialTemplate")]
    internal partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        #region Public Methods and Operators

        /// <summary>
        /// Called upon event that took place before adding a Business Object.
        /// </summary>
        /// <param name="businessObjectInfo">
        /// Business object info.
        /// </param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reads the active form rather than businessObjectInfo.CurrentForm. This assumes the
            // template form is in front when the event fires.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                ISerialTemplate udo =
                    (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialNumberTemplate)) as
                    ISerialTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returning false vetoes the add and shows the bean's
                // ErrorDescription. Any exception below vetoes it with the exception message
                // instead.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, ((IUDOBean)udo).ErrorDescription);
                }
                else
                {
                    // Explicitly lets the add proceed. Without this call, the bubble state could
                    // keep a value set by an earlier event.
                    SetBubbleEvent();
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Runs even after a veto, so the form is never left frozen.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Called upon event that took place after to adding a Business Object.
        /// </summary>
        /// <param name="businessObjectInfo">
        /// Business object info.
        /// </param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Called upon event that took place after loading Business object.
        /// </summary>
        /// <param name="businessObjectInfo">
        /// Business object info.
        /// </param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    ISerialTemplate udo =
                        (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialNumberTemplate)) as
                        ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception e)
                {
                    // A veto after loading has no save to block; it only surfaces the message.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Called upon event that took place before updating a Business Object.
        /// </summary>
        /// <param name="businessObjectInfo">
        /// Business object info.
        /// </param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Assigns the class field rather than a local, so the bean built here from the
                    // form is the one OnFormDataUpdateAfter writes back. An update-after event
                    // depends on this update-before event having run first for the same handler.
                    udo =
                        (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialNumberTemplate)) as
                        ISerialTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, ((IUDOBean)udo).ErrorDescription);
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
                    form.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Called upon event that took place after updating a Business Object.	
        /// </summary>
        /// <param name="businessObjectInfo">
        /// Business object info.
        /// </param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the before-events, failures here are not turned into a vetoed bubble event.
            // There is no catch around the inner block, so exceptions propagate to the caller.
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Writing "1" to the "Load" user data source marks the form as reloaded.
                        // Item throws when the source does not exist yet, and the catch below then
                        // creates it.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        // Created only on first use. The type is a short number of size 5, so the
                        // value "1" fits.
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Called upon event that took place before deleting a Business Object.
        /// </summary>
        /// <param name="businessObjectInfo">
        /// Business object info.
        /// </param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            // The bean is created outside the try, so a failure in the factory call propagates
            // instead of vetoing the delete.
            ISerialTemplate udo =
                (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SerialNumberTemplate)) as
                ISerialTemplate;
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // Only a failed CanDelete check blocks the delete. SetBubbleEvent is not called
                // when the check passes.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Method for handling the event.
        /// </summary>
        /// <param name="businessObjectInfo">
        /// Business object info.
        /// </param>
        /// <returns>
        /// True if the event comes from the serial template form.
        /// </returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive. It must match the form type given in
            // EnableEvent on this class.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
        }

        #endregion
    }
}

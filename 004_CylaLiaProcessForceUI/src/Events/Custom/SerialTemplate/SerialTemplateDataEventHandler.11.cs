/*
 * Validates and refreshes Serial Template forms around SAP Business One data events. Before add,
 * update and delete, it builds a Serial Template document through the factory, fills it from the
 * form and lets it decide whether the operation may go ahead. Refusals go through SetBubbleEvent
 * with the object's error text or the exception message. After a load, the object is read from the
 * form and written back to it; after an update, the object kept from the before-update step is
 * written back. Each handler freezes the form while it runs and unfreezes it in a finally block,
 * and HandleEvent limits all of this to one form type.
 */
using System;

using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.Core;
using CylaLia.Core.Logging;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    internal partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler()
        {
        }

        /// <summary>
        /// Reads the form into a fresh document object, then LoadToFormBeforeAdd checks it and may
        /// write back to the form. A false result stops the add with the object's error
        /// description; otherwise SetBubbleEvent() with no arguments lets it continue.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing suppresses redraws while the object reads and writes form items,
                    // and the finally block unfreezes the form even on the early returns below.
                    form.Freeze(true);

                    CylaLia.ProcessForce.API.Documents.SerialTemplate.ISerialTemplate udo = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_SerialTemplate) as CylaLia.ProcessForce.API.Documents.SerialTemplate.ISerialTemplate;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent();
                }
                catch (Exception ex)
                {
                    // Exceptions inside the inner try become a refused event carrying the message
                    // instead of propagating. Only failures outside it, such as fetching the
                    // active form, reach the outer rethrow.
                    SetBubbleEvent(false, ex.Message);
                    return;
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

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) { }

        /// <summary>
        /// Unlike the add handler, this takes the form from the event info. It stores the document
        /// in the udo field rather than a local, because OnFormDataUpdateAfter reuses that same
        /// object.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm;
            try
            {
                activeForm = businessObjectInfo.CurrentForm;
                try
                {
                    activeForm.Freeze(true);

                    udo = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_SerialTemplate) as CylaLia.ProcessForce.API.Documents.SerialTemplate.ISerialTemplate;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(activeForm);
                    if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(activeForm))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent();
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    return;
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Relies on OnFormDataUpdateBefore having run first for this update, since it writes the
        /// stored udo back to the form without rebuilding it. There is no catch here that refuses
        /// the event, so exceptions go to the caller.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm;
            try
            {
                activeForm = businessObjectInfo.CurrentForm;
                try
                {
                    activeForm.Freeze(true);

                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(activeForm);    
                    
                    // The Load user data source may not exist on the form yet. If reading it
                    // throws, it is created as a short number of size 5 and then set, so in both
                    // paths it ends up holding 1.
                    try
                    {
                        activeForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        activeForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        activeForm.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only CanDelete decides the outcome here. When it returns false the event is refused with
        /// its error description; when it returns true, no SetBubbleEvent call is made. The
        /// document is created before the inner try, so a factory failure is rethrown rather than
        /// reported.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm;
            try
            {
                activeForm = Connection.ConnectionHolder.Application.Forms.ActiveForm;
                CylaLia.ProcessForce.API.Documents.SerialTemplate.ISerialTemplate udo = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_SerialTemplate) as CylaLia.ProcessForce.API.Documents.SerialTemplate.ISerialTemplate;
                try
                {
                    activeForm.Freeze(true);

                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(activeForm);
                    if (!(udo).CanDelete())
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    return;
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the form is read into a new object and written straight back, so
        /// whatever LoadToForm sets on the form reflects the loaded record.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm;
            try
            {
                activeForm = Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    activeForm.Freeze(true);
                    CylaLia.ProcessForce.API.Documents.SerialTemplate.ISerialTemplate udo = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_SerialTemplate) as CylaLia.ProcessForce.API.Documents.SerialTemplate.ISerialTemplate;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(activeForm);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(activeForm);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    return;
                }
                finally
                {
                    activeForm.Freeze(false);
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
                // Only events whose form type is exactly "DORBEFEN_SerialTemplate" reach the handlers
                // in this class.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
            }
            catch
            {
                throw;
            }
        }
    }
}

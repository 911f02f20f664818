/*
 * Validates serial template forms before an add, update or delete, and refreshes them after a load
 * or an update. Each handler builds a serial template object from the form's values, freezes the
 * form while it works and unfreezes it in a finally block. When validation fails or an inner step
 * throws, the handler cancels the event with the error text. An update spans two calls: the before
 * handler keeps its object in the udo field, and the after handler writes that same object back to
 * the form. So the after call relies on a before call having run on this handler.
 */
using System;

using SAPbouiCOM;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Fields;
using CylaLia.ProcessForce.API.FormTypes;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    partial class SerialTemplateDataEventHandler : ApplicationDataEvent
    {
        public SerialTemplateDataEventHandler() { }
       
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The add handler takes the active form, not businessObjectInfo.CurrentForm, so it
                // assumes the form raising the event is the one in focus.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // The cast uses as. If the factory result is not an ISerialTemplate and
                    // UIUDOBean, the next line throws a NullReferenceException, and the catch
                    // turns that into a cancelled add.
                    ISerialTemplate serialTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OSRT) as ISerialTemplate;
                    (serialTemplate as UIUDOBean).LoadFromForm(form);


                    // LoadToFormBeforeAdd returns false to veto the add. The object's
                    // ErrorDescription then becomes the message for the cancelled event.
                    if (!(serialTemplate as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                        SetBubbleEvent(false, serialTemplate.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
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
                // throw; rethrows with the original stack trace. Errors raised before the inner
                // try, such as while getting the active form, reach the caller instead of
                // cancelling the event.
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
               
                    Form form = businessObjectInfo.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // The object goes into the udo field instead of a local variable so that
                        // OnFormDataUpdateAfter can write this same instance back to the form.
                        udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OSRT) as ISerialTemplate;
                        (udo as UIUDOBean).LoadFromForm(form);


                        if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                        {
                            SetBubbleEvent(false, udo.ErrorDescription);
                        }
                        else
                        {
                            SetBubbleEvent(true);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // This try has no catch. An exception from LoadToForm or the data source calls
                // propagates after the form is unfrozen, instead of cancelling the event as the
                // other handlers do.
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Item throws when no "Load" source exists yet. The catch then creates it
                        // as a short number of length 5 and sets it to "1", and later updates on
                        // the same form take the first path.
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                
                    Form form = ConnectionHolder.Application.Forms.ActiveForm;
                    ISerialTemplate serialTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OSRT) as ISerialTemplate;

                    try
                    {
                        form.Freeze(true);
                        (serialTemplate as UIUDOBean).LoadFromForm(form);
                        
                        // The bubble flag is set only when the delete is refused. When CanDelete
                        // returns true, SetBubbleEvent is not called here.
                        if (!serialTemplate.CanDelete())
                        
                        {
                            SetBubbleEvent(false, serialTemplate.ErrorDescription);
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
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // After a load, the object reads the form's values and then writes itself back
                    // through LoadToForm, so any values it derives appear on the newly loaded
                    // record.
                    ISerialTemplate serialTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OSRT) as ISerialTemplate;

                    (serialTemplate as UIUDOBean).LoadFromForm(form);
                    (serialTemplate as UIUDOBean).LoadToForm(form);



                }
                catch (Exception ex)
                {
                    // The load has already happened at this point, so this call only passes the
                    // exception message through the event's error path.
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
                // Handles only events whose extended form type is exactly "DORBEFEN_SerialTemplate".
                return(businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate"));

                
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}

/*
 * Validates and refreshes batch template form data. HandleEvent limits the handlers to forms whose
 * FormTypeEx matches. Each before-handler gets a batch template object from the factory, fills it
 * from the form and lets it check the data, vetoing the add, update or delete through
 * SetBubbleEvent with the object's ErrorDescription or the exception message. Update spans two
 * calls: OnFormDataUpdateBefore stores its object in the udo field and OnFormDataUpdateAfter
 * writes that same object back, so the before call must run first. Every handler freezes the form
 * and unfreezes it in finally.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    internal partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        public BatchTemplateDataEventHanlder() { }

        [Log()]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraw while the object reads and writes many form items; the
                // finally block unfreezes it even when validation throws.
                form.Freeze(true);
                {
                    IBatchTemplate udo =
                        (IBatchTemplate)UdoFactoryClass.CreateDocument(string.Empty,
                                                                                     ObjectTypes.oBatchTemplate);
                    ((UIUDOBean)udo).LoadFromForm(form);
                    // A false result makes the object's ErrorDescription the veto message, which
                    // cancels the add; true lets it proceed.
                    if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, udo.ErrorDescription);
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from creating, loading or validating becomes a veto carrying the
                // exception's message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [Log()]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                {
                    // This assigns the udo field, not a local, so OnFormDataUpdateAfter can write
                    // this validated object back to the form.
                    udo =
                        (IBatchTemplate)UdoFactoryClass.CreateDocument(string.Empty,
                                                                                     ObjectTypes.oBatchTemplate);
                    ((UIUDOBean)udo).LoadFromForm(form);
                    // Same veto rule as the add path, using the update-specific check.
                    if (!((UIUDOBean)udo).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, udo.ErrorDescription);
                    else
                    {
                        SetBubbleEvent(true);
                    }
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

        [Log()]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            // With no catch here, an exception goes to the caller after the form is unfrozen.
            try
            {
                form.Freeze(true);
                {
                    ((UIUDOBean)udo).LoadToForm(form);
                    // If looking up the "Load" user data source fails, the catch adds it as a
                    // short number of size 5 and then sets it, so it ends as "0" either way.
                    try
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = "0";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "0";
                    }
                }
            }
            finally
            {
                form.Freeze(false);                
            }
        }

        [Log()]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
          
            // The object is created outside the try, so a factory failure goes to the caller
            // instead of becoming a veto message.
            IBatchTemplate udo = (IBatchTemplate)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oBatchTemplate);
            try
            {
                form.Freeze(true);
                ((UIUDOBean)udo).LoadFromForm(form);
                
              
                // Only a false CanDelete vetoes; when it returns true the bubble state is left as
                // it was.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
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

        [Log()]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                {
                    // The form's data is read into a new object and written back at once, so the
                    // form shows what the object's LoadToForm produces for the loaded record.
                    IBatchTemplate udo = (IBatchTemplate)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oBatchTemplate);
                    ((UIUDOBean)udo).LoadFromForm(form);
                    ((UIUDOBean)udo).LoadToForm(form);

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

        [Log()]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals(string) compares ordinally and is case-sensitive, so only this exact
            // form type is handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
        }
    }
}

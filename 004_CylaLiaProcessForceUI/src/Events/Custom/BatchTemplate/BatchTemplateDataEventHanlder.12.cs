/*
 * Handles SAP Business One data events for DORBEFEN_BatchTemplate forms, which HandleEvent selects
 * by form type. Each handler freezes the form, gets a batch template document from the factory,
 * and moves data between the document and the form through the UIUDOBean load methods. A finally
 * block unfreezes the form. Before-add, before-update and before-delete report their result
 * through SetBubbleEvent. The document stored in udo by OnFormDataUpdateBefore is reused by
 * OnFormDataUpdateAfter, so an update must pass through both handlers in that order.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            try
            {
                // The form is read outside the inner try, so a failure here skips the freeze and
                // goes to the outer catch, which rethrows it unchanged.
                Form form = businessObjectInfo.CurrentForm;
                
                try
                {
                    // Freezing stops redraws while the document reads and rewrites fields; the
                    // finally below unfreezes on every path, including the early return.
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctBatchTemplate) as API.Documents.BatchTemplate.IBatchTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // LoadFromForm must run first so the document holds the form's values;
                    // LoadToFormBeforeAdd returns false when the add should not go ahead, and its
                    // reason is left in ErrorDescription.
                    if(!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                        return;
                    }
                    
                    SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    // An exception in the load steps becomes a false bubble flag carrying its
                    // message instead of escaping the handler.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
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
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // This assigns the class-level udo rather than a local, so
                    // OnFormDataUpdateAfter works on this same document after the update.
                    udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctBatchTemplate) as API.Documents.BatchTemplate.IBatchTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                        return;
                    }

                    SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
          
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Item throws when the Load user data source does not exist yet, so the
                        // catch creates it as a short number of size 5 and sets it; either way it
                        // ends as "0".
                        form.DataSources.UserDataSources.Item("Load").Value = "0";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5); form.DataSources.UserDataSources.Item("Load").Value = "0";
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
          
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // The document is created before the inner try, so a factory failure is rethrown
                // by the outer catch rather than reported as a bubble flag.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctBatchTemplate) as API.Documents.BatchTemplate.IBatchTemplate;
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form);
                    // Only a refusal is reported here; when CanDelete returns true, no bubble flag
                    // is set.
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
          
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The form's values are read into the document and then written straight back,
                    // so the document's LoadToForm logic runs on each freshly loaded record.
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctBatchTemplate) as API.Documents.BatchTemplate.IBatchTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception e)
            {
                throw;
            }
        }
        
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
          
            try
            {
                // This is an exact, case-sensitive match, so only data events of the
                // DORBEFEN_BatchTemplate form reach the handlers above.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}

/*
 * Checks and refreshes batch template documents around the form's data events. Each handler
 * freezes the form and gets a batch template object from the factory. It copies the form's values
 * into that object, then either has it check the pending add, update or delete, or writes its
 * state back to the form. A failed check or a caught exception cancels the event with a message.
 * The update handlers share the udo field: the before handler stores the object there and the
 * after handler reuses it, so that handler relies on the before handler having run first.
 */
using System;
using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    partial class BatchTemplateDataEventHanlder : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // This local hides the udo field, so adding never changes the object that the update
            // handlers share.
            CylaLia.ProcessForce.API.Documents.BatchTemplate.IBatchTemplate udo;
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraw while values move between form and object; the finally
                // block unfreezes the form even after the early return or an exception.
                form.Freeze(true);
                udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otBatchTemplate) as API.Documents.BatchTemplate.IBatchTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // When the object rejects the add, the event is cancelled with the object's own
                // error description.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
                }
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
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // This assigns the field rather than a local, so OnFormDataUpdateAfter can reuse
                // this same instance.
                udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otBatchTemplate) as API.Documents.BatchTemplate.IBatchTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, udo.ErrorDescription);
                    return;
                }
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
        /// <summary>
        /// This handler has no catch, so an exception reaches the caller after the form is
        /// unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                (udo as API.Core.UIUDOBean).LoadToForm(form);
                // Item throws when the form has no "Load" user data source yet. The catch then
                // adds it as a short number of width 5 and sets it, so "Load" ends up "0" either
                // way.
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
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            CylaLia.ProcessForce.API.Documents.BatchTemplate.IBatchTemplate udo;
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            // Creation happens before the try, so a factory exception escapes this handler instead
            // of cancelling the event with a message.
            udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otBatchTemplate) as API.Documents.BatchTemplate.IBatchTemplate;
            try
            {
                form.Freeze(true);
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // When deletion is allowed, this handler makes no SetBubbleEvent call at all.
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
        private CylaLia.ProcessForce.API.Documents.BatchTemplate.IBatchTemplate udo;
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
             SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
             try
             {
                 form.Freeze(true);
              // The var declaration hides the field. The object is filled from the form and then
              // written straight back to it.
              var   udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otBatchTemplate) as API.Documents.BatchTemplate.IBatchTemplate;

                 (udo as API.Core.UIUDOBean).LoadFromForm(form);
                 (udo as API.Core.UIUDOBean).LoadToForm(form);
             }
             catch (Exception ex)
             {
                 SetBubbleEvent(false, ex.Message);
                 return;
             }
             finally
             {
                 form.Freeze(false);
             }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_BatchTemplate reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals is an exact, case-sensitive comparison, so a form type that differs
            // only in letter case is not handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
        }
    }
}

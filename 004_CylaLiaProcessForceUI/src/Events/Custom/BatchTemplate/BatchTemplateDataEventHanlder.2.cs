/*
 * Handles data events of the batch template form. Before add, update and delete, it builds a batch
 * template object from the form's fields. If validation fails, it vetoes the action through
 * SetBubbleEvent with the object's error text or an exception message. After load and after
 * update, it writes the object's values back to the form. OnFormDataUpdateBefore stores its object
 * in the class-level udo, which OnFormDataUpdateAfter later writes to the form, so the two must
 * run in that order. Each handler freezes the form while it works and unfreezes it in a finally
 * block.
 */
using System;

using CylaLia.Core.Logging;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

using String = System.String;
using Type = System.Type;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [Log(AttributeExclude = true)]
    [EnableEvent(FormType)]
    internal partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        [Log(AttributePriority = 9)]
        public BatchTemplateDataEventHanlder()
        {}

        [Log(AttributePriority = 5)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = businessObjectInfo.CurrentForm;
            IBatchTemplate udo;
            try
            {
                _form.Freeze(true);
                // A new batch template object is built on every add and filled from the form, so
                // validation sees the values the user entered.
                udo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BatchTemplate_UDO) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(_form);
                // If LoadToFormBeforeAdd returns false, the add is cancelled with the object's
                // ErrorDescription as the message; if it returns true, the add proceeds.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(_form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception while building or validating the object cancels the add and shows
                // the exception message instead.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally lets the form redraw even when creation or validation
                // throws.
                _form.Freeze(false);
            }
        }

        [Log(AttributePriority = 5)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);
                // This assigns the class-level udo rather than a local, so OnFormDataUpdateAfter
                // can write this same object back to the form.
                udo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BatchTemplate_UDO) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(_form);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(_form))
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
                _form.Freeze(false);
            }
        }

        [Log(AttributePriority = 5)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = businessObjectInfo.CurrentForm;
            try
            {
                // This depends on udo having been set by OnFormDataUpdateBefore. There is no catch
                // here, so an exception propagates after the form is unfrozen.
                _form.Freeze(true);
                (udo as UIUDOBean).LoadToForm(_form);
                try
                {
                    // Resets the Load user data source to 0. If reading it throws because it does
                    // not exist, the catch creates it as a short number of size 5 and then sets
                    // it.
                    _form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    _form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    _form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        [Log(AttributePriority = 5)]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = businessObjectInfo.CurrentForm;
            IBatchTemplate udo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BatchTemplate_UDO) as IBatchTemplate;
            try
            {
                _form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(_form);
                // Only a failed CanDelete touches the bubble event; when deletion is allowed, it
                // is left unchanged.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        [Log(AttributePriority = 5)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = businessObjectInfo.CurrentForm;
            try
            {
                _form.Freeze(true);
                // The loaded record passes through a fresh object and back, so the form shows
                // whatever LoadToForm writes.
                IBatchTemplate udo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BatchTemplate_UDO) as IBatchTemplate;
                (udo as UIUDOBean).LoadFromForm(_form);
                (udo as UIUDOBean).LoadToForm(_form);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        [Log(AttributePriority = 5)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A case-sensitive match on FormTypeEx; events from any other form type are not
            // handled here.
            return businessObjectInfo.FormTypeEx.Equals(FormType);
        }
    }
}

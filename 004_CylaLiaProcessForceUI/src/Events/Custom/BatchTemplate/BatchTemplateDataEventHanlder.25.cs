/*
 * Validates and syncs batch-template data on the "DORBEFEN_BatchTemplate" form around SAP Business
 * One data events. Each before-handler builds a batch-template object through UdoFactoryClass and
 * fills it from the form. It cancels the action through SetBubbleEvent(false, message) when
 * validation fails or throws. OnFormDataUpdateBefore stores its object in udo, and
 * OnFormDataUpdateAfter writes that same object back to the form, so the after-handler relies on
 * the before-handler having run first.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    using System;

    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;

    using SAPbouiCOM;
    using CylaLia.PostSharpCustomAttributes;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.BatchTemplate;

    [EnableEvent("DORBEFEN_BatchTemplate")]

    partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        public BatchTemplateDataEventHanlder()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freeze(true) pairs with Freeze(false) in finally, so an exception while loading
                // or validating cannot leave the form frozen.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BatchTemplate) as IBatchTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd both writes to the form and reports success; false cancels
                // the add and shows the object's ErrorDescription.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Without var this assigns udo rather than a local, keeping the loaded object for
                // OnFormDataUpdateAfter.
                udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BatchTemplate) as IBatchTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // There is no catch in this handler, so an exception from LoadToForm reaches the
                // caller after the form is unfrozen.
                form.Freeze(true);
                (udo as API.Core.UIUDOBean).LoadToForm(form);
                try
                {
                    // Item throws when the form has no "Load" user data source (or on any other
                    // failure). The catch then creates it as a short number of length 5 and sets
                    // it to "0".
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            // Created before the try, so a failure in the factory escapes the catch and is not
            // reported through SetBubbleEvent.
            var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BatchTemplate) as IBatchTemplate;
            try
            {
                form.Freeze(true);
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // When CanDelete returns true, SetBubbleEvent is not called and the delete goes
                // ahead unchanged.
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Reads the freshly loaded form into a new object and writes it straight back,
                // letting LoadToForm refresh the form from its own values.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BatchTemplate) as IBatchTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                (udo as API.Core.UIUDOBean).LoadToForm(form);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Equals here is an ordinal, case-sensitive match, using the same form type as the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
        }
    }
}

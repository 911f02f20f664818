/*
 * Validates and syncs a batch template form around SAP Business One data events. Before an add,
 * update or delete, it builds a batch template object from the form's current data. If a check
 * fails, it cancels the action through SetBubbleEvent with the object's error text or the
 * exception's message. After a load or an update, it writes the object's state back onto the form.
 * OnFormDataUpdateBefore stores its object in the instance member udo and OnFormDataUpdateAfter
 * reads it, so the before event must run first on the same handler. Each data handler freezes the
 * form and unfreezes it in a finally block, so a thrown error never leaves the form frozen.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.BL.Custom;
using CylaLia.ProcessForce.Models.Missings;
using CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate;
using CylaLia.ProcessForce.UI.Subscription;
using CylaLia.ProcessForce.UI.UDOForms.Operation;
using SAPbobsCOM;
using SAPbouiCOM;
using SAPbouiCOM.Extensions;
using System;
using SAPB = SAPbobsCOM;
using UI = CylaLia.Core.UI;
using UIAPI = SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    internal partial class BatchTemplateDataEventHanlder : ApplicationDataEvent
    {
        public BatchTemplateDataEventHanlder() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The object is held in a local, not the shared udo member, so an add leaves
                    // alone whatever OnFormDataUpdateAfter would read.
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
 
                    // LoadToFormBeforeAdd checks the data and writes back to the form. A false
                    // result cancels the add with the object's ErrorDescription; an exception
                    // anywhere in these steps cancels it with the exception's message instead.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form)) { base.SetBubbleEvent(false, udo.ErrorDescription); }
                    else
                        base.SetBubbleEvent(true);
                }
                catch (Exception ex) { base.SetBubbleEvent(false, ex.Message); }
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Assigns the shared member rather than a local, because OnFormDataUpdateAfter
                    // needs this same object once the update has been saved.
                    udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    { base.SetBubbleEvent(false, udo.ErrorDescription); }
                    else
                        base.SetBubbleEvent(true);
                }
                catch (Exception ex) { base.SetBubbleEvent(false, ex.Message); }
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

        /// <summary>
        /// Relies on udo having been set by OnFormDataUpdateBefore. Unlike the before handlers, an
        /// exception here is not turned into a cancel; it passes out of the method.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadToForm(form);

                    // Resets the form's "Load" user data source to "0". If Item throws, the source
                    // is taken as not existing yet: it is added as a short number of length 5 and
                    // then set.
                    try
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = "0";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", UIAPI.BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "0";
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
                var form = businessObjectInfo.CurrentForm;
                var bt = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                try
                {
                    form.Freeze(true);
                    (bt as UIUDOBean).LoadFromForm(form);
                    // Only a failed CanDelete cancels the delete; when it passes, the bubble state
                    // is left as it is.
                    if (!bt.CanDelete())
                    {
                        base.SetBubbleEvent(false, bt.ErrorDescription);
                    }
                }
                catch (Exception ex) { base.SetBubbleEvent(false, ex.Message); }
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
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Reads the freshly loaded record into a new object and writes it straight
                    // back, so LoadToForm refreshes the form from that data. An error here sets
                    // the bubble to false with its message.
                    var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BatchTemplate) as IBatchTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex) { base.SetBubbleEvent(false, ex.Message); }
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
            // Only forms of type DORBEFEN_BatchTemplate reach these handlers; the match is exact and
            // case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_BatchTemplate");
        }
    }
}

/*
 * Handles data events for the PDC settings form. On load-after and add-before, it creates a fresh
 * PDC settings document, fills it from the current form, and then lets it write back to the form.
 * Before an add, that write-back decides whether the add goes ahead. HandleEvent reports whether
 * an event belongs here by comparing the form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [EnableEvent("DORBEFEN_PDCSettings")]
    class PDCSettingsDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // Each event gets a new document, so no state carries between events. Reading from
                // the form comes first so the write-back sees current values.
                IPDCSettings uDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as IPDCSettings;
                (uDO as UIUDOBean).LoadFromForm(form, true);
                (uDO as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IPDCSettings uDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as IPDCSettings;
                (uDO as UIUDOBean).LoadFromForm(form, true);
                try
                {
                    // A false result from the write-back clears the bubble flag, which cancels the
                    // add.
                    SetBubbleEvent((uDO as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                    // An error during the write-back also cancels the add and passes its message
                    // along, rather than propagating.
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The comparison is exact and case-sensitive.
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_PDCSettings");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

/*
 * Handles data events for forms whose FormTypeEx is "DORBEFEN_PDCSettings". HandleEvent selects
 * the matching forms. After a form loads its data, and before it adds a record, a PFPDC document
 * from UdoFactoryClass is filled from the form and then writes back to it. On add, the bool from
 * LoadToFormBeforeAdd decides whether the event goes on.
 */
using System;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using CylaLia.ProcessForce.UI.Events.Custom.Utilites;

using PostSharp.Patterns.Diagnostics;
using PostSharp.Aspects;
using PostSharp.Serialization;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_PDCSettings")]
    class PDCSettingsDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(
             ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;

                // A new document is made on each event, so no state carries over between events.
                IPDCSettings actual = UdoFactoryClass
                    .CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PFPDC) as IPDCSettings;

                (actual as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm, true);
                (actual as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(oForm);
            }
            catch (Exception)
            {
                // Rethrows unchanged, so failures in creating or loading the document reach the
                // caller.
                throw;
            }
        }

        public override void OnFormDataAddBefore(
            ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;

                IPDCSettings actual = UdoFactoryClass
                    .CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.PFPDC) as IPDCSettings;

                (actual as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm, true);
                try
                {
                    base.SetBubbleEvent((actual as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(oForm));
                }
                catch (Exception e)
                {
                    // Any exception from LoadToFormBeforeAdd cancels the add and passes on its
                    // message instead of propagating.
                    base.SetBubbleEvent(false, e.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Uses an exact, case-sensitive string comparison.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_PDCSettings";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

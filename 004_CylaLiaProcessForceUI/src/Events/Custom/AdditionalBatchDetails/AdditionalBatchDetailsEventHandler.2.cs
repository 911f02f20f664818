/*
 * Refreshes the form when the "QCSCbx" combo selection changes by reading the form into a new
 * additional batch details document and writing it straight back. The form stays frozen for that
 * round trip, and any exception is reported through Trace.Fail instead of escaping.
 */
using System;
using System.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [EnableEvent("DORBEFEN_AdtBtch")]
    public class AdditionalBatchDetailsEventHandler: ApplicationItemEvent
    {
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Other combo boxes on the form leave it untouched.
                if (itemEvent.ItemUID == "QCSCbx")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // The finally block unfreezes the form even if loading throws, so it is
                        // never left frozen.
                        form.Freeze(true); 
                        var AdditionalBatchDetails = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DocumentAdditionalBatchDetails);
                        ((UIUDOBean)AdditionalBatchDetails).LoadFromForm(form);
                        ((UIUDOBean)AdditionalBatchDetails).LoadToForm(form);  
                    }
                    finally
                    {
                        form.Freeze(false); 
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.Fail(exception.ToString());
            }
        }
    }
}

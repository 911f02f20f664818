/*
 * Collects batch information on a filtered set of SAP forms before SAP processes certain user
 * actions. HandleEvent admits only form types that are keys of FormInformation. A Tab keypress
 * with matching modifiers, or a click on item 1 or 1470000001 while the form is in add mode, calls
 * ObtainBatchInformations on the current form.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Resources;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Windows.Forms;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [EnableEvent]
    [ApplyFilter(new string[] { "143", "141", "721", "1474000005", "1474000006", "1474000001" })]
    [Log]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Accepts the raw modifier value 4608 or Ctrl alone; any other combination,
                // including no modifier, skips the Tab check.
                if (itemEvent.Modifiers == (BoModifiersEnum)4608 || itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
                {
                    if (itemEvent.CharPressed == (int)Keys.Tab)
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }
            }
            catch (System.Exception error)
            {
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns false for any form type that is not registered in FormInformation.
            return (BatchGeneratorContextNenuInitializer.FormInformation.Keys).Contains(itemEvent.FormTypeEx);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnClickAfter(FormUID, ref itemEvent);
            }
            catch (Exception error)
            {
                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if(itemEvent.ItemUID == "1" || itemEvent.ItemUID == "1470000001")
                {
                    // Batch data is gathered only when adding a record, not in find, update or OK
                    // mode.
                    if(itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }
            }
            catch (Exception error)
            {
                throw;
            }
        }
    }
}

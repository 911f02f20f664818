/*
 * Gathers batch information on the filtered SAP forms by passing the current form to
 * BatchGeneratorMenuEventHandler.ObtainBatchInformations. It does this on key presses with either
 * matched modifier and character code 9, and on clicks on items "1" or "1470000001" while the form
 * is in add mode. HandleEvent gates all of this by checking the form type against the keys of
 * BatchGeneratorContextNenuInitializer.FormInformation. Every handler logs its inputs and the
 * exception, then rethrows it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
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
                // Either modifier value qualifies, and any other combination, including no
                // modifier, skips the character check.
                if (itemEvent.Modifiers == (SAPbouiCOM.BoModifiersEnum)4608 || itemEvent.Modifiers == SAPbouiCOM.BoModifiersEnum.mt_CTRL)
                {
                    if (itemEvent.CharPressed == 9)
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExtendedLogging.Current()
                 .Add("FormUID", FormUID)
                 .Add("itemEvent", itemEvent)
                 .SetException(ex)?.Write();
                // Rethrowing after logging lets the failure still reach the caller instead of
                // being swallowed here.
                throw;
            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // A form whose type passes the attribute filter but is not a key in
                // FormInformation is not handled.
                return BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);

            }
            catch (System.Exception ex)
            {
                ExtendedLogging.Current()
                 .Add("itemEvent", itemEvent)
                 .SetException(ex)?.Write();
                throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only delegates to the base behaviour; the wrapper adds logging of the form and
                // event on failure.
                base.OnClickAfter(FormUID, ref itemEvent);
            }
            catch (System.Exception ex)
            {
                ExtendedLogging.Current()
                .Add("FormUID", FormUID)
                .Add("itemEvent", itemEvent)
                .SetException(ex)?.Write();
                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1" || itemEvent.ItemUID == "1470000001")
                {
                    // Outside add mode the click goes ahead without gathering batch information.
                    if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }

            }
            catch (System.Exception ex)
            {
                ExtendedLogging.Current()
                 .Add("FormUID", FormUID)
                 .Add("itemEvent", itemEvent)
                 .SetException(ex)?.Write();
                throw;
            }
        }
    }
}

/*
 * Hooks SAP Business One item events on a filtered set of form types so that batch information is
 * gathered through BatchGeneratorMenuEventHandler.ObtainBatchInformations. HandleEvent limits
 * handling to forms registered in the context menu initializer's FormInformation. The gathering is
 * triggered by a key press with the tested modifiers plus character 9, or by a before-click on
 * item "1" or "1470000001" while the form is in add mode.
 */
using System;
using CylaLia.ProcessForce.UI.Events;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    /// <summary>
    /// The attributes enable this handler and restrict it to the listed form type identifiers,
    /// which HandleEvent narrows further.
    /// </summary>
    [EnableEvent]
    [ApplyFilter(new string[] { "143", "141", "721", "1474000005", "1474000006", "1474000001" })]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        public override void OnKeyDownBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.Modifiers == (BoModifiersEnum)4608 || itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
                {
                    // Character code 9 is the tab character.
                    if (itemEvent.CharPressed == 9)
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        // Returns true only when the event's FormTypeEx is a key of FormInformation.
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                return BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                base.OnClickAfter(FormUID, ref itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Handling this in the before-click phase gathers batch information before the
                // clicked item's own action runs.
                if (itemEvent.ItemUID == "1" || itemEvent.ItemUID == "1470000001")
                {
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}

/*
 * Lays out the controls of SAP Business One form type "63" after a resize; the deactivate, close,
 * key-down and menu-highlight after-events do nothing. The resize handler freezes the form, passes
 * its items and current width to SetFormulasEditTextsWidth, and then pins named controls to fixed
 * left offsets. It unfreezes the form in a finally block.
 */
using CylaLia.Core.DI.SAPFactories;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Forms.BaseObjects;
using CylaLia.ProcessForce.SAP;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    internal class ItemGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is captured before the try block so that the finally block can unfreeze it
            // even if a later step throws.
            Form SBOForm = itemEvent.CurrentForm;
            // Any exception is swallowed, such as Item failing on an id the form lacks, and the
            // controls after the failing line keep their old positions.
            try
            {
                // Freezing stops the form from repainting while many positions change.
                SBOForm.Freeze(true);
                SetFormulasEditTextsWidth(itemEvent.CurrentForm.Items, itemEvent.CurrentForm.Width);
                // These offsets ignore the new width, so the controls stay at left positions 15,
                // 245, 400, 405 and 510 whatever the form's size.
                itemEvent.CurrentForm.Items.Item("ExpDateCbx").Left = 15;
                itemEvent.CurrentForm.Items.Item("ConDateCbx").Left = 15;
                itemEvent.CurrentForm.Items.Item("wpexLbl").Left = 245;
                itemEvent.CurrentForm.Items.Item("wpcoLbl").Left = 245;
                itemEvent.CurrentForm.Items.Item("wpcoLbl").Left = 245;
                itemEvent.CurrentForm.Items.Item("wpexEdt").Left = 400;
                itemEvent.CurrentForm.Items.Item("wpcoEdt").Left = 400;
                itemEvent.CurrentForm.Items.Item("inhFrmCbx").Left = 400;
                itemEvent.CurrentForm.Items.Item("btchCrCbx").Left = 400;
                itemEvent.CurrentForm.Items.Item("BCrtecom").Left = 400;
                itemEvent.CurrentForm.Items.Item("InhDCDType").Left = 400;
                itemEvent.CurrentForm.Items.Item("DCDTypeLbl").Left = 405;
                itemEvent.CurrentForm.Items.Item("DCDPLIdLbl").Left = 405;
                itemEvent.CurrentForm.Items.Item("DCDTypeCmb").Left = 510;
                itemEvent.CurrentForm.Items.Item("DCDPLIdCmb").Left = 510;
            }
            catch (Exception)
            {
            }
            finally
            {
                SBOForm.Freeze(false);
            }
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}

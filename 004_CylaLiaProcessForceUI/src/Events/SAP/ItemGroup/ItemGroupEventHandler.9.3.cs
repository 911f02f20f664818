/*
 * Runs extra layout work after a resize on forms selected by the EnableEvent attribute value. It
 * freezes the form, passes its items and current width to SetFormulasEditTextsWidth, then sets a
 * fixed list of items to hard-coded left positions. The other overridden after-handlers are empty.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Freezing holds back redraws while items move. The finally block unfreezes the form
            // even when a step throws. Any exception stops the remaining moves and is caught and
            // ignored.
            try
            {
                form.Freeze(true);
                SetFormulasEditTextsWidth(itemEvent.CurrentForm.Items, itemEvent.CurrentForm.Width);                
                // These left offsets are constants and do not depend on the form width. The width
                // is only passed to SetFormulasEditTextsWidth.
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
                // The labels sit 5 to the right of the 400 column, and their combo boxes start at
                // 510.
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
                form.Freeze(false);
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

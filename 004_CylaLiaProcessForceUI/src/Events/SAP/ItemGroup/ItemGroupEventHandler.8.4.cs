/*
 * Handles item events for forms registered under type "63", as one part of a partial class. On
 * resize it freezes the form and passes the items and current width to SetFormulasEditTextsWidth.
 * It then pins labels, checkboxes, edit fields and combo boxes to fixed left offsets, and
 * unfreezes in a finally block. The deactivate, close, key-down and menu-highlight overrides are
 * empty, so those events get no handling here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.Application;
using CylaLia.ProcessForce.Forms.Controls;
using CylaLia.ProcessForce.Repository.ItemsGroup.UIRepository;
using CylaLia.ProcessForce.Repository.ItemsGroup.UIRepository.Dto;
using CylaLia.ProcessForce.UI.Dialogs.ProductionOrders.UDO.Dto;
using SAPbouiCOM;
using CylaLia.Core;
using CylaLia.Core.SystemInformation;
using CylaLia.Core.UI.AddonForms;
using CylaLia.Core.UI.DataProviders;
using CylaLia.Core.UI.Events.SAP;
using CylaLia.ProcessForce.Application.Events;
using CylaLia.ProcessForce.Core.Computations;
using CylaLia.ProcessForce.Core.Extensions;
using CylaLia.ProcessForce.Models.Enums;
using CylaLia.ProcessForce.Repository;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    internal partial class ItemGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is read before the try so the finally block can unfreeze the same object
            // even when a later step throws.
            var form = itemEvent.CurrentForm;
            try
            {
                // Freezing holds back redraws while many items move, so the form repaints once at
                // the end rather than after each change.
                form.Freeze(true);
                // Widths come from the width after the resize, while the Left values below are
                // absolute and do not depend on it.
                SetFormulasEditTextsWidth(itemEvent.CurrentForm.Items, itemEvent.CurrentForm.Width);
                // Each lookup by item ID throws if that item is absent, and the catch swallows it,
                // so items after the missing one keep their old position.
                itemEvent.CurrentForm.Items.Item("ExpDateCbx").Left =
                    15;
                itemEvent.CurrentForm.Items.Item("ConDateCbx").Left =
                    15;
                itemEvent.CurrentForm.Items.Item("wpexLbl").Left =
                    245;
                itemEvent.CurrentForm.Items.Item("wpcoLbl").Left =
                    245;
                itemEvent.CurrentForm.Items.Item("wpcoLbl").Left =
                    245;
                itemEvent.CurrentForm.Items.Item("wpexEdt").Left =
                    400;
                itemEvent.CurrentForm.Items.Item("wpcoEdt").Left =
                    400;
                itemEvent.CurrentForm.Items.Item("inhFrmCbx").Left =
                    400;
                itemEvent.CurrentForm.Items.Item("btchCrCbx").Left =
                    400;
                itemEvent.CurrentForm.Items.Item("BCrtecom").Left =
                    400;
                itemEvent.CurrentForm.Items.Item("InhDCDType").Left =
                    400;
                // These labels sit at 405 and their combo boxes at 510, so each combo starts 105
                // to the right of its label.
                itemEvent.CurrentForm.Items.Item("DCDTypeLbl").Left =
                    405;
                itemEvent.CurrentForm.Items.Item("DCDPLIdLbl").Left =
                    405;
                itemEvent.CurrentForm.Items.Item("DCDTypeCmb").Left =
                    510;
                itemEvent.CurrentForm.Items.Item("DCDPLIdCmb").Left =
                    510;
            }
            catch
            {
                //form closed or some controls missing, we just want to freeze false
            }
            finally
            {
                // Runs on success and on failure alike, so a failed lookup does not leave the form
                // frozen.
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

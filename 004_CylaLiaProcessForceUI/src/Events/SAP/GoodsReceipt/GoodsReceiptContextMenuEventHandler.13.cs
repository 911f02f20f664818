/*
 * Routes two goods receipt context-menu clicks to quality control test tools before the client
 * handles the click. A click whose menu UID starts with one prefix opens the list of existing
 * tests, and one that starts with the other opens the list of test protocols, with the tag "GR"
 * passed to both.
 */
#pragma warning disable
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu.Items.Client;
using CylaLia.ProcessForce.PackageScripts;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using CylaLia.ProcessForce.UI.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;
using Authorizations = CylaLia.Core.Helpers.Authorizations;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [CylaLia.Core.UI.Attributes.EnableEvent("721")]
    class GoodsReceiptContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // StartsWith matches any UID that begins with the prefix, whatever suffix follows
                // it; the two prefixes differ, so at most one branch runs per click.
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_OpenExsitingQualityControlTestOrPool"))
                    QualityControlTestTools.OpenListOfExistingQCTests(ref menuEvent, "GR");
                // GoodsReceiptForm.QualityControlData is passed by ref, so the callee can replace
                // the shared value that the goods receipt form later reads.
                if (menuEvent.MenuUID.StartsWith("DORBEFEN_CreateQualityControlTestOrPool"))
                    QualityControlTestTools.OpenListOfTestProtocols(ref menuEvent, ref GoodsReceiptForm.QualityControlData, "GR");
            }
            catch (Exception ex)
            {
                // The bare throw rethrows with the original stack trace intact.
                throw;
            }
        }

        public GoodsReceiptContextMenuEventHandler()
        {
        }
    }
}

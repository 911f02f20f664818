/*
 * Handles presses on the "RtgCodeLnk" item of the costed BOM static info form. The handler reads
 * the routing code from the "RtgCode" user data source. It looks up the matching Code in
 * @DORBEFEN_ORTG by U_RtgCode and opens the routing master data form "DORBEFEN_13" for that code.
 * Presses on other items pass through unchanged.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials;
using CylaLia.ProcessForce.API.Queries.CostedBillOfMaterials;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsStaticInfo
{
    [EnableEvent("DORBEFEN_CstBOMStc")]
    internal class CostedBillOfMaterialsStaticInfoEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "RtgCodeLnk")
            {
                var form = itemEvent.CurrentForm;
                var form_dataSource = form.DataSources;
                var udsDataSources = form_dataSource.UserDataSources;
                var userDataSource = udsDataSources.Item("RtgCode");

                try
                {
                    var rtgCode = userDataSource.ValueEx;
                    // An empty routing code opens nothing. The return still runs the finally, so
                    // the press is still cancelled and the wrappers are released.
                    if (String.IsNullOrEmpty(rtgCode))
                        return;

                    // Searches @DORBEFEN_ORTG for the row whose U_RtgCode equals the form value
                    // and returns its Code. If no row matches, nothing opens.
                    var udoCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_ORTG", "Code", "U_RtgCode", rtgCode);
                    if (String.IsNullOrEmpty(udoCode))
                        return;

                    FormOpener.OpenMasterDataForm("DORBEFEN_13", udoCode, ObjectTypes.Routing, false);
                }
                finally
                {
                    // This runs on every exit from the try block, so the link's default action
                    // never runs. The custom form opening replaces it.
                    SetBubbleEvent(false);
                    userDataSource.ReleaseComObject();
                    udsDataSources.ReleaseComObject();
                    form_dataSource.ReleaseComObject();
                    form.ReleaseComObject();
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_CstBOMStc";
        }
    }
}

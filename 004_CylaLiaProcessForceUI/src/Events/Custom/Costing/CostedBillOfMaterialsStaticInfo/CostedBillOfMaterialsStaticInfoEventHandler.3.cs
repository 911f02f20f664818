/*
 * Handles presses on the routing code link of the costed BOM static info form. It reads the
 * routing code from the "RtgCode" user data source and looks up the matching routing's Code in
 * @DORBEFEN_ORTG. If a match is found, it opens the routing master data form for that entry.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsStaticInfo
{
    [EnableEvent("DORBEFEN_CstBOMStc")]
    class CostedBillOfMaterialsStaticInfoEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Presses on any other item pass through untouched, with no COM objects taken and the
            // bubble left as it was.
            if (itemEvent.ItemUID == "RtgCodeLnk")
            {
                Form form = itemEvent.CurrentForm;
                DataSource dataSources = form.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                UserDataSource rtgCode = userDataSources.Item("RtgCode");
                try
                {
                    string rtgCodeValue = rtgCode.ValueEx;
                    // Returning here still runs the finally block, so an empty routing code also
                    // cancels the event and releases the objects.
                    if (string.IsNullOrEmpty(rtgCodeValue))
                        return;

                    // Looks up the Code of the @DORBEFEN_ORTG row whose U_RtgCode matches. An
                    // empty result means no routing was found, and nothing is opened.
                    string rtgEntry = QueryManager.ExecuteSimpleQuery<string>(DICompany, "@DORBEFEN_ORTG", "Code", "U_RtgCode", rtgCodeValue);
                    if (string.IsNullOrEmpty(rtgEntry))
                        return;

                    FormOpener.OpenMasterDataForm("DORBEFEN_13", rtgEntry, ObjectTypes.Routing, false);
                }
                finally
                {
                    // The bubble is cancelled on every path through the link press, so the form's
                    // own handling of the press never runs, whether or not a routing form was
                    // opened.
                    this.SetBubbleEvent(false);
                    Memory.ReleaseComObject(rtgCode);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_CstBOMStc";
        }
    }
}

/*
 * Turns a press on the routing link of the costed bill of materials static info form into opening
 * that routing's master data form. The routing code is read from the form's user data source and
 * matched to a routing record key, and only a found key opens the form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsStaticInfo
{
    [EnableEvent("DORBEFEN_CstBOMStc")]
    [Log]
    class CostedBillOfMaterialsStaticInfoEventHandler : ApplicationItemEvent
    {
        #region Overrides of ApplicationEvent
        #region Overrides of ApplicationItemEvent

        /// <summary>
        /// Only presses on RtgCodeLnk are handled here; any other item falls through untouched.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "RtgCodeLnk")
            {
                Form formCopy = itemEvent.CurrentForm;
                DataSource datasourceCopy = formCopy.DataSources;
                UserDataSources userDataSourcesCopy = datasourceCopy.UserDataSources;
                UserDataSource dataSrcCopy = userDataSourcesCopy.Item("RtgCode");
                try
                {
                    var objectCode = dataSrcCopy.ValueEx;
                    // An empty routing code ends the handler without opening anything, though the
                    // finally block still runs.
                    if (String.IsNullOrEmpty(objectCode)) return;
                    else
                    {
                        String routeCode;

                        // The stored code is the routing's U_RtgCode value; the form needs the
                        // record's Code key, so it is looked up in @DORBEFEN_ORTG first.
                        routeCode = QueryManager.ExecuteSimpleQuery<String>(API.UI.Constants.RouteQuery, "@DORBEFEN_ORTG", "Code", "U_RtgCode", objectCode);
                        // No matching routing record means no form is opened.
                        if (String.IsNullOrEmpty(routeCode)) return;
                        FormOpener.OpenMasterDataForm("DORBEFEN_13", routeCode, ObjectTypes.Routing, false);
                    }
                }
                finally
                {
                    // This runs on every path through the link branch, including early returns and
                    // exceptions, so the event stops bubbling in all cases.
                    base.SetBubbleEvent(false);
                    // The COM objects are released innermost first, the reverse of the order they
                    // were obtained in.
                    Memory.ReleaseComObject(dataSrcCopy);
                    Memory.ReleaseComObject(userDataSourcesCopy);
                    Memory.ReleaseComObject(datasourceCopy);
                    Memory.ReleaseComObject(formCopy);
                }
            }
        }


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type DORBEFEN_CstBOMStc are accepted.
            return itemEvent.FormTypeEx == "DORBEFEN_CstBOMStc";
        }

        #endregion
        #endregion
    }
}

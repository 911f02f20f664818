/*
 * Serves a manufacturing order form with checks and UI adjustments driven by the header's actual
 * quantity and the routing operation data. The header data source @DORBEFEN_OMOR and its
 * U_ActualQty value are read by several methods, and any produced quantity above zero stops their
 * further checks. After a key press in the remarks or journal fields, the form's status combo
 * decides which status layout is reapplied. That step depends on the field
 * modeBeforeKeyPassedAtRemarks, which must be set before OnKeyDownAfter runs.
 */
using System;
using System.Linq;
using System.Text;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Parameters;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.Core.Helpers;
using CylaLia.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using System.Data.Common;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core.UI.Events.Parameters.Payloads;
using CylaLia.ProcessForce.Processes.AdHoc;
using CylaLia.ProcessForce.Processes;
using CylaLia.ProcessForce.API.Constants;
using CylaLia.ProcessForce.API.MasterDataProcesses;
using CylaLia.ProcessForce.DocumentStructure;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Menu.Menus;
using CylaLia.Core.UI.Images;
using CylaLia.ProcessForce.Messages;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using tmpCommon = CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder.ManufacturingOrderEventHandler;
using CylaLia.ProcessForce.UI.MenuMap;
using CylaLia.Core.UI.Enums;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.ExceptionHandling;
using CylaLia.ProcessForce.API.MasterData.ProductTree;
using CylaLia.ProcessForce.DocumentStructure.MasterKeys;
using CylaLia.Core.Common;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
     [EnableEvent("DORBEFEN_ManufacOrd")]
     partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {

        #region Operations functions

        public static bool OperationHasHeaderQuentity(SAPbouiCOM.Form frm, int RtgOpr)
        {
            int i = 0;
            double ActQty = 0;
            bool ret = false;

            // An empty or blank U_ActualQty is passed to the converter after Trim, so the result
            // depends on how that converter treats empty text.
            ActQty = CylaLia.Core.UI.Tools.Converters.DoubleConverter.Converter.Convert(frm.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").GetValue("U_ActualQty", 0).Trim());
            if (ActQty > 0)//there is something produced
                return false;
            // @DORBEFEN_MOR14 rows are matched on U_RtgOprCode as text, so RtgOpr is compared through
            // ToString().
            SAPbouiCOM.DBDataSource ds = frm.DataSources.DBDataSources.Item("@DORBEFEN_MOR14");
            // For example, with ActQty 0 and one matching row whose U_InTimeCalc is "N", the loop
            // finishes without a hit and the method returns true.
            if (ActQty == 0)
            {
                for (i = 0; i < ds.Size; i++)
                {
                    if (ds.GetValue("U_RtgOprCode", i).Trim() == RtgOpr.ToString() && ds.GetValue("U_InTimeCalc", i).Trim() == "Y")
                        return false;
                }
                return true;
            }

            return ret;
        }

        /// <summary>
        /// Only the U_IssueType column of the OprRscGrd grid is switched, and the grid item must
        /// exist on the form.
        /// </summary>
        public static void EnableResourceIssueCell(SAPbouiCOM.Form frm, bool enable)
        {
            Grid grd = frm.Items.Item("OprRscGrd").Specific as Grid;
          
            grd.Columns.Item("U_IssueType").Editable = enable;

        }

        /// <summary>
        /// Does its work only while the actual quantity is not above zero.
        /// </summary>
        private void EnableDisableOperationBingShedulingCalculationsNew(SAPbouiCOM.Form frm, int RtgOprCdode)
        {
            DataSource dataSources = frm.DataSources;
            DataTable OprRscGrdDT = dataSources.DataTables.Item("OprRscGrdDT");
            DBDataSource OMORDS = dataSources.DBDataSources.Item("@DORBEFEN_OMOR");
            double ActQty = CylaLia.Core.UI.Tools.Converters.DoubleConverter.Converter.Convert(OMORDS.GetValue("U_ActualQty", 0).Trim());
            int count = OprRscGrdDT.Rows.Count;

            if (!(ActQty > 0))
            {

                // With an empty resource grid, the order is rebuilt from the form's
                // "RtgOprResource" data to count that operation's resources whose issue type is
                // Post.
                if (count == 0)
                {
                    var mr = (IManufacturingOrder)UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
                   
                    (mr as UIUDOBean).LoadFromForm(frm, "RtgOprResource");
                    mr.RoutingOperationResources.Count(p => p.U_RtgOprCode == RtgOprCdode && p.U_IssueType == IssueType.Post


                    );

                    return;
                }
                // Only row 0's routing operation code is compared with RtgOprCdode, so the grid is
                // treated as showing a single operation's resources.
                OprRscGrdDT.GetValue("U_RtgCode", 0);
                if (RtgOprCdode == OprRscGrdDT.GetValue("U_RtgOprCode", 0))
                {
                    // Returns as soon as any row has issue type "B". Otherwise it returns after
                    // the scan.
                    for (int i = 0; i < count; i++)
                    {
                        if (OprRscGrdDT.GetValue("U_IssueType", i) == "B")
                        {
                            return;
                        }
                    }
                    return;
                }
                // When the grid shows a different operation, the order is loaded from the form
                // again and the same Post count is made for RtgOprCdode.
                var mr2 = (IManufacturingOrder)UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
                

                (mr2 as UIUDOBean).LoadFromForm(frm, "RtgOprResource");
              
                mr2.RoutingOperationResources.Count(p => p.U_RtgOprCode == RtgOprCdode && p.U_IssueType == IssueType.Post
                );
            }





        }
      

        #endregion

        #region Custom Functions

        /// <summary>
        /// An item counts as editable only if it is an edit box, matrix or combo box. Every other
        /// item type gives false.
        /// </summary>
        bool ItemIsEditable(Item item)
        {
            bool ret = true;

            if (item.Type != SAPbouiCOM.BoFormItemTypes.it_EDIT &&
                item.Type != SAPbouiCOM.BoFormItemTypes.it_MATRIX &&
                item.Type != SAPbouiCOM.BoFormItemTypes.it_COMBO_BOX)
                ret = false;

            return ret;
        }

        #endregion
        /// <summary>
        /// Handles key presses only in the remarks box and the journal transaction field.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "remBox" || itemEvent.ItemUID == "JrnlTrnsId")
            {
                // Find mode is skipped, and the layout is refreshed only when the form mode
                // changed since the key was pressed.
                if (modeBeforeKeyPassedAtRemarks != BoFormMode.fm_FIND_MODE)
                {
                    if (itemEvent.CurrentForm.Mode != modeBeforeKeyPassedAtRemarks)
                    {

                        try
                        {
                            // Item "9" holds the order status, and only "FI" and "CL" lead to a
                            // status layout being reapplied.
                            string statusMode = (itemEvent.CurrentForm.Items.Item("9").Specific as ComboBox).Value;

                            if (statusMode == "FI")
                            {

                                CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder.UISetFormByStatus(form, ManufacturingOrderStatus.Firmed, true);

                            }
                            else if (statusMode == "CL")
                            {

                                CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder.UISetFormByStatus(form, ManufacturingOrderStatus.Closed, true);

                            }
                            else
                            {
                                // Any other status leaves the layout as it is. The finally block
                                // still unfreezes the form.
                                return;
                            }
                        }
                        finally
                        {
                            itemEvent.CurrentForm.Freeze(false);
                        }
                    }
                }
                // Unfreezes the form on every path through these two items, including when the
                // mode checks above fail.
                itemEvent.CurrentForm.Freeze(false);

            }
        }
    }
}

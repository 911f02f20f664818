/*
 * Handles item events for the form type "DORBEFEN_OBOMTech". HandleEvent accepts only events from
 * that form type. SwitchPanel turns a clicked tab's item UID into a pane level and, for some tabs,
 * the matrix UID that the form settings point at. The static helpers decide whether the issue type
 * column of the operation resource grid can be edited: OperationHasHeaderQuentity loads the form's
 * routing operation input/output rows into a bill of materials document and checks them, and
 * EnableDisableResourceIssueType passes that result to EnableResourceIssueCell. SwitchPanel shows
 * its errors on the status bar, while the helpers rethrow them.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    using System;
    using System.Linq;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
    using CylaLia.ProcessForce.API.Enumerators;
    using CylaLia.ProcessForce.Helpers;
    using CylaLia.ProcessForce.Resources;
    using SAPbouiCOM;
    using PostSharp.Patterns.Diagnostics;

	[EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Two separate if-chains test the same ItemUID. The first handles the top-level tabs and
        /// the second handles the inner tabs. Every UID tested is distinct, so at most one branch
        /// runs per event, and an unknown UID changes nothing.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "tab_4")
                {
                    frm.Freeze(true);
                    // tab_4 opens the same pane 11 that the OBTab1 branch below sets, then marks
                    // OBTab1 as the selected folder so the tab strip matches the pane.
                    frm.PaneLevel = 11;
                    ((Folder) frm.Items.Item("OBTab1").Specific).Select();
                    frm.Settings.MatrixUID = "OBPprpGrp";
                    frm.Freeze(false);
                }
                else
                {
                    if (itemEvent.ItemUID == "tab_5")
                    {
                        frm.Freeze(true);
                        try
                        {
                            // tab_5 opens pane 8, the pane of RtTab1, and selects that folder.
                            // Freeze(false) sits in finally, so the form is unfrozen even if the
                            // selection throws.
                            frm.PaneLevel = 8;
                            ((Folder) frm.Items.Item("RtTab1").Specific).Select();
                        }
                        finally
                        {
                            frm.Freeze(false);
                        }
                    }
                }

                if (itemEvent.ItemUID == "RtTab4")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 7;
                    frm.Settings.Enabled = true;
                    frm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "RtTab1")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 8;
                    frm.Settings.Enabled = true;
                    frm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "RtTab2")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 9;
                    frm.Settings.MatrixUID = "OperPrpGrd";
                    frm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "RtTab3")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 10;
                    frm.Settings.MatrixUID = "ResPrpGrd";
                    frm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "OBTab1")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 11;
                    frm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "OBTab2")
                {
                    frm.Freeze(true);
                    frm.PaneLevel = 12;
                    frm.Freeze(false);
                }
            }
            catch (Exception ee)
            {
                // Any exception here is shown to the user as a long error message on the status
                // bar and is not passed on.
                this.application.StatusBar.SetText(ee.Message, BoMessageTime.bmt_Long,
                                                   BoStatusBarMessageType.smt_Error);
            }
        }

        public static void EnableDisableResourceIssueType(Form frm, int rtgOprCode, string RoutingCode)
        {
            try
            {
                // The column is editable only when the operation has no input/output row marked
                // for time calculation.
                EnableResourceIssueCell(frm, OperationHasHeaderQuentity(frm, rtgOprCode, RoutingCode));
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true when no filled row matches both the routing code and the operation code
        /// with U_InTimeCalc set to yes. For example, two matching filled rows with one of them
        /// marked yes give a count of 1, so the result is false.
        /// </summary>
        public static bool OperationHasHeaderQuentity(Form frm, int RtgOpr, string RtgCode)
        {
            bool result;
            try
            {
                IBillOfMaterial bom = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterial);
                (bom as UIUDOBean).LoadFromForm(frm, "RtgOprInOut");
                // IsRowFilled keeps empty placeholder rows out of the count.
                var headerCnt = bom.RoutingsOperationInputOutput.Count(p =>
                    (p as BillOfMaterialRoutingOperationInputOutput).IsRowFilled() && p.U_RtgCode == RtgCode && p.U_RtgOprCode == RtgOpr &&
                    p.U_InTimeCalc == YesNoType.ytYes);
                result = headerCnt == 0;
            }
            catch (Exception e)
            {
                throw;
            }

            return result;
        }

        /// <summary>
        /// Sets whether the U_IssueType column of grid "OprRscGrd" can be edited.
        /// </summary>
        public static void EnableResourceIssueCell(Form frm, bool enable)
        {
            try
            {
                ((Grid)frm.Items.Item("OprRscGrd").Specific).Columns.Item("U_IssueType").Editable = enable;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try {
	        // The form type compared here is the same one named in the EnableEvent attribute on
	        // the class.
	        return itemEvent.FormTypeEx == "DORBEFEN_OBOMTech";
	    }
	    catch (Exception e) {
	
            throw;
	    }
        }
    }
}

/*
 * Lays out and adjusts the form of type "138" through the SAP Business One UI and DI COM APIs.
 * SetControls measures three reference items: the bottom of item "114", the top of button "1" and
 * the height of item "203". It then sizes two rectangles to fill the space above the buttons and
 * stacks the listed items into twenty-two evenly spaced lines inside the inner rectangle.
 * SetPostResourceConfirmationCheckBox locks or unlocks the "PstResConf" checkbox from a system
 * query result and reports the outcome through an out flag. GetGeneralData fetches one record of
 * the "DORBEFEN_Config" user-defined object. The methods share no fields; each obtains its own COM
 * objects and releases them in a finally block.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Queries.SystemQueries;

namespace CylaLia.ProcessForce.UI.Events.SAP.GeneralSettings
{
    /// <summary>
    /// The "138" given to EnableEvent is the same form type that SetControls checks against TypeEx;
    /// SetControls does nothing for any other form.
    /// </summary>
    [EnableEvent("138")]
    internal class GeneralSettingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Reads the add-on configuration record with Code "1" through the "DORBEFEN_Config" general
        /// service. Callers rely on that single fixed key, so settings are never looked up by any
        /// other code.
        /// </summary>
        private SAPbobsCOM.GeneralData GetGeneralData()
        {
            // The service handle is released in the finally below even when GetByParams throws.
            // The returned GeneralData is not released here, so the caller becomes responsible for
            // it.
            var oHeaderService = CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService().GetGeneralService("DORBEFEN_Config");
            GeneralDataParams generalDataParams = null;
            try
            {
                // If GetDataInterface or the "as" cast leaves generalDataParams null, the null
                // check in the finally skips that release while the service handle is still
                // released.
                generalDataParams = oHeaderService.GetDataInterface(SAPbobsCOM.GeneralServiceDataInterfaces.gsGeneralDataParams) as GeneralDataParams;
                generalDataParams.SetProperty("Code", "1");

                return oHeaderService.GetByParams(generalDataParams);
            }
            finally
            {
                if (generalDataParams != null)
                    Memory.ReleaseComObject(generalDataParams);
                Memory.ReleaseComObject(oHeaderService);
            }
        }

        /// <summary>
        /// Reads the first column of the first row returned by EnablePostResourceConfirmation and
        /// sets the editability of "PstResConf" from it. The out flag reports whether the box was
        /// made editable. With no rows, the checkbox attribute is left untouched and the flag stays
        /// false.
        /// </summary>
        private void SetPostResourceConfirmationCheckBox(Form form, out bool enabled)
        {

            var items = form.Items;
            var checkboxItem = items.Item("PstResConf");
            // The flag is assigned before any work, so it reads false on every path that does not
            // reach the else branch, including an empty result.
            enabled = false;
            // The query object is created before the try, so its CleanMemory in the finally runs
            // whatever happens while its rows are read.
            var queryCheckerEvaluationExists = new BaseSystemQueries().EnablePostResourceConfirmation("");
            try
            {
                if (queryCheckerEvaluationExists.RecordCount > 0)
                {
                    queryCheckerEvaluationExists.MoveFirst();
                    // The field value is cast straight to int. Any positive value locks the box,
                    // while zero or a negative value unlocks it. For example, a value of 3 takes
                    // this branch and 0 takes the else branch.
                    if ((int)queryCheckerEvaluationExists.Fields.Item(0).Value > 0)
                    {
                        // Mode -1 sets every bit of the form-mode mask, so with mvb_False the
                        // checkbox stays read-only in whatever mode the form is in.
                        checkboxItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        enabled = false;
                    }
                    else
                    {
                        // This branch makes the checkbox editable in every mode and reports
                        // enabled = true.
                        checkboxItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        enabled = true;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure here is wrapped with this message, and the original stays available
                // as InnerException. This includes a field value that cannot be cast to int and a
                // failing attribute call.
                throw new Exception("Attempt to enable/disable the Post Resource Confirmation checkbox failed.", e);
            }
            finally
            {
                // CleanMemory and the two COM releases run on every path, including after the
                // wrap-and-rethrow above.
                queryCheckerEvaluationExists.CleanMemory();

                Memory.ReleaseComObject(checkboxItem);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Every position is derived from the reference items and the form's client width; no
        /// setting values are read. Only Top, Height and Width are assigned, so each moved item
        /// keeps its Left.
        /// </summary>
        private void SetControls(Form form)
        {
            // A null form or any other form type returns before a single item is read or changed.
            if (form == null || form.TypeEx != "138")
                return;

            // The Items collection is fetched once and released in the finally at the end.
            SAPbouiCOM.Items items = form.Items;

            // The label is kept so it can be disabled inside the try and released in the finally.
            var lblBasisOfAccGroups = items.Item("234000008");
            items.Item("234000009");
            items.Item("234000010");

            // Items "114" and "203" are used only as measuring references: the grid for its bottom
            // edge and the panel for the row height.
            var grid = items.Item("114");
            var panel = items.Item("203");

            var ok = items.Item("1");

            // This is the last pixel row covered by item "114". With Top 100 and Height 50 it is
            // 149.
            Int32 gridBottom = grid.Top + grid.Height - 1;
            // The outer area runs from that row down to 15 pixels above the OK button. With OK at
            // Top 500 this is 500 - 15 - 149 = 336.
            Int32 gridHeight = ok.Top - 15 - gridBottom;
            // The outer area is 10 pixels narrower than the form's client area.
            Int32 gridWidth = form.ClientWidth - 10;
            // Only the OK button's Top was needed, so it is released here rather than in the
            // finally.
            Memory.ReleaseComObject(ok);

            // The tab row sits 25 pixels below the grid's bottom edge, so 149 gives 174.
            Int32 edtTop = gridBottom + 25;
            Int32 edtWidth = grid.Height;

            // The inner rectangle starts 19 pixels below the tab row. The 20-pixel-high tabs
            // therefore overlap its first pixel row. With the example numbers, 174 gives 193.
            Int32 panelTop = edtTop + 20 - 1;
            // The inner rectangle starts 44 pixels below the outer one (25 + 19) and is 54 pixels
            // shorter, so its bottom ends 10 pixels above the outer bottom. With 336 this gives
            // 282. It is also 10 pixels narrower.
            Int32 panelHeight = gridHeight - 54;
            Int32 panelWidth = gridWidth - 10;

            // Every line of controls uses the height of item "203" as its row height. Changing
            // that item's height changes the spacing of the whole layout.
            Int32 cbxtxtHeight = panel.Height;

            // The first line of controls sits 10 pixels inside the inner rectangle, at 203 in the
            // example.
            Int32 headerTop = panelTop + 10;

            // Each row top is the previous top plus one row height plus a 1-pixel gap, so rowN_Top
            // = headerTop + N * (cbxtxtHeight + 1). With headerTop 203 and a height of 14,
            // row1_Top is 218, row2_Top is 233 and row21_Top is 518.
            Int32 row1_Top = headerTop + cbxtxtHeight + 1;
            Int32 row2_Top = row1_Top + cbxtxtHeight + 1;
            Int32 row3_Top = row2_Top + cbxtxtHeight + 1;
            Int32 row4_Top = row3_Top + cbxtxtHeight + 1;
            Int32 row5_Top = row4_Top + cbxtxtHeight + 1;
            Int32 row6_Top = row5_Top + cbxtxtHeight + 1;
            Int32 row7_Top = row6_Top + cbxtxtHeight + 1;
            Int32 row8_Top = row7_Top + cbxtxtHeight + 1;
            Int32 row9_Top = row8_Top + cbxtxtHeight + 1;
            Int32 row10_Top = row9_Top + cbxtxtHeight + 1;
            Int32 row11_Top = row10_Top + cbxtxtHeight + 1;
            Int32 row12_Top = row11_Top + cbxtxtHeight + 1;
            Int32 row13_Top = row12_Top + cbxtxtHeight + 1;
            Int32 row14_Top = row13_Top + cbxtxtHeight + 1;
            Int32 row15_Top = row14_Top + cbxtxtHeight + 1;
            Int32 row16_Top = row15_Top + cbxtxtHeight + 1;
            Int32 row17_Top = row16_Top + cbxtxtHeight + 1;
            Int32 row18_Top = row17_Top + cbxtxtHeight + 1;
            Int32 row19_Top = row18_Top + cbxtxtHeight + 1;
            Int32 row20_Top = row19_Top + cbxtxtHeight + 1;
            Int32 row21_Top = row20_Top + cbxtxtHeight + 1;

            // These items are laid out together in one strip at edtTop, each 20 pixels high.
            var headerItems = new List<string>{
                     "PFrGenTab",
                     "PFInvTab",
                     "PFrMOrTab",
                     "PFrMrpTab",
                     "PFrQcTab",
                     "PFrCstTab",
                     "SubTab",
                     "PDC",
                     "SupScTab",
                     "PFrPmTab",
                     "ShRepTab",
            };
            // Each list is one visual line. row1Items go at headerTop, and every later rowNItems
            // goes at row(N-1)_Top, so the list number runs one ahead of the top variable it uses.
            var row1Items = new List<string>
            {
                "DflPMnCbx",
                "BCrteCbx",
                "BCrtecom",
                "DflFrmLbl",
                "MrpCprLbl",
                "QcRGrLbl",
                 "QcRGrCmb",
                 "PstResConf",
                 "PrDcTpLbl",
                 "PdcQyu",
                 "PdcQyuL",
                 "NotLogLbl",
                 "DrShpCbx",
                 "FrceClsCbx",
                "OiWstCbx",
            };
            // This line holds "PDCMemo", which is given ten row heights instead of one.
            var row2Items = new List<string>
            {
                "PostWiPVar",
                "RscMenuCbx",
                "QcIGrLbl",
                "QcIGrCmb",
                "PDCac",
                "PDCacL",
                "SSCCoLbl",
                "SSCCoEdt",
                "SSCOTLbl",
                "SSCOTEdt",
                "SSCEQLbl",
                "SSCEQEdt",
                "PDCMemo",
                "DflDSpL",
                "DflDSp",
                "DflDSLnk",
                "EnbAECbx",
                "InObsCbx",
            };
            var row3Items = new List<string>
            {
                "DflBTmLbl",
                "DflBTmLnk",
                "DflBTmTbx",
                "DflIFrLbl",
                "DflIFrTbx",
                "PrOpt",
                "ExEvalLbl",
                "ExpEval",
                "MrpDImLbl",
                "MrpDImLnk",
                "MrpDImTbx",
                "EnbRCTUCbx",
                "PDCacT",
                "PDCacTL",
                "SSCFQCLbl",
                "SSCFQCEdt",
                "SSCELbl",
                "SSCEEdt",
                "SSCUQLbl",
                "SSCUQEdt",
                "AEUrlLbl",
                "AEUrlEt",
                "OnfsWCbx",
            };
            // Only IDs that end exactly in "Lnk" get the 1-pixel lift. "ExETnk" in this list does
            // not, so it sits on the row top like its neighbours.
            var row4Items = new List<string>
            {
                "gntlbl",
                "gntresedx",
                "DflSTmLbl",
                "DflSTmLnk",
                "DflSTmTbx",
                "DflCFrLbl",
                "DflCFrTbx",
                "PoOpt",
                "ExpETmp",
                "ExETLbl",
                "ExETnk",
                "EnbMTRCbx",
                "Pdcclta",
                "PdccltaL",
                "SSCRetLbl",
                "SSCRetEdt",
                "SSCLLbl",
                "SSCLEdt",
                "SSCOQLbl",
                "SSCOQEdt",
                "MrpHImLbl",
                "MrpHImLnk",
                "MrpHImTbx",
                "AEOPMdx",
                "AEOPMlbl",
                "srcDmdLbl"
            };
            var row5Items = new List<string>
            {
               "rcdlbl",
                "rcdet",
                "DflSFrLbl",
                "DflSFrTbx",
                "UsMFxVrCbx",
                "Pdcrd",
                "PdrdL",
                "RsBQCPCbx",
                "BlockBtCbx",
                "PurReqCbx"
            };
            var row6Items = new List<string>
            {

                "rnmlbl",
                "rnmet",
                "ExpDateCbx",
                "wpexLbl",
                "wpexEdt",
                "DflPFrLbl",
                "DflPFrTbx",
                "DfSPDLbl",
                "MrpOSLbl",
                "PDPaAfD",
                "PDPaAfDL",
                "SSCTPLbl",
                "SSCTPEdt",
                "AutoCrCbx",
                "PurQutCbx"
            };
            var row7Items = new List<string>
            {
                "ConDateCbx",
                 "wpcoLbl",
                 "wpcoEdt",
                 "DflYiTbx",
                 "DflYiLbl",
                "EvlTyL",
                "PDCadtD",
                "PDCadtL",
                "EvalTC",
                "autoIssue",
                 "MORStatLbl",
                 "MORStatCmb",
                 "MrpDPVCbx",
                "PurOrdCbx"
            };
            var row8Items = new List<string>
            {
                "UseSPrcCbx",
                 "SPRLbl",
                 "SPRCmb",
                 "DflIYiTbx",
                 "DflIYiLbl",
                "CPETyL",
                "CPElTC",
                "PDCClChi",
                "autorecpt",
                 "MOROpStLbl",
                 "MOROpStCmb",
                 "BlPurACbx",

            };
            var row9Items = new List<string>
            {
                 "ShelfLbl",
                 "ShelfEdt",
                 "DflCYiTbx",
                 "DflCYiLbl",
                 "SPOLbl",
                 "SPOCmb",
                "SCETyL",
                "SCElTC",
                "SetReSch",
                "GLockRT",
                 "UpdTPrtCbx",
                "SalQutCbx"
            };
            var row10Items = new List<string>
            {
                    "SncPorLbl",
                    "SncPorBtn",
                    "InsLbl",
                    "InsEdt",
                    "DflSYiTbx",
                    "DflSYiLbl",
                    "SGRPoLbl",
                    "SGRPoCmb",
                     "IPRcC",
                    "IPRcL",
                    "RPLGL",
                    "PDPDVL",
                     "PDPDVE",
                     "FrceRsnCbx",
                    "SalOrdCbx"

            };
            var row11Items = new List<string>
            {
                "PDWySetE",
                "PDWySetL",
                "gntprlbl",
                "gntdflprd",
                "CpyTBCbx",
                "BlSaAgCbx"
            };
            var row12Items = new List<string>
            {
                    "MrpLTPDCbx",
                    "BomSncCbx",
                    "manIsTL",
                    "manIsCbx",
                    "manisVil",
                    "manisVi",
                    "DflCbMor",
                    "EnNwCsCbx",
                    "PdcTLS",
                    "PdcTLSL",
                    "PDCSNFWG",
                    "DefStPrLbl",
                    "DefStPrCmb",
                    "ManOrdCbx"
            };
            var row13Items = new List<string>
            {
                    "MrpLTITCbx",
                    "POrSncCbx",
                     "bacIsTL",
                    "bacIsCbx",
                    "bacisVil",
                    "bacisVi",
                    "LnkChMor",
                    "SvCsCvCbx",
                    "SbSIssFP",
                    "PDCIsFoe",
                    "QcEnClTCbx",
                    "StTrRqCbx"
            };
            var row14Items = new List<string>
            {
                    "GRBSLBl",
                    "GRBSCbx",
                    "GRQALBl",
                    "GRQACbx",
                    "SynchDDT",
                    "SynchDDC",
                    "SaveLogCbx",
                    "GetDaTfDb",
                    "dfSchMLbl",
                    "dfSchMCbx",
                    "PDCIsPWfI",
                    "DsbCpRv",
                    "AskPoolCbx",
                    "ResInvCbx"
            };
            var row15Items = new List<string>
            {
                "PFBSLBl",
                "PFBSCbx",
                "PFQALBl",
                "PFQACbx",
                "GRPOCbx",
                "CnlGRPOCbx",
                "DfltPrtyT",
                "DfltPrtyC",
                "ConsRecLbl",
                "PdcAttLbl",
                "CrSFGrpCbx",
                "UsSMiSBCbx",
                "PDCALL",
                "PDCAL",
                "HdSlOrdCbx",
                "RecOrTCbx"
            };
            var row16Items = new List<string>
            {
                "BQTLbl",
                "BQTCbx",
                "ProCrtCbx",
                "ConsPurCbx",
                "PDCAtMOR",
                "UCSOLCbx",
                "PDCSynLin",
                "EnMrPCRCbx",
                "RefMorLbl",
                "RefMorCmb",
                "HdRiRpCbx"

            };
            var row17Items = new List<string>
            {
                     "Revback",
                    "Revman",
                     "OpQtyCbx",
                     "ConsInvCbx",
                     "PDCAtBOM",
                     "MInSCrCbx",
                     "PDCBTL",
                     "PDCBT",
                     "LimDtFrLbl",
                     "LimDtFrEt",
                     "LimDtToLbl",
                     "LimDtToEt"
            };
            var row18Items = new List<string>
            {
                "ConsMorCbx",
                "MaxSCrCbx",
                "PDCAtIDT",
                "PDCFrTr",
                "DCDTypeLbl",
                "DCDTypeCmb"
            };
            var row19Items = new List<string>
            {
                  "RscBlcCbx",
                "IsReQtyCbx",
                "NoCFxBfCbx",
                "PDCShAT",
                "DCDPLLbl",
                "DCDPLCmb",
                 "rcpMode",
                 "rcpModeL"
            };
            var row20Items = new List<string>
            {
                "RelGanCbx",
                "AABPOCbx",
                "AABPOLbl",
                "HdDimBfCbx",
                "issMode",
                "issModeL",
                "PDCDrOW",
                "MRPMtdCbx",
                "MrpMtdLbl"
            };
            var row21Items = new List<string>
            {
                   "OMSOACbx",
                    "OMSOALbl",
                    "CpClPRCbx",
                    "PDCConEvW"
            };
            var row22Items = new List<string>
            {
                "AskAllCbx",
                "NoColBtCbx",
                "PDCWRM",
                "PDCWRMLbl",
                "UpRecDat",
                "ConnTmLbl",
                "ConnTmEt",
                "CommTmLbl",
                "CommTmEt"
            };

            // All moves happen inside the try, so the finally still releases the reference items
            // if a lookup or assignment fails. Items moved before such a failure keep their new
            // positions.
            try
            {
                lblBasisOfAccGroups.Enabled = false;

                // The outer rectangle's top lands on gridBottom, which overlaps the last pixel row
                // of item "114". It fills the space down to 15 pixels above OK.
                var grd = items.Item("PrcFrcRct");
                grd.Height = gridHeight;
                grd.Width = gridWidth;
                grd.Top = gridBottom;
                Memory.ReleaseComObject(grd);

                // The inner rectangle is placed inside the outer one using the offsets computed
                // earlier.
                var pnl = items.Item("PFcIntRct");
                pnl.Height = panelHeight;
                pnl.Width = panelWidth;
                pnl.Top = panelTop;
                Memory.ReleaseComObject(pnl);

                // Each tab is 20 pixels high starting at edtTop. That ends one pixel below
                // panelTop, so the tabs sit on the inner rectangle's edge.
                foreach (var item in headerItems)
                {
                    items.Item(item).Top = edtTop;
                    items.Item(item).Height = 20;
                }

                // Top is set before the "Lnk" check, so the 1-pixel lift is relative to the new
                // line position and not to where the item was before.
                foreach (var item in row1Items)
                {
                    items.Item(item).Top = headerTop;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row2Items)
                {
                    items.Item(item).Top = row1_Top;
                    // The memo spans ten row heights, 140 pixels with a height of 14. That is
                    // slightly less than the 150 pixels taken by ten lines with their gaps. The
                    // lines below it still get their normal tops.
                    if (items.Item(item).UniqueID == "PDCMemo")
                        items.Item(item).Height = cbxtxtHeight * 10;
                    else
                        items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                // This loop and the ones that follow repeat the same pattern one line further
                // down. Each uses the top computed for the preceding row number.
                foreach (var item in row3Items)
                {
                    items.Item(item).Top = row2_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row4Items)
                {
                    items.Item(item).Top = row3_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row5Items)
                {
                    items.Item(item).Top = row4_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row6Items)
                {
                    items.Item(item).Top = row5_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row7Items)
                {
                    items.Item(item).Top = row6_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row8Items)
                {
                    items.Item(item).Top = row7_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row9Items)
                {
                    items.Item(item).Top = row8_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row10Items)
                {
                    items.Item(item).Top = row9_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row11Items)
                {
                    items.Item(item).Top = row10_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }
                // row12Items go on row11_Top. With the example numbers that is 203 + 11 * 15 =
                // 368.
                foreach (var item in row12Items)
                {
                    items.Item(item).Top = row11_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row13Items)
                {
                    items.Item(item).Top = row12_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row14Items)
                {
                    items.Item(item).Top = row13_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row15Items)
                {
                    items.Item(item).Top = row14_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row16Items)
                {
                    items.Item(item).Top = row15_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row17Items)
                {
                    items.Item(item).Top = row16_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row18Items)
                {
                    items.Item(item).Top = row17_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row19Items)
                {
                    items.Item(item).Top = row18_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row20Items)
                {
                    items.Item(item).Top = row19_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                foreach (var item in row21Items)
                {
                    items.Item(item).Top = row20_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                // The last list goes on row21_Top, the twenty-second line. With the example
                // numbers it starts at 518 and ends at 532.
                foreach (var item in row22Items)
                {
                    items.Item(item).Top = row21_Top;
                    items.Item(item).Height = cbxtxtHeight;
                    if (item.EndsWith("Lnk"))
                        items.Item(item).Top -= 1;
                }

                // Buttons "1" and "2" are pinned 35 pixels above the client bottom. This is
                // separate from the tops computed above, which used the OK button's earlier
                // position. With a ClientHeight of 560, both move to 525.
                items.Item("1").Top = form.ClientHeight - 35;
                items.Item("2").Top = form.ClientHeight - 35;
                // "CompCnfBtn" shares the line of row3Items, since both use row2_Top.
                items.Item("CompCnfBtn").Top = row2_Top;
            }
            catch (Exception e)
            {
                // The exception is rewrapped with the same message, and the original is kept as
                // InnerException.
                throw new Exception(e.Message, e);
            }
            finally
            {
                // These references and the collection are released on every path. The OK button
                // and the two rectangles were already released earlier, so they do not appear
                // here.
                Memory.ReleaseComObject(lblBasisOfAccGroups);
                Memory.ReleaseComObject(grid);
                Memory.ReleaseComObject(panel);
                Memory.ReleaseComObject(items);
            }
        }
    }
}

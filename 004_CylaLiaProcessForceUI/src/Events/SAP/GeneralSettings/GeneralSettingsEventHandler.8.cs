/*
 * Lays out the add-on's controls on form type 138 as a stacked grid of rows. It also reads the
 * add-on's configuration record and runs a query that decides whether Post Resource Confirmation
 * can be set. SetControls derives every position from three anchors on the form: the bottom of
 * item 114, the current top of the OK button (item 1) and the height of item 203. Each data row
 * then sits one control height plus one pixel below the previous row. Both UI helpers fetch COM
 * items from the form's Items collection and rethrow failures wrapped in a new Exception that
 * keeps the original as its inner exception.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.SAP.GeneralSettings
{
    /// <summary>
    /// Handles item events for form type "138", the attribute argument. SetControls checks TypeEx
    /// against the same string before it touches any item, so other forms are left unchanged.
    /// </summary>
    [EnableEvent("138")]
    internal class GeneralSettingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Loads the add-on's single configuration record from the DORBEFEN_Config general service.
        /// The record is always looked up by Code "1", so exactly one configuration row is
        /// expected.
        /// </summary>
        private SAPbobsCOM.GeneralData GetGeneralData()
        {
            // The general service is resolved through the shared company connection in
            // ConnectionHolder, so a connected company is required before this call.
            SAPbobsCOM.GeneralService oGeneralService = CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService().GetGeneralService("DORBEFEN_Config");
            // The parameter object is created by the same service it will be passed back to. If a
            // different type came back, the as-cast would yield null and the next line would throw
            // NullReferenceException.
            SAPbobsCOM.GeneralDataParams GeneralDataParams = oGeneralService.GetDataInterface(SAPbobsCOM.GeneralServiceDataInterfaces.gsGeneralDataParams) as SAPbobsCOM.GeneralDataParams;
            GeneralDataParams.SetProperty("Code", "1");
            return oGeneralService.GetByParams(GeneralDataParams);
        }

        /// <summary>
        /// Reports through enabled whether Post Resource Confirmation may be used, based on the
        /// first column of the first row of the query result. An empty result leaves enabled false.
        /// A positive value also gives false, and zero or a negative value gives true. With a row
        /// present, the PstResConf checkbox has its Editable auto-managed attribute set to false,
        /// passing -1 as the form-mode argument.
        /// </summary>
        private void SetPostResourceConfirmationCheckBox(SAPbouiCOM.Form form, out bool enabled)
        {
            var items = form.Items;
            var checkBox = items.Item("PstResConf");

            // Assigned before the query so the out value is already false when the record set has
            // no rows and neither branch runs.
            enabled = false;
            // Runs before the try block, so an exception from the query reaches the caller without
            // the wrapping message used below.
            var rs = new API.Queries.SystemQueries.BaseSystemQueries().EnablePostResourceConfirmation("");

            try
            {
                if (rs.RecordCount > 0)
                {
                    // Moves to the first row so Fields reads that row's column 0.
                    rs.MoveFirst();

                    // The value is unboxed straight to int. A boxed value of any other numeric
                    // type throws InvalidCastException, which the catch wraps with the checkbox
                    // message.
                    if ((int)rs.Fields.Item(0).Value > 0)
                    {
                        checkBox.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        enabled = false;
                    }
                    else
                    {
                        checkBox.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        enabled = true;
                    }
                }
            }
            catch (Exception __exception)
            {
                // Wraps any failure inside the try, including the cast and the attribute call,
                // with a message naming the checkbox and the original as inner exception.
                throw new Exception("Attempt to enable/disable the Post Resource Confirmation checkbox failed.", __exception);
            }
            finally
            {
                // Runs on success and after the wrapped failure alike. The record set is freed and
                // both COM references taken at the top of the method are released in every path
                // through the try.
                rs.CleanMemory();
                Core.DI.Tools.Memory.ReleaseComObject(checkBox);
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Repositions the tab buttons, two border rectangles, 23 rows of controls and three
        /// buttons. Worked example with item 114 at Top 100 and Height 20, OK at Top 500,
        /// ClientWidth 800 and item 203 Height 14: newTop1 = 119, newHeight1 = 500 - 15 - 119 = 366
        /// and newWidth1 = 790. This gives oneButtonTop = 144, newTop = 163, newHeight = 312,
        /// newWidth = 780 and secondButtonTop = 173. Each later row adds 15, so the 23rd row lands
        /// at 173 + 22 * 15 = 503.
        /// </summary>
        private void SetControls(SAPbouiCOM.Form form)
        {
            // A null form or any other form type returns before any item is fetched or moved.
            if (form == null || form.TypeEx != "138") return;

            Items items = form.Items;
            Item outerPage = items.Item("234000008");
            Item innerPage = items.Item("234000009");
            Item innerPage1 = items.Item("234000010");
            Item buttonPosition = items.Item("114");
            Item lckCtrl = items.Item("203"); //item do bazowania


            Item cmdOK = items.Item("1");
            // The outer rectangle starts one pixel above the bottom edge of item 114; for Top 100
            // and Height 20 that is 119.
            int newTop1 = buttonPosition.Top + buttonPosition.Height - 1;
            // The height stops 15 pixels above the OK button's current top. It is measured before
            // the button is moved to MaxHeight - 35 at the end of the method, so the rectangle
            // follows the button's earlier position.
            int newHeight1 = cmdOK.Top - 15 - newTop1;
            // Leaves a 10-pixel margin off the form's client width.
            int newWidth1 = form.ClientWidth - 10;
            // Only cmdOK's Top was needed, so the reference is released at once. The button is
            // fetched again by ID "1" when it is moved at the end.
            Core.DI.Tools.Memory.ReleaseComObject(cmdOK);

            int oneButtonTop = newTop1 + 25; // first row of controls top
            // The inner rectangle begins at the bottom of the 20-pixel tab buttons less one pixel,
            // so it touches their lower edge.
            int newTop = oneButtonTop + 20 - 1;
            // The inner rectangle is 54 pixels shorter and, on the next line, 10 pixels narrower
            // than the outer one, so it nests inside it.
            int newHeight = newHeight1 - 54;
            int newWidth = newWidth1 - 10;
            // Item 203's height serves both as the height given to every data-row control and as
            // the row pitch, with one extra pixel between rows.
            int controlHeight = lckCtrl.Height;
            // The first data row sits 10 pixels below the inner rectangle's top.
            int secondButtonTop = newTop + 10;

            // Each row top is the previous top plus controlHeight plus one, and the chain
            // continues the same way down to twentyThreeRowControlTop.
            int thirdRowButtonTop = secondButtonTop + (controlHeight) + 1;
            int fourthRowControlTop = thirdRowButtonTop + (controlHeight) + 1;
            int fifthRowButtonTop = fourthRowControlTop + (controlHeight) + 1;

            int sixtRowControlTop = fifthRowButtonTop + (controlHeight) + 1;
            int seventhRowButtonTop = sixtRowControlTop + (controlHeight) + 1;
            int eighthRowctrlTop = seventhRowButtonTop + (controlHeight) + 1;

            int nineRowControlTop = eighthRowctrlTop + (controlHeight) + 1;
            int tenthRowButtonTop = nineRowControlTop + (controlHeight) + 1;
            int eleventhRowControlTop = tenthRowButtonTop + (controlHeight) + 1;

            int twelfthRowButtonTop = eleventhRowControlTop + (controlHeight) + 1;
            int thirteenButtonTop = twelfthRowButtonTop + (controlHeight) + 1;
            int fourteenRowButtonTop = thirteenButtonTop + (controlHeight) + 1;

            int fifteenRowButtonTop = fourteenRowButtonTop + (controlHeight) + 1;
            int sixteenRowButtonTop = fifteenRowButtonTop + (controlHeight) + 1;
            int seventeenRowButtonTop = sixteenRowButtonTop + (controlHeight) + 1;

            // Computed from seventeenRowButtonTop, this is the seventeenth data row counting
            // secondButtonTop as the first, and it holds controlsOnFrom17 despite its name.
            int fourteenRowControlTop = seventeenRowButtonTop + (controlHeight) + 1;
            int eighteenRowControlTop = fourteenRowControlTop + (controlHeight) + 1;
            int nineteenRowControlTop = eighteenRowControlTop + (controlHeight) + 1;

            int twentyRowControlTop = nineteenRowControlTop + (controlHeight) + 1;
            int twentyOneRowControlTop = twentyRowControlTop + (controlHeight) + 1;
            int twentyTwoRowControlTop = twentyOneRowControlTop + (controlHeight) + 1;

            int twentyThreeRowControlTop = twentyTwoRowControlTop + (controlHeight) + 1;

            #region Controls on 1st tab
            // Item IDs placed together on the oneButtonTop row, each forced to a height of 20
            // pixels.
            var controlsOnOneTab = new System.Collections.Generic.List<string>()
            {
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
                "ShRepTab"
            };

            // Each list from here on is one grid row: this list goes on secondButtonTop, and list
            // N goes on the Nth data row. A control's row is decided only by which list names it,
            // so moving a control means moving its ID to another list.
            var controlsOnOneTabForm1 = new System.Collections.Generic.List<string>()
            {
                "DflPMnCbx", "BCrteCbx", "BCrtecom", "DflFrmLbl", "MrpCprLbl", "QcRGrLbl", "QcRGrCmb", "PstResConf",
                "PrDcTpLbl", "PdcQyu", "PdcQyuL", "NotLogLbl", "DrShpCbx", "FrceClsCbx", "OiWstCbx"
            };

            var controlsOnForm2 = new System.Collections.Generic.List<string>()
            {
                "PostWiPVar", "RscMenuCbx", "QcIGrLbl", "QcIGrCmb", "PDCac", "PDCacL", "SSCCoLbl", "SSCCoEdt", "SSCOTLbl", "SSCOTEdt",
                "SSCEQLbl","SSCEQEdt","PDCMemo", "DflDSpL", "DflDSp", "DflDSLnk", "EnbAECbx", "InObsCbx", "AutRtioCbx"
            };

            var controlsOnForm3 = new System.Collections.Generic.List<string>()
            {
                "DflBTmLbl", "DflBTmLnk", "DflBTmTbx", "DflIFrLbl", "DflIFrTbx", "PrOpt", "ExEvalLbl", "ExpEval", "MrpDImLbl",
                "MrpDImLnk", "MrpDImTbx", "EnbRCTUCbx", "PDCacT", "PDCacTL", "SSCFQCLbl", "SSCFQCEdt", "SSCELbl", "SSCEEdt",
                "SSCUQLbl", "SSCUQEdt", "AEUrlLbl", "AEUrlEt","OnfsWCbx"
            };

            var controlsOnForm4 = new System.Collections.Generic.List<string>()
	        {
                "gntlbl", "gntresedx", "DflSTmLbl", "DflSTmLnk", "DflSTmTbx", "DflCFrLbl", "DflCFrTbx", "PoOpt", "ExpETmp",
		        "ExETLbl", "ExETnk", "EnbMTRCbx", "Pdcclta", "PdccltaL", "SSCRetLbl", "SSCRetEdt", "SSCLLbl", "SSCLEdt",
		        "SSCOQLbl", "SSCOQEdt", "MrpHImLbl", "MrpHImLnk", "MrpHImTbx", "AEOPMdx", "AEOPMlbl", "srcDmdLbl", "RollFaCbx"
            };

            var controlsOnForm5 = new System.Collections.Generic.List<string>()
            {
                "rcdlbl", "rcdet", "DflSFrLbl", "DflSFrTbx", "UsMFxVrCbx", "Pdcrd","PdrdL", "RsBQCPCbx", "BlockBtCbx", "PurReqCbx"
            };

            var controlsOnForm6 = new System.Collections.Generic.List<string>()
            {
                "rnmlbl", "rnmet", "ExpDateCbx", "wpexLbl", "wpexEdt", "DflPFrLbl", "DflPFrTbx", "DfSPDLbl", "MrpOSLbl", "PDPaAfD", "PDPaAfDL",
                "SSCTPLbl", "SSCTPEdt", "AutoCrCbx", "PurQutCbx"
            };

            var controlsOnForm7 = new System.Collections.Generic.List<string>()
            {
                "ConDateCbx", "wpcoLbl", "wpcoEdt", "DflYiTbx", "DflYiLbl", "EvlTyL", "PDCadtD", "PDCadtL", "EvalTC", "autoIssue",
                "MORStatLbl", "MORStatCmb", "Qc1TestCbx", "MrpDPVCbx", "PurOrdCbx"
            };

            var controlsOnFrom8 = new System.Collections.Generic.List<string>()
            {
                "UseSPrcCbx", "SPRLbl", "SPRCmb", "DflIYiTbx", "DflIYiLbl", "CPETyL", "CPElTC", "PDCClChi", "autorecpt", "MOROpStLbl", "MOROpStCmb", "BlPurACbx"
            };

            var controlsOnFrom9 = new System.Collections.Generic.List<string>()
            {
                "ShelfLbl", "ShelfEdt", "DflCYiTbx", "DflCYiLbl", "SPOLbl", "SPOCmb", "SCETyL", "SCElTC", "SetReSch", "GLockRT", "UpdTPrtCbx", "SalQutCbx"
            };

            var controlsOnFrom10 = new System.Collections.Generic.List<string>()
            {
                "SncPorLbl", "SncPorBtn", "InsLbl", "InsEdt", "DflSYiTbx", "DflSYiLbl", "SGRPoLbl", "SGRPoCmb", "IPRcC", "IPRcL", "RPLGL", "PDPDVL", "PDPDVE"
                , "FrceRsnCbx", "SalOrdCbx"
            };

            var controlsOnFrom11 = new System.Collections.Generic.List<string>()
            {
                "PDWySetE", "PDWySetL", "gntprlbl", "gntdflprd", "CpyTBCbx", "BlSaAgCbx"
            };

            var controlsOnFrom12 = new System.Collections.Generic.List<string>()
            {
                "MrpLTPDCbx", "BomSncCbx", "manIsTL", "manIsCbx", "manisVil", "manisVi", "DflCbMor", "PdcTLS", "PdcTLSL", "PDCSNFWG", "DefStPrLbl", "DefStPrCmb", "ManOrdCbx"
            };

            var controlsOnFrom13 = new System.Collections.Generic.List<string>()
            {
                "MrpLTITCbx", "POrSncCbx", "bacIsTL", "bacIsCbx", "bacisVil", "bacisVi", "LnkChMor", "SvCsCvCbx", "SbSIssFP", "PDCIsFoe", "QcEnClTCbx", "StTrRqCbx"
            };

            var controlsOnFrom14 = new System.Collections.Generic.List<string>()
            {
                "GRBSLBl", "GRBSCbx", "GRQALBl", "GRQACbx", "SynchDDT", "SynchDDC", "SaveLogCbx", "GetDaTfDb",
                "dfSchMLbl", "dfSchMCbx", "PDCIsPWfI", "DsbCpRv", "AskPoolCbx", "ResInvCbx"
            };

            var controlsOnFrom15 = new System.Collections.Generic.List<string>()
            {
                "PFBSLBl", "PFBSCbx", "PFQALBl", "PFQACbx", "GRPOCbx", "CnlGRPOCbx", "DfltPrtyT", "DfltPrtyC", "ConsRecLbl", "PdcAttLbl", "CrSFGrpCbx", "UsSMiSBCbx", "PDCALL", "PDCAL", "HdSlOrdCbx", "RecOrTCbx"
            };

            var controlsOnFrom16 = new System.Collections.Generic.List<string>()
            {
                "BQTLbl", "BQTCbx", "ProCrtCbx", "ConsPurCbx", "PDCAtMOR", "UCSOLCbx", "DURSOCbx", "PDCSynLin", "EnMrPCRCbx", "RefMorLbl", "RefMorCmb", "HdRiRpCbx"
            };

            var controlsOnFrom17 = new System.Collections.Generic.List<string>()
            {
                "Revback", "Revman", "OpQtyCbx", "ConsInvCbx", "PDCAtBOM", "MInSCrCbx", "PDCBTL", "PDCBT", "LimDtFrLbl", "LimDtFrEt", "LimDtToLbl", "LimDtToEt"
            };

            var controlsOnFrom18 = new System.Collections.Generic.List<string>()
            {
                "ConsMorCbx", "MaxSCrCbx", "PDCAtIDT", "PDCFrTr", "DCDTypeLbl", "DCDTypeCmb", "EMoDlDtLbl", "EMoDlDtCmb"
            };

            var controlsOnFrom19 = new System.Collections.Generic.List<string>()
            {
                "RscBlcCbx", "IsReQtyCbx", "NoCFxBfCbx", "PDCShAT", "PrLstGL", "DCDPLCmb", "rcpMode", "rcpModeL"
            };

            var controlsOnFrom20 = new System.Collections.Generic.List<string>()
            {
                "RelGanCbx", "AABPOCbx", "AABPOLbl", "HdDimBfCbx", "issMode", "issModeL", "PDCDrOW", "MRPMtdCbx", "MrpMtdLbl", "PrLstCT"
            };

            var controlsOnFrom21 = new System.Collections.Generic.List<string>()
            {
                "OMSOACbx", "OMSOALbl", "CpClPRCbx", "ReFMor", "PDCConEvW", "PDCAirM", "sapMrpEd", "dfspMrp"
            };

            var controlsOnFrom22 = new System.Collections.Generic.List<string>()
            {
                "AskAllCbx", "NoColBtCbx", "PDCWRM", "PDCWRMLbl", "UpRecDat", "ConnTmLbl", "ConnTmEt", "CommTmLbl", "CommTmEt", "PDCDOb"
            };

            var controlsOnFrom23 = new System.Collections.Generic.List<string>()
            {
                "OpSchFr", "GantLimEd", "GantLimLb", "AccSnapCbx"
            };
            #endregion
            // All moves run inside one try in list order. A failure on any item stops the
            // remaining rows, and items already moved keep their new positions.
            try
            {
                outerPage.Enabled = false;

                // The outer rectangle takes the size and top computed from item 114, the OK button
                // and the client width.
                Item borderConnSettings = items.Item("PrcFrcRct");
                borderConnSettings.Height = newHeight1;
                borderConnSettings.Width = newWidth1;
                borderConnSettings.Top = newTop1;

                // The inner rectangle uses the derived values: tab row plus 19, outer height minus
                // 54, outer width minus 10.
                Item innerBorderConnSettings = items.Item("PFcIntRct");
                innerBorderConnSettings.Height = newHeight;
                innerBorderConnSettings.Width = newWidth;
                innerBorderConnSettings.Top = newTop;

                // Tab-row items ignore controlHeight and get the fixed 20 pixels that newTop
                // assumes.
                foreach (var cName in controlsOnOneTab)
                {
                    items.Item(cName).Top = oneButtonTop;
                    items.Item(cName).Height = 20;
                }
                foreach (var cName in controlsOnOneTabForm1)
                {
                    items.Item(cName).Top = secondButtonTop;
                    items.Item(cName).Height = controlHeight;

                    // IDs ending in "Lnk" are placed one pixel above their row top; the same
                    // adjustment repeats in every following row loop.
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                #region set parameters
                foreach (var cName in controlsOnForm2)
                {
                    items.Item(cName).Top = thirdRowButtonTop;
                    // The check uses the item's UniqueID. PDCMemo gets ten control heights (140
                    // pixels at a height of 14), so it reaches down across the space of the next
                    // nine rows.
                    if (items.Item(cName).UniqueID == "PDCMemo")
                        items.Item(cName).Height = 10 * controlHeight;
                    else
                        items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnForm3)
                {
                    items.Item(cName).Top = fourthRowControlTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnForm4)
                {
                    items.Item(cName).Top = fifthRowButtonTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }

                foreach (var cName in controlsOnForm5)
                {
                    items.Item(cName).Top = sixtRowControlTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnForm6)
                {
                    items.Item(cName).Top = seventhRowButtonTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnForm7)
                {
                    items.Item(cName).Top = eighthRowctrlTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnFrom8)
                {
                    items.Item(cName).Top = nineRowControlTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnFrom9)
                {
                    items.Item(cName).Top = tenthRowButtonTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnFrom10)
                {
                    items.Item(cName).Top = eleventhRowControlTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnFrom11)
                {
                    items.Item(cName).Top = twelfthRowButtonTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnFrom12)
                {
                    items.Item(cName).Top = thirteenButtonTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnFrom13)
                {
                    items.Item(cName).Top = fourteenRowButtonTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnFrom14)
                {
                    items.Item(cName).Top = fifteenRowButtonTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnFrom15)
                {
                    items.Item(cName).Top = sixteenRowButtonTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnFrom16)
                {
                    items.Item(cName).Top = seventeenRowButtonTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnFrom17)
                {
                    // The seventeenth list takes fourteenRowControlTop, the row directly after
                    // seventeenRowButtonTop.
                    items.Item(cName).Top = fourteenRowControlTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                #endregion
                // The remaining lists follow the same pattern: rows 18 to 23 use
                // eighteenRowControlTop through twentyThreeRowControlTop.
                foreach (var cName in controlsOnFrom18)
                {
                    items.Item(cName).Top = eighteenRowControlTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnFrom19)
                {
                    items.Item(cName).Top = nineteenRowControlTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnFrom20)
                {
                    items.Item(cName).Top = twentyRowControlTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnFrom21)
                {
                    items.Item(cName).Top = twentyOneRowControlTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnFrom22)
                {
                    items.Item(cName).Top = twentyTwoRowControlTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }
                foreach (var cName in controlsOnFrom23)
                {
                    items.Item(cName).Top = twentyThreeRowControlTop;
                    items.Item(cName).Height = controlHeight;
                    if (cName.EndsWith("Lnk")) items.Item(cName).Top -= 1;
                }



                // OK and Cancel, items 1 and 2, are placed 35 pixels above the form's MaxHeight,
                // independent of the row grid. This happens after the outer rectangle was sized
                // from the OK button's earlier top.
                items.Item("1").Top = form.MaxHeight - 35;
                items.Item("2").Top = form.MaxHeight - 35;
                // CompCnfBtn shares the top of the fourth-row controls, the controlsOnForm3 list.
                items.Item("CompCnfBtn").Top = fourthRowControlTop;

            }
            catch (Exception __exception)
            {
                // Keeps the same message and attaches the original as inner exception, so callers
                // always receive a plain Exception from this method's layout work.
                throw new Exception(__exception.Message, __exception);
            }
        }
    }
}

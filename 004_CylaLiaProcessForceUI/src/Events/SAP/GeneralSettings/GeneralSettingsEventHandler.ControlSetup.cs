/*
 * Reads configuration and lays out settings controls through the SAP Business One DI and UI APIs.
 * GetGeneralData loads the record with Code "1" from the DORBEFEN_Config general service.
 * SetPostResourceConfirmationCheckBox runs a system query and makes the PstResConf item editable
 * or read-only in every form mode, reporting the outcome through its out parameter. SetControls
 * acts only on a non-null form whose TypeEx is "138": it measures a few existing items to derive a
 * frame, a tab strip and 22 evenly spaced row tops, then moves more than 250 item IDs onto that
 * grid. The two UI methods release in finally blocks the COM wrappers they obtain before their
 * try, so those are freed even when a step throws.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Queries.SystemQueries;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.GeneralSettings
{
    internal partial class GeneralSettingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Reads record "1" of the DORBEFEN_Config general service. GetByParams throws if that record
        /// does not exist.
        /// </summary>
        private SAPbobsCOM.GeneralData GetGeneralData()
        {
            // Gets the general service by its registered name through the company connection held
            // in ConnectionHolder.
            SAPbobsCOM.GeneralService generalService = CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService().GetGeneralService("DORBEFEN_Config");
            SAPbobsCOM.GeneralDataParams key = (SAPbobsCOM.GeneralDataParams)generalService.GetDataInterface(SAPbobsCOM.GeneralServiceDataInterfaces.gsGeneralDataParams);
            // The key holds only the Code field, and it is fixed to "1", so every call reads the
            // same single settings record.
            key.SetProperty("Code", "1");
            SAPbobsCOM.GeneralData retval;
            retval = generalService.GetByParams(key);
            return retval;
        }
        /// <summary>
        /// enabled ends up true only when the query returns a row whose first field is 0 or less.
        /// When there are no rows, or the value is positive, it stays false. In every case where a
        /// row exists, the checkbox is made editable in all form modes (-1) only when enabled is true.
        /// </summary>
        private void SetPostResourceConfirmationCheckBox(SAPbouiCOM.Form form, out bool enabled)
        {
            // Both the collection and the item wrapper are released in the finally below, the item
            // before the collection it came from.
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item postResourceConfirmation = items.Item("PstResConf");
            // Starts as false, so a query that returns no rows reports false and leaves the item's
            // editable setting as it was.
            enabled = false;
            // The system query is called with an empty string argument. The recordset it returns
            // is cleaned in the finally whatever the outcome.
            CTRecordset recordSet = new BaseSystemQueries().EnablePostResourceConfirmation("");
            try
            {
                // With zero rows neither branch runs and the checkbox keeps its current
                // editability.
                if (recordSet.RecordCount > 0)
                {
                    recordSet.MoveFirst();
                    // Only the first field of the first row is read, and it is unboxed straight to
                    // int, so a value of another type throws inside the try. For example, 3 makes
                    // the item read-only and returns false, while 0 or any negative value makes it
                    // editable and returns true.
                    if ((int)recordSet.Fields.Item(0).Value > 0)
                    {
                        // The -1 applies the rule to all form modes, and mvb_False makes the
                        // checkbox non-editable in each of them.
                        postResourceConfirmation.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                        enabled = false;
                    }
                    else
                    {
                        // mvb_True makes the checkbox editable in all form modes.
                        postResourceConfirmation.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                        enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Wraps any failure, including the int cast above, in a new exception that keeps
                // the original as its inner exception.
                throw new Exception("Attempt to enable/disable the Post Resource Confirmation checkbox failed.", ex);
            }
            finally
            {
                // Runs on success and on failure, freeing the recordset and then the two UI
                // wrappers obtained above.
                recordSet.CleanMemory();
                Memory.ReleaseComObject(postResourceConfirmation);
                Memory.ReleaseComObject(items);
            }
        }
        /// <summary>
        /// Repositions the settings controls on one vertical grid measured from items already on
        /// the form. The layout depends on the OK button's position at the time of the call,
        /// because that position bounds the frame's height before the buttons themselves are moved.
        /// </summary>
        private void SetControls(SAPbouiCOM.Form form)
        {
            // A null form or any other form type leaves the form untouched.
            if (form != null && form.TypeEx == "138")
            {
                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item tabRefernece = items.Item("234000008");
                SAPbouiCOM.Item tabRefernece2 = items.Item("234000009");
                SAPbouiCOM.Item tabRefernece3 = items.Item("234000010");
                // Items 114 and 203 only serve as measuring references. The separator fixes where
                // the frame starts, and the field's height becomes the height of every grid row.
                SAPbouiCOM.Item itemSeparator = items.Item("114");
                SAPbouiCOM.Item referenceField = items.Item("203");
                // The OK button is read only for its current Top, which bounds the frame's height,
                // and its wrapper is released right after that read.
                SAPbouiCOM.Item okButton = items.Item("1");
                // The frame starts one pixel above the separator's bottom edge, so the two
                // overlap. Example: a separator with Top 100 and Height 2 gives frameTop 101.
                int frameTop = itemSeparator.Top + itemSeparator.Height - 1;
                // The frame ends 15 pixels above the OK button's current top. Example: OK Top 400
                // with frameTop 101 gives a height of 284.
                int height = okButton.Top - 15 - frameTop;
                // Ten pixels narrower than the client area, so a ClientWidth of 600 gives a frame
                // 590 wide.
                int frameWidth = form.ClientWidth - 10;
                Memory.ReleaseComObject(okButton);
                // The tab strip sits 25 pixels below the frame top, 126 in the running example,
                // and each tab is later given a fixed height of 20.
                int tabTop = frameTop + 25;
                int separatorHeight = itemSeparator.Height;
                // The inner frame starts one pixel above the bottom of the 20-pixel tab strip, so
                // they overlap: 126 + 20 - 1 = 145.
                int innerTop = tabTop + 20 - 1;
                // The inner frame is 54 pixels shorter and 10 pixels narrower than the outer
                // frame, 230 by 580 in the example.
                int innerHeight = height - 54;
                int innerWidth = frameWidth - 10;
                // Every row has the reference field's height, and each next row starts rowHeight +
                // 1 below the previous one, leaving a one-pixel gap between rows.
                int rowHeight = referenceField.Height;
                // The first row sits 10 pixels into the inner frame. With rowHeight 14 this gives
                // row1Top 155 and row2Top 170, and in general rowNTop = 155 + (N - 1) * 15, so
                // row22Top is 470.
                int row1Top = innerTop + 10;
                int row2Top = row1Top + rowHeight + 1;
                int row3Top = row2Top + rowHeight + 1;
                int row4Top = row3Top + rowHeight + 1;
                int row5Top = row4Top + rowHeight + 1;
                int row6Top = row5Top + rowHeight + 1;
                int row7Top = row6Top + rowHeight + 1;
                int row8Top = row7Top + rowHeight + 1;
                int row9Top = row8Top + rowHeight + 1;
                int row10Top = row9Top + rowHeight + 1;
                int row11Top = row10Top + rowHeight + 1;
                int row12Top = row11Top + rowHeight + 1;
                int row13Top = row12Top + rowHeight + 1;
                int row14Top = row13Top + rowHeight + 1;
                int row15Top = row14Top + rowHeight + 1;
                int row16Top = row15Top + rowHeight + 1;
                int row17Top = row16Top + rowHeight + 1;
                int row18Top = row17Top + rowHeight + 1;
                int row19Top = row18Top + rowHeight + 1;
                int row20Top = row19Top + rowHeight + 1;
                int row21Top = row20Top + rowHeight + 1;
                int row22Top = row21Top + rowHeight + 1;
                // Every tab item receives tabTop and a height of 20, independent of rowHeight.
                List<string> tabIds = new List<string>(new string[10]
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
                    "PFrPmTab"
                });
                // Each rowNIds list names the items whose Top becomes rowNTop. Labels, edit
                // fields, combos, checkboxes and link buttons share a row by sharing a list, and
                // the lists differ in length.
                List<string> row1Ids = new List<string>(new string[14]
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
                    "FrceClsCbx"
                });
                // PDCMemo in this list is the only item given a height other than rowHeight or the
                // tabs' 20.
                List<string> row2Ids = new List<string>(new string[17]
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
                    "EnbAECbx"
                });
                // CompCnfBtn is not listed here, but it is also aligned to row3Top at the end of
                // the try.
                List<string> row3Ids = new List<string>(new string[22]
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
                    "AEUrlEt"
                });
                // As in every row list, IDs ending in "Lnk" here, DflSTmLnk and MrpHImLnk, end up
                // one pixel above the row top.
                List<string> row4Ids = new List<string>(new string[25]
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
                    "AEOPMlbl"
                });
                List<string> row5Ids = new List<string>(new string[9]
                {
                    "rcdlbl",
                    "rcdet",
                    "DflSFrLbl",
                    "DflSFrTbx",
                    "UsMFxVrCbx",
                    "Pdcrd",
                    "PdrdL",
                    "RsBQCPCbx",
                    "BlockBtCbx"
                });
                List<string> row6Ids = new List<string>(new string[14]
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
                    "AutoCrCbx"
                });
                List<string> row7Ids = new List<string>(new string[13]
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
                    "MrpDPVCbx"
                });
                List<string> row8Ids = new List<string>(new string[11]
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
                    "MOROpStCmb"
                });
                List<string> row9Ids = new List<string>(new string[11]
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
                    "UpdTPrtCbx"
                });
                // Besides labels and inputs, this row also holds the SncPorBtn item, and it is
                // sized like the others.
                List<string> row10Ids = new List<string>(new string[14]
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
                    "FrceRsnCbx"
                });
                List<string> row11Ids = new List<string>(new string[5]
                {
                    "PDWySetE",
                    "PDWySetL",
                    "gntprlbl",
                    "gntdflprd",
                    "CpyTBCbx"
                });
                List<string> row12Ids = new List<string>(new string[13]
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
                    "DefStPrCmb"
                });
                List<string> row13Ids = new List<string>(new string[11]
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
                    "QcEnClTCbx"
                });
                List<string> row14Ids = new List<string>(new string[13]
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
                    "AskPoolCbx"
                });
                List<string> row15Ids = new List<string>(new string[15]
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
                    "HdSlOrdCbx"
                });
                List<string> row16Ids = new List<string>(new string[11]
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
                });
                List<string> row17Ids = new List<string>(new string[12]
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
                });
                List<string> row18Ids = new List<string>(new string[6]
                {
                    "ConsMorCbx",
                    "MaxSCrCbx",
                    "PDCAtIDT",
                    "PDCFrTr",
                    "DCDTypeLbl",
                    "DCDTypeCmb"
                });
                List<string> row19Ids = new List<string>(new string[8]
                {
                    "RscBlcCbx",
                    "IsReQtyCbx",
                    "NoCFxBfCbx",
                    "PDCShAT",
                    "DCDPLLbl",
                    "DCDPLCmb",
                    "rcpMode",
                    "rcpModeL"
                });
                List<string> row20Ids = new List<string>(new string[7]
                {
                    "RelGanCbx",
                    "NewMrpLbl",
                    "AABPOCbx",
                    "AABPOLbl",
                    "HdDimBfCbx",
                    "issMode",
                    "issModeL"
                });
                List<string> row21Ids = new List<string>(new string[5]
                {
                    "NewMrpCbx",
                    "OMSOACbx",
                    "OMSOALbl",
                    "CpClPRCbx",
                    "PDCConEvW"
                });
                List<string> row22Ids = new List<string>(new string[5]
                {
                    "UIInteg",
                    "AskAllCbx",
                    "PDCWRM",
                    "PDCWRMLbl",
                    "AutRtioCbx"
                });
                // All frame, tab and row updates run inside this try, so the finally still
                // releases the reference wrappers when a lookup or property write fails part way.
                try
                {
                    // Of the three tab references obtained above, only the first is changed here:
                    // it is disabled.
                    tabRefernece.Enabled = false;
                    // PrcFrcRct gets the outer frame measurements and PFcIntRct the inner ones.
                    // Both wrappers are released right after sizing rather than in the finally.
                    SAPbouiCOM.Item frame = items.Item("PrcFrcRct");
                    frame.Height = height;
                    frame.Width = frameWidth;
                    frame.Top = frameTop;
                    SAPbouiCOM.Item innerFrame = items.Item("PFcIntRct");
                    innerFrame.Height = innerHeight;
                    innerFrame.Width = innerWidth;
                    innerFrame.Top = innerTop;
                    Memory.ReleaseComObject(frame);
                    Memory.ReleaseComObject(innerFrame);
                    // Each loop calls items.Item once for every property it writes, so each
                    // assignment looks the item up again by its ID.
                    foreach (string itemId in tabIds)
                    {
                        items.Item(itemId).Top = tabTop;
                        items.Item(itemId).Height = 20;
                    }
                    // Order inside a row loop matters only for Lnk items: Top is set to the row
                    // value first and then reduced by one.
                    foreach (string itemId in row1Ids)
                    {
                        items.Item(itemId).Top = row1Top;
                        items.Item(itemId).Height = rowHeight;
                        // The one-pixel raise is chosen by the ID suffix alone, not by the item's
                        // type.
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row2Ids)
                    {
                        items.Item(itemId).Top = row2Top;
                        // The test uses the item's UniqueID, which is the same ID just looked up.
                        // PDCMemo is given ten row heights, for example 140 pixels with rowHeight
                        // 14, so it reaches down over the space of the rows below it.
                        if (items.Item(itemId).UniqueID == "PDCMemo")
                        {
                            items.Item(itemId).Height = 10 * rowHeight;
                        }
                        else
                        {
                            items.Item(itemId).Height = rowHeight;
                        }
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    // Rows 3 through 22 repeat the row 1 pattern, each with its own precomputed
                    // top.
                    foreach (string itemId in row3Ids)
                    {
                        items.Item(itemId).Top = row3Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row4Ids)
                    {
                        items.Item(itemId).Top = row4Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row5Ids)
                    {
                        items.Item(itemId).Top = row5Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row6Ids)
                    {
                        items.Item(itemId).Top = row6Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row7Ids)
                    {
                        items.Item(itemId).Top = row7Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row8Ids)
                    {
                        items.Item(itemId).Top = row8Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row9Ids)
                    {
                        items.Item(itemId).Top = row9Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    // Row 10 holds 14 items; with rowHeight 14 its top is 155 + 9 * 15 = 290.
                    foreach (string itemId in row10Ids)
                    {
                        items.Item(itemId).Top = row10Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row11Ids)
                    {
                        items.Item(itemId).Top = row11Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row12Ids)
                    {
                        items.Item(itemId).Top = row12Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row13Ids)
                    {
                        items.Item(itemId).Top = row13Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row14Ids)
                    {
                        items.Item(itemId).Top = row14Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row15Ids)
                    {
                        items.Item(itemId).Top = row15Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row16Ids)
                    {
                        items.Item(itemId).Top = row16Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row17Ids)
                    {
                        items.Item(itemId).Top = row17Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row18Ids)
                    {
                        items.Item(itemId).Top = row18Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row19Ids)
                    {
                        items.Item(itemId).Top = row19Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row20Ids)
                    {
                        items.Item(itemId).Top = row20Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    foreach (string itemId in row21Ids)
                    {
                        items.Item(itemId).Top = row21Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    // Row 22 is the last grid row; with rowHeight 14 its top is 155 + 21 * 15 =
                    // 470.
                    foreach (string itemId in row22Ids)
                    {
                        items.Item(itemId).Top = row22Top;
                        items.Item(itemId).Height = rowHeight;
                        if (itemId.EndsWith("Lnk"))
                        {
                            items.Item(itemId).Top -= 1;
                        }
                    }
                    // Buttons 1 and 2 are moved to 35 pixels above the client bottom. The frame
                    // was already sized from the OK button's earlier position, so that earlier
                    // position still defines the frame's height.
                    items.Item("1").Top = form.ClientHeight - 35;
                    items.Item("2").Top = form.ClientHeight - 35;
                    // CompCnfBtn receives only a new Top, aligned with row 3; its height and other
                    // properties are left as they are.
                    items.Item("CompCnfBtn").Top = row3Top;
                }
                catch (Exception ex)
                {
                    // Rethrows with the same message and the original exception as inner
                    // exception, so callers receive a plain Exception type.
                    throw new Exception(ex.Message, ex);
                }
                finally
                {
                    // Releases the wrappers obtained before the try, with the items collection
                    // last. okButton is left out because it was already released after its Top was
                    // read.
                    Memory.ReleaseComObject(tabRefernece);
                    Memory.ReleaseComObject(tabRefernece2);
                    Memory.ReleaseComObject(tabRefernece3);
                    Memory.ReleaseComObject(itemSeparator);
                    Memory.ReleaseComObject(referenceField);
                    Memory.ReleaseComObject(items);
                }
            }
        }
    }
}

/*
 * Lays out and sets up add-on controls on the form of type "138". SetControls stacks the add-on's
 * items into a grid of fixed rows below the configuration name label, sizes two frames around
 * them, and pins the buttons "1" and "2" near the bottom of the client area.
 * SetPostResourceConfirmationCheckBox runs a system query, reports the outcome through its out
 * parameter and locks the "PstResConf" checkbox against editing. GetGeneralData reads a record
 * from a general service. The UI methods fetch COM items from the form and release them with
 * Tools.Memory.ReleaseComObject in finally blocks, so cleanup runs even when a step throws.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Attributes;
using CylaLia.Core.DI.Interfaces;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.Queries.SystemQueries;
using CylaLia.ProcessForce.DataAccessLayer.Response;
using CylaLia.ProcessForce.License;
using CylaLia.ProcessForce.UI.Events.SBO.GeneralSettings;
using CylaLia.ProcessForce.UI.Events.SBO.PR_Batch;
using SAPbobsCOM;
using SAPbouiCOM;
using GeneralData = SAPbobsCOM.GeneralData;
using Response = CylaLia.ProcessForce.License.Response;
using Items = SAPbouiCOM.Items;
using Item = SAPbouiCOM.Item;
using Tools = CylaLia.Core.DI.Tools;


namespace CylaLia.ProcessForce.UI.Events.SAP.GeneralSettings
{
    /// <summary>
    /// Bound through EnableEvent to form type "138", the same type SetControls checks before it
    /// touches any item.
    /// </summary>
    [EnableEvent("138")]
    class GeneralSettingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Reads the add-on configuration record with Code "1" of the "DORBEFEN_Config" general
        /// service. GetByParams throws if that record does not exist.
        /// </summary>
        private GeneralData GetGeneralData()
        {
            GeneralService serv;
            GeneralDataParams genParams;
            // The cast to GeneralService is what lets the method ask for a params interface and
            // call GetByParams on it.
            serv = (GeneralService)ConnectionHolder.Company.GetCompanyService().GetGeneralService("DORBEFEN_Config");

            // The params object needs only the key property, so setting Code selects the row by
            // key alone.
            genParams = (GeneralDataParams)serv.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);
            genParams.SetProperty("Code", "1");
            return serv.GetByParams(genParams);
        }
        /// <summary>
        /// Reports through enabled whether the first field of the EnablePostResourceConfirmation
        /// query is zero or less, and locks PstResConf against editing. Callers get false both for
        /// a positive value and for an empty result. Failures after the query is created are
        /// rethrown, wrapped in a message that names the checkbox.
        /// </summary>
        void SetPostResourceConfirmationCheckBox(Form form, out bool enabled)
        {
            Items items = form.Items;
            Item PstResConf = items.Item("PstResConf");
            // Assigning before the try makes enabled definitely assigned on every path, as an out
            // parameter must be, including when the query returns no rows.
            enabled = false;
            var query = new BaseSystemQueries().EnablePostResourceConfirmation("");
            try
            {
                // With zero rows neither branch runs, the checkbox keeps its current attributes
                // and enabled remains false.
                if (query.RecordCount > 0)
                {
                   query.MoveFirst();
                  
                    // The cast assumes the first column holds an int; any other type throws
                    // InvalidCastException, which the catch below wraps. Example: a value of 3
                    // sets enabled to false, and a value of 0 sets it to true.
                    if ((int)query.Fields.Item(0).Value > 0)
                    {
                        // -1 is the all-modes mask, so the checkbox is non-editable in every form
                        // mode, not only in the current one.
                        PstResConf.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        enabled = false;
                    }
                    else
                    {
                        // This branch applies the same non-editable setting; only the reported
                        // enabled flag differs from the branch above.
                        PstResConf.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Attempt to enable/disable the Post Resource Confirmation checkbox failed.", ex);
            }
            finally
            {
                // Runs on success and on failure, so the query is cleaned up and both COM
                // references are released even while the wrapped exception propagates.
                query.CleanMemory();
                Tools.Memory.ReleaseComObject(PstResConf);
                Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Repositions the add-on controls on form "138" into a grid of fixed rows and sizes two
        /// frames around them, returning without change for a null form or any other form type.
        /// Every row item is one Name-height tall, rows are one pixel apart, and each list below
        /// names the items that share a row, so moving an ID from one list to another moves it to a
        /// different row.
        /// </summary>
        void SetControls(Form form)
        {
            if (form == null || form.TypeEx != ("138"))
                return;
            Items items = form.Items;

            Item ProcessForceSettings = items.Item("234000008");
            Item ProcessForceInterface = items.Item("234000009");
            Item DescriptionLabel = items.Item("234000010");
            Item ConfigNameLabel = items.Item("114");
            Item Name = items.Item("203");
            Item OK = items.Item("1");

            // Example: ConfigNameLabel at Top 100 with Height 15 gives top 114, and OK at Top 500
            // gives bottom 500 - 15 - 114 = 371. Despite its name, bottom is later used as a
            // height, the distance from top to 15 pixels above the OK button; right is likewise
            // used as a width.
            int top = ConfigNameLabel.Top + ConfigNameLabel.Height - 1;
            int bottom = OK.Top - 15 - top;
            int right = form.ClientWidth - 10;

            // OK is needed here only for its Top, so its reference is released early; the later
            // items.Item("1") call fetches the button again to move it.
            Tools.Memory.ReleaseComObject(OK);

            // With top 114 the tab strip sits at pfTop 139 and the inner frame at pfUrlTop 158.
            // pfUrlBottom (371 - 54 = 317) is the inner frame's height, and pfUrlRight is its
            // width, 10 pixels narrower than the outer frame.
            int pfTop = top + 25;
            int pfUrlTop = pfTop + 20 - 1;
            int pfUrlBottom = bottom - 54;
            int pfUrlRight = right - 10;
            // htt, the height of the Name item, sets both the height of every row item and the
            // distance between rows.
            int htt = Name.Height;

            // Rows step by htt + 1. With pfUrlTop 158 and htt 14, the first row is at 168, the
            // second at 183, the third at 198, and the twenty-first (tab_twott) at 168 + 20 × 15 =
            // 468.
            int tab_frt = pfUrlTop + 10;
            int tab_srt = tab_frt + htt + 1;
            int tab_trt = tab_srt + htt + 1;
            int tab_fth = tab_trt + htt + 1;
            int tab_fft = tab_fth + htt + 1;
            int tab_sxt = tab_fft + htt + 1;
            int tab_svt = tab_sxt + htt + 1;
            int tab_egt = tab_svt + htt + 1;
            int tab_ngt = tab_egt + htt + 1;
            int tab_tnt = tab_ngt + htt + 1;
            int tab_elt = tab_tnt + htt + 1;
            int tab_twlt = tab_elt + htt + 1;
            int tab_ttnt = tab_twlt + htt + 1;
            int tab_fetnt = tab_ttnt + htt + 1;
            int tab_fttnt = tab_fetnt + htt + 1;
            int tab_sttnt = tab_fttnt + htt + 1;
            int tab_svntt = tab_sttnt + htt + 1;
            int tab_egktt = tab_svntt + htt + 1;
            int tab_ntntt = tab_egktt + htt + 1;
            int tab_twntt = tab_ntntt + htt + 1;
            int tab_twott = tab_twntt + htt + 1;

            // These items go on the tab-strip line at pfTop with a fixed height of 20 rather than
            // htt.
            List<String> top_tab1 = new List<String> {
                "PFrGenTab"
                ,"PFInvTab"
                ,"PFrMOrTab"
                ,"PFrMrpTab"
                ,"PFrQcTab"
                ,"PFrCstTab"
                ,"SubTab"
                ,"PDC"
                ,"SupScTab"
            };

            // Each following list holds the items of one row, counted from tab_frt downward: the
            // tab1_2_* lists take rows 2 to 11 and the tab1_3_* lists take rows 12 to 21.
            List<String> top_tab1_2 = new List<String> {
                "DflPMnCbx"
                ,"BCrteCbx"
                ,"BCrtecom"
                ,"DflFrmLbl"
                ,"MrpCprLbl"
                ,"QcRGrLbl"
                ,"QcRGrCmb"
                ,"PstResConf"
                ,"PrDcTpLbl"
                ,"PdcQyu"
                ,"PdcQyuL"
                ,"NotLogLbl"
                ,"DrShpCbx"
            };

            List<String> tab1_2_2 = new List<String> {
                "PostWiPVar"
                ,"RscMenuCbx"
                ,"QcIGrLbl"
                ,"QcIGrCmb"
                ,"PDCac"
                ,"PDCacL"
                ,"SSCCoLbl"
                ,"SSCCoEdt"
                ,"SSCOTLbl"
                ,"SSCOTEdt"
                ,"SSCEQLbl"
                ,"SSCEQEdt"
                ,"PDCMemo"
                ,"DflDSpL"
                ,"DflDSp"
                ,"DflDSLnk"
                ,"EnbAECbx"
            };
            List<String> tab1_2_3 = new List<String> {
                "DflBTmLbl"
                ,"DflBTmLnk"
                ,"DflBTmTbx"
                ,"DflIFrLbl"
                ,"DflIFrTbx"
                ,"PrOpt"
                ,"ExEvalLbl"
                ,"ExpEval"
                ,"MrpDImLbl"
                ,"MrpDImLnk"
                ,"MrpDImTbx"
                ,"EnbRCTUCbx"
                ,"PDCacT"
                ,"PDCacTL"
                ,"SSCFQCLbl"
                ,"SSCFQCEdt"
                ,"SSCELbl"
                ,"SSCEEdt"
                ,"SSCUQLbl"
                ,"SSCUQEdt"
                ,"AEUrlLbl"
                ,"AEUrlEt"
            };
            List<String> tab1_2_4 = new List<String> {
                "gntlbl"
                ,"gntresedx"
                ,"DflSTmLbl"
                ,"DflSTmLnk"
                ,"DflSTmTbx"
                ,"DflCFrLbl"
                ,"DflCFrTbx"
                ,"PoOpt"
                ,"ExpETmp"
                ,"ExETLbl"
                ,"ExETnk"
                ,"EnbMTRCbx"
                ,"Pdcclta"
                ,"PdccltaL"
                ,"SSCRetLbl"
                ,"SSCRetEdt"
                ,"SSCLLbl"
                ,"SSCLEdt"
                ,"SSCOQLbl"
                ,"SSCOQEdt"
                ,"MrpHImLbl"
                ,"MrpHImLnk"
                ,"MrpHImTbx"
            };
            List<String> tab1_2_5 = new List<String> {
                "rcdlbl"
                ,"rcdet"
                ,"DflSFrLbl"
                ,"DflSFrTbx"
                ,"UsMFxVrCbx"
                ,"Pdcrd"
                ,"PdrdL"
                ,"RsBQCPCbx"
            };
            List<String> tab1_2_6 = new List<String> {
                "rnmlbl"
                ,"rnmet"
                ,"ExpDateCbx"
                ,"wpexLbl"
                ,"wpexEdt"
                ,"DflPFrLbl"
                ,"DflPFrTbx"
                ,"DfSPDLbl"
                ,"MrpOSLbl"
                ,"PDPaAfD"
                ,"PDPaAfDL"
                ,"SSCTPLbl"
                ,"SSCTPEdt"
                ,"AutoCrCbx"
            };
            List<String> tab1_2_7 = new List<String> {
                "ConDateCbx"
                ,"wpcoLbl"
                ,"wpcoEdt"
                ,"DflYiTbx"
                ,"DflYiLbl"
                ,"EvlTyL"
                ,"PDCClChi"
                ,"EvalTC"
                ,"autoIssue"
                ,"MORStatLbl"
                ,"MORStatCmb"
                ,"MrpDPVCbx"
            };
            List<String> tab1_2_8 = new List<String> {
                "UseSPrcCbx"
                ,"SPRLbl"
                ,"SPRCmb"
                ,"DflIYiTbx"
                ,"DflIYiLbl"
                ,"CPETyL"
                ,"CPElTC"
                ,"GLockRT"
                ,"autorecpt"
                ,"MOROpStLbl"
                ,"MOROpStCmb"
            };
            List<String> tab1_2_9 = new List<String> {
                "ShelfLbl"
                ,"ShelfEdt"
                ,"DflCYiTbx"
                ,"DflCYiLbl"
                ,"SPOLbl"
                ,"SPOCmb"
                ,"SCETyL"
                ,"SCElTC"
                ,"SetReSch"
                ,"PDPDVL"
                ,"PDPDVE"
                ,"UpdTPrtCbx"
            };
            List<String> tab1_2_10 = new List<String> {
                "SncPorLbl"
                ,"SncPorBtn"
                ,"InsLbl"
                ,"InsEdt"
                ,"DflSYiTbx"
                ,"DflSYiLbl"
                ,"SGRPoLbl"
                ,"SGRPoCmb"
                ,"IPRcC"
                ,"IPRcL"
                ,"RPLGL"
                ,"PDWySetE"
                ,"PDWySetL"
                ,"FrceRsnCbx"
            };

            List<String> tab1_2_11 = new List<String> {
                "PdcTLS"
                ,"PdcTLSL"
                ,"gntprlbl"
                ,"gntdflprd"
                ,"CpyTBCbx"
            };

            List<String> tab1_3_3 = new List<String> {
                "MrpLTPDCbx"
                ,"BomSncCbx"
                ,"manIsTL"
                ,"manIsCbx"
                ,"manisVil"
                ,"manisVi"
                ,"DflCbMor"
                ,"EnNwCsCbx"
                ,"SbSIssFP"
                ,"PDCSNFWG"
                ,"DefStPrLbl"
                ,"DefStPrCmb"
            };
            List<String> tab1_3_7 = new List<String> {
                "MrpLTITCbx"
                ,"POrSncCbx"
                ,"bacIsTL"
                ,"bacIsCbx"
                ,"bacisVil"
                ,"bacisVi"
                ,"LnkChMor"
                ,"SvCsCvCbx"
                ,"GetDaTfDb"
                ,"PDCIsFoe"
                ,"QcEnClTCbx"
            };
            List<String> tab1_3_10 = new List<String> {
                "GRBSLBl"
                ,"GRBSCbx"
                ,"GRQALBl"
                ,"GRQACbx"
                ,"SynchDDT"
                ,"SynchDDC"
                ,"SaveLogCbx"
                ,"PdcAttLbl"
                ,"dfSchMLbl"
                ,"dfSchMCbx"
                ,"PDCIsPWfI"
                ,"DsbCpRv"
            };
            List<String> tab1_3_13 = new List<String> {
                "PFBSLBl"
                ,"PFBSCbx"
                ,"PFQALBl"
                ,"PFQACbx"
                ,"GRPOCbx"
                ,"DfltPrtyT"
                ,"DfltPrtyC"
                ,"ConsRecLbl"
                ,"PDCAtMOR"
                ,"CrSFGrpCbx"
                ,"PDCALL"
                ,"PDCAL"
                ,"HdSlOrdCbx"
            };
            List<String> tab1_3_16 = new List<String> {
                "BQTLbl"
                ,"BQTCbx"
                ,"ProCrtCbx"
                ,"ConsPurCbx"
                ,"PDCAtBOM"
                ,"UCSOLCbx"
                ,"PDCSynLin"
                ,"EnMrPCRCbx"
                ,"RefMorLbl"
                ,"RefMorCmb"
            };
            List<String> tab1_3_21 = new List<String> {
                "Revback"
                ,"Revman"
                ,"OpQtyCbx"
                ,"ConsInvCbx"
                ,"PDCAtIDT"
                ,"MInSCrCbx"
                ,"PDCBTL"
                ,"PDCBT"
            };
            List<String> tab1_3_23 = new List<String> {
                "ConsMorCbx"
                ,"MaxSCrCbx"
                ,"PDCFrTr"
            };
            List<String> tab1_3_24 = new List<String> {
                "RscBlcCbx"
                ,"IsReQtyCbx"
                ,"PDCShAT"
            };
            List<String> tab1_3_25 = new List<String> {
                "RelGanCbx"
                ,"NewMrpLbl"
                ,"AABPOCbx"
                ,"AABPOLbl"
                ,"CpClPRCbx"
            };
            List<String> tab1_3_26 = new List<String> {
                "NewMrpCbx"
            };
            try
            {
                // ProcessForceSettings is disabled before the layout starts; the rest of the block
                // only moves and resizes items.
                ProcessForceSettings.Enabled = false;
                // The outer frame starts at top and spans bottom pixels down and right pixels
                // across, so its lower edge ends 15 pixels above where the OK button stood.
                Item ProcessForceRect = items.Item("PrcFrcRct");
                ProcessForceRect.Height = bottom;
                ProcessForceRect.Width = right;
                ProcessForceRect.Top = top;
                Tools.Memory.ReleaseComObject(ProcessForceRect);

                // The inner frame starts 19 pixels below the tab strip and is 54 pixels shorter
                // and 10 pixels narrower than the outer frame.
                Item ProcessForceInt = items.Item("PFcIntRct");
                ProcessForceInt.Height = pfUrlBottom;
                ProcessForceInt.Width = pfUrlRight;
                ProcessForceInt.Top = pfUrlTop;
                Tools.Memory.ReleaseComObject(ProcessForceInt);

                // Items.Item throws a COM exception for an ID that is not on the form, so every ID
                // in these lists must exist, or the layout stops part-way and the exception leaves
                // through the catch below.
                foreach (String item in top_tab1)
                {
                    items.Item(item).Top = pfTop;
                    items.Item(item).Height = 20;
                }

                foreach (String item in top_tab1_2)
                {
                    items.Item(item).Top = tab_frt;
                    items.Item(item).Height = htt;

                    // Items whose ID ends in "Lnk" are placed one pixel above the row top; every
                    // other item sits exactly on it.
                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                foreach (String item in tab1_2_2)
                {
                    items.Item(item).Top = tab_srt;
                    // PDCMemo is the one item here given ten row heights (140 pixels with htt 14)
                    // while it still starts on row 2, so it reaches down over the space of the
                    // rows below it.
                    if (items.Item(item).UniqueID == "PDCMemo")
                    {
                        items.Item(item).Height = 10*htt;
                    }
                    else
                    {
                        items.Item(item).Height = htt;
                    }

                    // In this row the shift applies to DflDSLnk.
                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                foreach (String item in tab1_2_3)
                {
                    // Row 3 holds DflBTmLnk and MrpDImLnk, both of which the check below lifts by
                    // one pixel.
                    items.Item(item).Top = tab_trt;
                    items.Item(item).Height = htt;

                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                foreach (String item in tab1_2_4)
                {
                    // In row 4, DflSTmLnk and MrpHImLnk are lifted; ExETnk does not end in "Lnk",
                    // so it stays on the row top.
                    items.Item(item).Top = tab_fth;
                    items.Item(item).Height = htt;

                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                foreach (String item in tab1_2_5)
                {
                    // Row 5 has no ID ending in "Lnk", so every item sits on the row top.
                    items.Item(item).Top = tab_fft;
                    items.Item(item).Height = htt;
                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                foreach (String item in tab1_2_6)
                {
                    items.Item(item).Top = tab_sxt;
                    items.Item(item).Height = htt;

                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                foreach (String item in tab1_2_7)
                {
                    items.Item(item).Top = tab_svt;
                    items.Item(item).Height = htt;

                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                foreach (String item in tab1_2_8)
                {
                    items.Item(item).Top = tab_egt;
                    items.Item(item).Height = htt;

                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                foreach (String item in tab1_2_9)
                {
                    items.Item(item).Top = tab_ngt;
                    items.Item(item).Height = htt;

                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }
                // Row 10, the second-to-last row of the tab1_2 group, uses tab_tnt.
                foreach (String item in tab1_2_10)
                {
                    items.Item(item).Top = tab_tnt;
                    items.Item(item).Height = htt;

                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }
                foreach (String item in tab1_2_11)
                {
                    // Row 11, tab_elt, is the last row of the tab1_2 group.
                    items.Item(item).Top = tab_elt;
                    items.Item(item).Height = htt;

                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                foreach (String item in tab1_3_3)
                {
                    // From here the tab1_3_* lists continue on row 12 (tab_twlt), with the same
                    // height rule and the same "Lnk" shift as above.
                    items.Item(item).Top = tab_twlt;
                    items.Item(item).Height = htt;

                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                foreach (String item in tab1_3_7)
                {
                    items.Item(item).Top = tab_ttnt;
                    items.Item(item).Height = htt;

                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                foreach (String item in tab1_3_10)
                {
                    items.Item(item).Top = tab_fetnt;
                    items.Item(item).Height = htt;

                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }
                foreach (String item in tab1_3_13)
                {
                    // Row 15, tab_fttnt, holds the thirteen items of tab1_3_13.
                    items.Item(item).Top = tab_fttnt;
                    items.Item(item).Height = htt;

                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                foreach (String item in tab1_3_16)
                {
                    items.Item(item).Top = tab_sttnt;
                    items.Item(item).Height = htt;
                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                foreach (String item in tab1_3_21)
                {
                    // Row 17, tab_svntt, holds the tab1_3_21 items.
                    items.Item(item).Top = tab_svntt;
                    items.Item(item).Height = htt;
                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                foreach (String item in tab1_3_23)
                {
                    items.Item(item).Top = tab_egktt;
                    items.Item(item).Height = htt;
                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                foreach (String item in tab1_3_24)
                {
                    items.Item(item).Top = tab_ntntt;
                    items.Item(item).Height = htt;
                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                foreach (String item in tab1_3_25)
                {
                    // Row 20, tab_twntt, is one row above the last.
                    items.Item(item).Top = tab_twntt;
                    items.Item(item).Height = htt;
                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                foreach (String item in tab1_3_26)
                {
                    // NewMrpCbx alone takes the last row, tab_twott, which lies 20 row steps below
                    // tab_frt.
                    items.Item(item).Top = tab_twott;
                    items.Item(item).Height = htt;
                    if (item.EndsWith("Lnk"))
                    {
                        items.Item(item).Top -= 1;
                    }
                }

                // Both buttons are pinned 35 pixels above the bottom of the client area. OK's Top
                // was read before this move, so the frame heights above come from its old
                // position, not from this one.
                items.Item("1").Top = form.ClientHeight - 35;
                items.Item("2").Top = form.ClientHeight - 35;
            }
            catch (Exception ex)
            {
                // The original exception is kept as InnerException, and the finally block below
                // still releases the COM references.
                throw new Exception(ex.Message, ex);
            }
            finally
            {
                // These five items and the collection were fetched before the try, so they are
                // released here on every path once the try has started.
                Tools.Memory.ReleaseComObject(ProcessForceSettings);
                Tools.Memory.ReleaseComObject(ProcessForceInterface);
                Tools.Memory.ReleaseComObject(DescriptionLabel);
                Tools.Memory.ReleaseComObject(ConfigNameLabel);
                Tools.Memory.ReleaseComObject(Name);
                Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}

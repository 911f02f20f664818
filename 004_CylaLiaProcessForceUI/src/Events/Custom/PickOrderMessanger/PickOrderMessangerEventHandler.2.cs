/*
 * Handles the press of item "1" on forms of type DORBEFEN_DCF. It reads the dates, memos and
 * numbering series the user entered into the form's user data sources and passes them to a
 * ProcessForce action chosen by the DocType value. Three branches run an action that creates a
 * goods issue or goods receipt from a pick order or pick receipt. On success they reopen the base
 * document in the parent form named by BFormUID, refresh the related order forms and close this
 * dialog. The fourth branch creates delivery notes and reports each one that was not added. The
 * DocRefs value supplies the numeric key of the pick order or pick receipt that every action
 * needs.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Actions;
using CylaLia.ProcessForce.API.Actions.CreateDeliveryFromPickOrder;
using CylaLia.ProcessForce.API.Actions.CreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue;
using CylaLia.ProcessForce.API.Actions.CreateGoodsIssueFromPickOrderBasedOnProductionIssue;
using CylaLia.ProcessForce.API.Actions.CreateGoodsReceiptFromPickReceiptBasedOnProductionReceipt;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.UDO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderMessanger
{
    /// <summary>
    /// Keep this form type in step with the string compared in HandleEvent at the end of the class.
    /// </summary>
    [EnableEvent("DORBEFEN_DCF")]
    public class PickOrderMessangerEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        #region // Zmeiany EventHandlera
        /// <summary>
        /// Only item "1" triggers any work. The trimmed DocType value selects the branch, and a
        /// value that matches no case does nothing because the switch has no default. DocRefs is
        /// parsed with Convert.ToInt32 inside each branch, so an empty or non-numeric value throws
        /// a FormatException before any action runs.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // In SAP Business One, item UID "1" is the form's standard OK/Add button.
            if (itemEvent.ItemUID == "1")
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                var dsDocType = frm.DataSources.UserDataSources.Item("DocType");
                // Despite the variable name, this holds the key of the pick order or pick receipt,
                // not a form UID.
                string baseFormUID = frm.DataSources.UserDataSources.Item("DocRefs").Value.Trim();
                string documentTypeSupply = dsDocType.Value.Trim();
                switch (documentTypeSupply)
                {
                    // This value runs the goods-issue action based on a production issue.
                    case "11111111111":
                        {
                            ICreateGoodsIssueFromPickOrderBasedOnProductionIssue action1 = UdoFactoryClass.CreateAction(String.Empty, ActionType.atCreateGoodsIssueFromPickOrderBasedOnProductionIssue);
                            var dsDD1 = frm.DataSources.UserDataSources.Item("DDaDS");
                            var dsTD1 = frm.DataSources.UserDataSources.Item("TDaTDS");
                            var dsDM2 = frm.DataSources.UserDataSources.Item("DMemDS");
                            var dsJM1 = frm.DataSources.UserDataSources.Item("JMemDS");
                            var dsDS1 = frm.DataSources.UserDataSources.Item("DSerDS");
                            var dsJS1 = frm.DataSources.UserDataSources.Item("jSerDS");
                            // These conversions run outside the try block below. A bad series or
                            // key value therefore escapes as a plain FormatException, with no
                            // status-bar message, and the dialog stays open.
                            action1.PickOrderID = Convert.ToInt32(baseFormUID.Trim());
                            action1.JurnalMemo = dsJM1.Value.Trim();
                            action1.DocumentMemo = dsDM2.Value.Trim();
                            action1.JurnalEntrySeries = Convert.ToInt32(dsJS1.Value.Trim());
                            action1.GeExitSeries = Convert.ToInt32(dsDS1.Value.Trim());
                            SAPbobsCOM.SBObob bridge = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoBridge);    // bug at Hana onlya
                            // ValueEx must be exactly eight digits in year-month-day order. An
                            // empty or differently formatted date throws here, before the action
                            // is attempted.
                            action1.DocDate = DateTime.ParseExact(dsDD1.ValueEx.Trim(), "yyyyMMdd", null);
                            action1.TaxDate = DateTime.ParseExact(dsTD1.ValueEx.Trim(), "yyyyMMdd", null);

                            try
                            {
                                // The out result is discarded and only the boolean matters. A
                                // false return shows no message and leaves the dialog open with
                                // its entered values.
                                if (action1.DoAction(out _))
                                {
                                    // This success message key is also used by the maintenance
                                    // branch below.
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_CreateProductionIssueSucssed"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                                    // The parent form is looked up through the UID stored in the
                                    // BFormUID data source; see getParentFormUID.
                                    var frmParent = ConnectionHolder.Application.Forms.Item(getParentFormUID(frm));
                                    if (frmParent != null)
                                    {
                                        try
                                        {
                                            // Freezing stops the parent repainting while it is
                                            // reopened and other forms are refreshed. The finally
                                            // block unfreezes it even when a refresh throws, and
                                            // that exception then reaches the catch clauses below.
                                            frmParent.Freeze(true);
                                            // The pick order is reopened in the parent form first.
                                            // A separate copy is then loaded by key so its
                                            // required-item lines can be read.
                                            FormOpener.OpenDocumentForm(frmParent, action1.PickOrderID.ToString(), ObjectTypes.otPickOrder);
                                            IPickOrder pickOrder = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otPickOrder);
                                            ((IUDOBean)pickOrder).GetByKey(action1.PickOrderID.ToString());
                                            // Distinct refreshes each referenced order once. For
                                            // example, lines with base entries 5, 5 and 7 cause
                                            // two refreshes, for 5 and for 7.
                                            foreach (var item in pickOrder.RequiredItems.Where(p => p.U_BaseType == "999000001").Select(p => p.U_BaseEntry).Distinct())
                                            {
                                                FormOpener.FindFormAndRefresh("DORBEFEN_ManufacOrd", "@DORBEFEN_OMOR", "DocEntry", item.ToString(), ObjectTypes.otManOrder);
                                            }
                                            // The pick order's own open form is refreshed last,
                                            // located by its DocEntry in @DORBEFEN_OPOR.
                                            FormOpener.FindFormAndRefresh("DORBEFEN_PickOrder", "@DORBEFEN_OPOR", "DocEntry", pickOrder.DocEntry.ToString(), ObjectTypes.otPickOrder);
                                        }
                                        finally
                                        {
                                            frmParent.Freeze(false);
                                        }
                                        // The dialog closes only after a successful action and a
                                        // found parent.
                                        frm.Close();
                                    }
                                }
                            }
                            catch (AprovalProceduresEnabledException aprExcep)
                            {
                                // The translated approval text is prefixed to the exception's own
                                // message and shown as an error, leaving the dialog open.
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AprovalException") + aprExcep.Message, SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            }
                            catch (SettlementAccountEnabledButNotFullyConfiguredException SAE_exception)
                            {
                                // A settlement-account configuration problem is shown with the
                                // exception's message alone, without a translated prefix.
                                ConnectionHolder.Application.StatusBar.SetText(SAE_exception.Message, SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            }
                            catch (Exception exception)
                            {

                                // Any other failure is rethrown as a plain Exception with the same
                                // message, keeping the original as its inner exception.
                                throw new Exception(exception.Message, exception);
                            }
                            break;
                        }
                    // This value runs the goods-issue action based on a maintenance issue, with
                    // the same inputs and flow as the branch above. The differences are the
                    // base-type filter on required items and the form type, table and object type
                    // used for refreshing.
                    case "11111113333":
                        {
                            ICreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue action1 = UdoFactoryClass.CreateAction(String.Empty, ActionType.atCreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue);
                            var dsDD1 = frm.DataSources.UserDataSources.Item("DDaDS");
                            var dsTD1 = frm.DataSources.UserDataSources.Item("TDaTDS");
                            var dsDM2 = frm.DataSources.UserDataSources.Item("DMemDS");
                            var dsJM1 = frm.DataSources.UserDataSources.Item("JMemDS");
                            var dsDS1 = frm.DataSources.UserDataSources.Item("DSerDS");
                            var dsJS1 = frm.DataSources.UserDataSources.Item("jSerDS");
                            action1.PickOrderID = Convert.ToInt32(baseFormUID.Trim());
                            action1.JurnalMemo = dsJM1.Value.Trim();
                            action1.DocumentMemo = dsDM2.Value.Trim();
                            action1.JurnalEntrySeries = Convert.ToInt32(dsJS1.Value.Trim());
                            action1.GeExitSeries = Convert.ToInt32(dsDS1.Value.Trim());
                            SAPbobsCOM.SBObob bridge = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoBridge);    // bug at Hana onlya
                            action1.DocDate = DateTime.ParseExact(dsDD1.ValueEx.Trim(), "yyyyMMdd", null);
                            action1.TaxDate = DateTime.ParseExact(dsTD1.ValueEx.Trim(), "yyyyMMdd", null);

                            try
                            {
                                if (action1.DoAction(out _))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_CreateProductionIssueSucssed"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                                    var frmParent = ConnectionHolder.Application.Forms.Item(getParentFormUID(frm));
                                    if (frmParent != null)
                                    {
                                        try
                                        {
                                            frmParent.Freeze(true);
                                            FormOpener.OpenDocumentForm(frmParent, action1.PickOrderID.ToString(), ObjectTypes.otPickOrder);
                                            IPickOrder pickOrder = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otPickOrder);
                                            ((IUDOBean)pickOrder).GetByKey(action1.PickOrderID.ToString());

                                            // Only lines carrying this base-type code point to the
                                            // documents refreshed in DORBEFEN_MainOrd forms.
                                            foreach (var item in pickOrder.RequiredItems.Where(p => p.U_BaseType == "999000004").Select(p => p.U_BaseEntry).Distinct())
                                            {
                                                FormOpener.FindFormAndRefresh("DORBEFEN_MainOrd", "@DORBEFEN_OMTR", "DocEntry", item.ToString(), ObjectTypes.otProcess);
                                            }
                                            FormOpener.FindFormAndRefresh("DORBEFEN_PickOrder", "@DORBEFEN_OPOR", "DocEntry", pickOrder.DocEntry.ToString(), ObjectTypes.otPickOrder);
                                        }
                                        finally
                                        {
                                            frmParent.Freeze(false);
                                        }
                                        frm.Close();
                                    }
                                }
                            }
                            catch (AprovalProceduresEnabledException aprExcep)
                            {
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AprovalException") + aprExcep.Message, SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            }
                            catch (SettlementAccountEnabledButNotFullyConfiguredException SAE_exception)
                            {
                                ConnectionHolder.Application.StatusBar.SetText(SAE_exception.Message, SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            }
                            catch (Exception exception)
                            {

                                throw new Exception(exception.Message, exception);
                            }
                            break;
                        }
                    case "11111112222":
                        {
                            // This value runs the goods-receipt action from a pick receipt.
                            // Compared with the issue branches, it also needs the backflush entry
                            // and exit series (BFEnt and BFExt).
                            ICreateGoodsReceiptFromPickReceiptBasedOnProductionReceipt action1 = UdoFactoryClass.CreateAction(String.Empty, ActionType.atCreateGoodReceiptFromPickReceiptBasedOnProductionReceipt);
                            var dsDD1 = frm.DataSources.UserDataSources.Item("DDaDS");
                            var dsTD1 = frm.DataSources.UserDataSources.Item("TDaTDS");
                            var dsJM1 = frm.DataSources.UserDataSources.Item("JMemDS");
                            var dsDM1 = frm.DataSources.UserDataSources.Item("DMemDS");
                            var dsBFE = frm.DataSources.UserDataSources.Item("BFExt");
                            var dsBFEnt = frm.DataSources.UserDataSources.Item("BFEnt");
                            var dsDS1 = frm.DataSources.UserDataSources.Item("DSerDS");
                            var dsJS1 = frm.DataSources.UserDataSources.Item("jSerDS");
                            // The DocRefs key is used here as a pick receipt ID rather than a pick
                            // order ID.
                            action1.PickReceiptID = Convert.ToInt32(baseFormUID.Trim());
                            action1.DocumentMemo = dsDM1.Value.Trim();
                            action1.JurnalMemo = dsJM1.Value.Trim();
                            action1.JurnalEntrySeries = Convert.ToInt32(dsJS1.Value.Trim());
                            action1.GenEntrySeries = Convert.ToInt32(dsDS1.Value.Trim());
                            action1.BackFlushEntrySeries = Convert.ToInt32(dsBFEnt.Value.Trim());
                            action1.BackFlushExitSeries = Convert.ToInt32(dsBFE.Value.Trim());
                            // The dates follow the same eight-digit rule as the other branches and
                            // are parsed before the try block.
                            action1.DocDate = DateTime.ParseExact(dsDD1.ValueEx.Trim(), "yyyyMMdd", null);
                            action1.TaxDate = DateTime.ParseExact(dsTD1.ValueEx.Trim(), "yyyyMMdd", null);
                            try
                            {
                                if (action1.DoAction(out _))
                                {
                                    var frmParent = ConnectionHolder.Application.Forms.Item(getParentFormUID(frm));
                                    if (frmParent != null)
                                    {
                                        // Here the receipt is loaded by key before the parent is
                                        // frozen, and the loading runs inside the try block.
                                        IPickReceipt pickReceipt = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otPickReceipt);
                                        try
                                        {
                                            ((IUDOBean)pickReceipt).GetByKey(action1.PickReceiptID.ToString());
                                            frmParent.Freeze(true);
                                            FormOpener.OpenDocumentForm(frmParent, action1.PickReceiptID.ToString(), ObjectTypes.otPickReceipt);
                                            // Required-item lines of the receipt with this
                                            // base-type code lead to manufacturing order forms
                                            // being refreshed, once per distinct base entry.
                                            foreach (var item in pickReceipt.RequiredItems.Where(p => p.U_BaseType == "999000001").Select(p => p.U_BaseEntry).Distinct())
                                            {
                                                FormOpener.FindFormAndRefresh("DORBEFEN_ManufacOrd", "@DORBEFEN_OMOR", "DocEntry", item.ToString(), ObjectTypes.otManOrder);
                                            }
                                            // The receipt's own open form is refreshed by DocEntry
                                            // in @DORBEFEN_OPRE.
                                            FormOpener.FindFormAndRefresh("DORBEFEN_PickReceipt", "@DORBEFEN_OPRE", "DocEntry", pickReceipt.DocEntry.ToString(), ObjectTypes.otPickReceipt);
                                        }
                                        finally
                                        {
                                            frmParent.Freeze(false);
                                        }
                                        frm.Close();
                                    }

                                    // In this branch the success message is shown after the dialog
                                    // closes. It appears even when no parent form was found,
                                    // unlike the issue branches, which show it first.
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_CreateProductionReceiptSucssed"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                                }
                            }
                            catch (AprovalProceduresEnabledException aprExcep)
                            {
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AprovalException") + aprExcep.Message, SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            }
                            catch (Exception exception)
                            {

                                throw new Exception(exception.Message, exception);
                            }
                            break;
                        }
                    // This value runs the delivery-note action.
                    case "15":
                        {
                            // The pattern match guards the cast. If the factory returns something
                            // else, nothing happens and the dialog stays open.
                            if (UdoFactoryClass.CreateAction(String.Empty, ActionType.atCreateDeliveryFromPickOrder) is ICreateDeliveryFromPickOrder newDeliveryAction)
                            {
                                // This branch reads its own DN-prefixed data sources, so the
                                // values entered for the issue and receipt branches are not used
                                // here.
                                var dsDD2 = frm.DataSources.UserDataSources.Item("DNDDaDS");
                                var dsTD2 = frm.DataSources.UserDataSources.Item("DNTDaTDS");
                                var dsDM3 = frm.DataSources.UserDataSources.Item("DNDMemDS");
                                var dsDS2 = frm.DataSources.UserDataSources.Item("DNDSerDS");
                                newDeliveryAction.PickOrderID = Convert.ToInt32(baseFormUID.Trim());
                                newDeliveryAction.DocDate = DateTime.ParseExact(dsDD2.ValueEx.Trim(), "yyyyMMdd", null);
                                newDeliveryAction.TaxDate = DateTime.ParseExact(dsTD2.ValueEx.Trim(), "yyyyMMdd", null);
                                // Memo and series are read through ValueEx here, while the other
                                // branches read Value.
                                newDeliveryAction.DocumentMemo = dsDM3.ValueEx.Trim();
                                newDeliveryAction.DocumentSeries = Convert.ToInt32(dsDS2.ValueEx.Trim());
                                // This call is outside any try block and its boolean result is
                                // ignored. Its output is a dictionary keyed by a string, where
                                // each ResultData records whether a document was added and why
                                // not.
                                newDeliveryAction.DoAction(out dynamic deliveryNotes);
                                foreach (var item in deliveryNotes as Dictionary<string, ResultData>)
                                {
                                    // Each entry that was not added produces its own error
                                    // message, built from the entry key and its failure reason.
                                    if (!item.Value.WasDocumentAdded)
                                    {
                                        // errMsg is built from the same key and arguments that are
                                        // passed to DisplayErrorMessage on the next line.
                                        string errMsg = string.Format(Translation.GetTranslatedMessage("DORBEFEN_DELIVERY_NOTE_FAILED"), item.Key, item.Value.FailureReason);
                                        StatusBarTools.DisplayErrorMessage("DORBEFEN_DELIVERY_NOTE_FAILED", new object[] { item.Key, item.Value.FailureReason });
                                    }
                                }
                                // The dialog closes whether or not any delivery note failed.
                                frm.Close();
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Returns the trimmed BFormUID value, which the branches above pass to
        /// Application.Forms.Item to find the parent form.
        /// </summary>
        private string getParentFormUID(SAPbouiCOM.Form frm)
        {
            return frm.DataSources.UserDataSources.Item("BFormUID").Value.Trim();
        }
        #endregion

        /// <summary>
        /// Returns true only when FormTypeEx equals DORBEFEN_DCF exactly. The comparison is ordinal
        /// and case-sensitive, so no other form reaches OnItemPressedAfter through this handler.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_DCF";
        }
    }
}

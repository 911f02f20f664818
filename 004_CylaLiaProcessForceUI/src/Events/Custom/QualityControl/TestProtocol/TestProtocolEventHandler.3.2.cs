/*
 * Responds to UI events on the test protocol form of an SAP Business One add-on, using the
 * SAPbouiCOM API. Most handlers take the form from the event and copy its data into an
 * ITestProtocol object with MapDataFromForm. They then adjust the values or the Enabled state of
 * controls while the form is frozen, write the object back with MapDataToForm, and release the
 * form COM object in a finally block. Checkbox presses switch dependent fields on or off, and
 * combo selections in the property matrices reset expression ranges. Double clicks handle
 * attachment rows and header sorting, and validation clamps the frequency sampling numbers so that
 * the acceptance and rejection numbers add up to the number of samples. Two static helpers build
 * SAPbouiCOM condition lists filtered on warehouse code.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.Enumerators;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.UI;
using SAPbouiCOM.Framework;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    /// <summary>
    /// The overrides below each read their form from the event object rather than from FormUID.
    /// </summary>
    [EnableEvent("DORBEFEN_TestPrcl")]
    class TestProtocolEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Reads the WhsCode of every OITW row whose ItemCode equals itemCode and turns each code
        /// into a bracketed equality condition. The conditions are chained with OR, so codes A, B
        /// and C give (WhsCode = A) OR (WhsCode = B) OR (WhsCode = C). If no rows match, an empty
        /// Conditions object is returned.
        /// </summary>
        private static SAPbouiCOM.Conditions GetWarehouseConditions(string itemCode)
        {
            List<string> whsCodes = new List<string>();
            using ( QueryManager qm = new QueryManager())
            {
                qm.SimpleTableName = "OITW";
                qm.SetSimpleResultFields("WhsCode");
                qm.SetSimpleWhereFields("ItemCode");
                var recordSet = qm.ExecuteSimpleParameters("", itemCode);
                // The loop is driven by RecordCount and advances with MoveNext, so each row is
                // read exactly once.
                for (var i = 0; i < recordSet.RecordCount; i++)
                {
                    whsCodes.Add(recordSet.Fields.Item("WhsCode").Value);
                    recordSet.MoveNext();
                }
                // The recordset is cleaned up before the QueryManager is disposed; the codes were
                // already copied into whsCodes.
                recordSet.CleanMemory();
            }
            // Conditions are built only after the query is closed, from the copied list rather
            // than from the recordset.
            SAPbouiCOM.Conditions result = new Conditions();
            foreach (var whsCode in whsCodes)
            {
                SAPbouiCOM.Condition whsCondition = result.Add();
                whsCondition.BracketOpenNum = 1;
                whsCondition.Alias = "WhsCode";
                whsCondition.Operation = BoConditionOperation.co_EQUAL;
                whsCondition.CondVal = whsCode;
                whsCondition.BracketCloseNum = 1;
                // The condition for the last code in the list gets no relationship, so the chain
                // does not end in a dangling OR.
                if (whsCode != whsCodes[whsCodes.Count-1])
                {
                    whsCondition.Relationship = BoConditionRelationship.cr_OR;
                }
            }
            return result;
        }
        /// <summary>
        /// Builds a list holding a single bracketed condition, WhsCode equal to whsCode.
        /// </summary>
        private static SAPbouiCOM.Conditions GetBinLocationConditions(string whsCode)
        {
            SAPbouiCOM.Conditions result = new Conditions();
            SAPbouiCOM.Condition whsCondition = result.Add();
            whsCondition.BracketOpenNum = 1;
            whsCondition.Alias = "WhsCode";
            whsCondition.Operation = BoConditionOperation.co_EQUAL;
            whsCondition.CondVal = whsCode;
            whsCondition.BracketCloseNum = 1;
            return result;
        }
        /// <summary>
        /// SwitchFolder runs on every press before the item-specific handling. The outer finally
        /// releases the form on every path, including the early returns inside the switch.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchFolder(itemEvent);
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "trsPRcChk":
                    case "trsMGRChk":
                    case "trsMOrChk":
                    case "trsBRTChk":
                    case "trsSRTChk":
                    case "stTranChk":
                        // The object is read back from the form so that the checkbox states just
                        // pressed are visible as Yes/No fields.
                        var transaction = form.MapDataFromForm<ITestProtocol>();
                        try
                        {
                            form.Freeze(true);
                            ((EditText)(form.Items.Item("tprCodTbx").Specific)).Active = true;
                            // trsBPCTbx is enabled when either U_TrsPurApInv or U_TrsPurGdsRcptPo
                            // is Yes. For example, if only U_TrsPurGdsRcptPo is Yes the box stays
                            // enabled, and if both are No it is disabled.
                            form.Items.Item("trsBPCTbx").Enabled = transaction.U_TrsPurApInv == YesNoType.Yes || transaction.U_TrsPurGdsRcptPo == YesNoType.Yes;
                            form.Items.Item("trsMBPTbx").Enabled = transaction.U_TrsMnfPickRcpt == YesNoType.Yes || transaction.U_TrsMnfGdsRcpt == YesNoType.Yes;
                            form.Items.Item("trsOprCmb").Enabled = transaction.U_TrsMnfOrder == YesNoType.Yes;
                            // trsSnBtCbx depends on two flags, while trsOprCmb depends only on
                            // U_TrsMnfOrder. So with only U_TrsMnfPickRcpt set to Yes, trsSnBtCbx
                            // is enabled and trsOprCmb is disabled.
                            form.Items.Item("trsSnBtCbx").Enabled = transaction.U_TrsMnfOrder == YesNoType.Yes || transaction.U_TrsMnfPickRcpt == YesNoType.Yes;
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        return;
                    // These three checkboxes affect only trsBPCTbx, using the same rule as the
                    // group above.
                    case "trsGRPOChk":
                    case "trsCplChk":
                    case "trsApIChk":
                        var transaction0 = form.MapDataFromForm<ITestProtocol>();
                        try
                        {
                            form.Freeze(true);
                            ((EditText)(form.Items.Item("tprCodTbx").Specific)).Active = true;
                            form.Items.Item("trsBPCTbx").Enabled = transaction0.U_TrsPurApInv == YesNoType.Yes || transaction0.U_TrsPurGdsRcptPo == YesNoType.Yes;
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        return;
                    // Enablement for these checkboxes is worked out entirely by
                    // TestProtocolForm.SetControlsEnabled.
                    case "frqQCTPCbx":
                    case "frqACCbx":
                    case "ParFrQPCbx":
                        TestProtocolForm.SetControlsEnabled(form);
                        return;
                    case "UseFRCbx":
                        var trans = form.MapDataFromForm<ITestProtocol>();
                        try
                        {
                            form.Freeze(true);
                            // Switching U_UseFreqRules on forces U_FrqAutoCreate to Yes. Nothing
                            // is written when auto-create is already Yes, or when frequency rules
                            // are switched off.
                            if (trans.U_UseFreqRules == YesNoType.Yes && trans.U_FrqAutoCreate != YesNoType.Yes)
                            {
                                trans.U_FrqAutoCreate = YesNoType.Yes;
                                trans.MapDataToForm(form);
                                // The value was changed in code while the form was in OK mode, so
                                // the form is moved to update mode and the change can be saved.
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                        return;
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Any form status change re-runs the same enablement logic that the frequency checkboxes
        /// use.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            TestProtocolForm.SetControlsEnabled(menuEvent.CurrentForm);
        }

        /// <summary>
        /// Any exception is reported in the info bar through ExceptionHandler instead of
        /// propagating out of the event. The form is released in finally whichever branch runs.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "tprPrpMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "prpExpCol":
                                try
                                {
                                    form.Freeze(true);
                                    var testProtocol = form.MapDataFromForm<ITestProtocol>();
                                    testProtocol.Properties.SetCurrentLine(itemEvent.Row - 1);
                                    // A new expression selection clears U_RangeValueTo to 0, and
                                    // SetExpressionEditableState then sets which cells of that row
                                    // can be edited for the chosen expression.
                                    testProtocol.Properties.U_RangeValueTo = 0;
                                    QualityControlTools.SetExpressionEditableState(form, "tprPrpMtx", testProtocol.Properties.U_Expression, 8, itemEvent.Row);
                                    testProtocol.MapDataToForm(form);
                                }
                                finally
                                {
                                    form.Freeze(false);

                                }
                                break;
                            default:
                                // Every other column of the properties matrix only refreshes the
                                // form data.
                                QualityControlTestTools.RefreshDataForm(itemEvent);
                                break;
                        }
                        break;
                    // The item properties matrix uses the same handling as tprPrpMtx, but applied
                    // to the ItemProperties lines.
                    case "tprIPrMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "iprExpCol":
                                try
                                {
                                    form.Freeze(true);
                                    var testProtocol = form.MapDataFromForm<ITestProtocol>();
                                    testProtocol.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                                    testProtocol.ItemProperties.U_RangeValueTo = 0;
                                    QualityControlTools.SetExpressionEditableState(form, "tprIPrMtx", testProtocol.ItemProperties.U_Expression, 8, itemEvent.Row);
                                    testProtocol.MapDataToForm(form);
                                }
                                finally
                                {
                                    form.Freeze(false);

                                }
                                break;
                            default:
                                QualityControlTestTools.RefreshDataForm(itemEvent);
                                break;
                        }
                        break;
                    // Both branches for the resources matrix call the same refresh, so every
                    // column selection ends in RefreshDataForm.
                    case "tprRscMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "rscValCol":
                                QualityControlTestTools.RefreshDataForm(itemEvent);
                                break;
                            default:
                                QualityControlTestTools.RefreshDataForm(itemEvent);
                                break;
                        }
                        break;
                    // In the items matrix, the whsCol and izoCol selections and all other columns
                    // also just refresh the form data.
                    case "tprItmMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "whsCol":
                            case "izoCol":
                                QualityControlTestTools.RefreshDataForm(itemEvent);
                                break;
                            default:
                                QualityControlTestTools.RefreshDataForm(itemEvent);
                                break;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, showInInfoBar: true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Double clicks on an attachment path cell update that attachment line, and double clicks
        /// on a property matrix header sort it. The form is released in finally.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "tprAttMtx":
                        switch (itemEvent.ColUID)
                        {
                            case "fpathCol":
                                try
                                {
                                    form.Freeze(true);
                                    var transaction = form.MapDataFromForm<ITestProtocol>();
                                    // The IsFileDialogDisplayed flag is reset as soon as it is
                                    // read, so the path handling runs once for each dialog shown.
                                    // Without the flag, the double click only selects the row.
                                    if (TestProtocolForm.IsFileDialogDisplayed)
                                    {
                                        TestProtocolForm.IsFileDialogDisplayed = false;
                                        transaction.Attachments.SetCurrentLine(itemEvent.Row - 1);
                                        if (!string.IsNullOrEmpty(transaction.Attachments.U_FullPath))
                                        {
                                            // The path is cleared and then set back to the same
                                            // value, so the field is written again even though its
                                            // content does not change.
                                            var tmpPath = transaction.Attachments.U_FullPath;
                                            transaction.Attachments.U_FullPath = "";
                                            transaction.Attachments.U_FullPath = tmpPath;
                                            // A restored path in OK mode switches the form to
                                            // update mode, which lets the attachment line be
                                            // saved.
                                            if (form.Mode == BoFormMode.fm_OK_MODE)
                                            {
                                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        transaction.Attachments.SetCurrentLine(itemEvent.Row - 1);
                                    }
                                    // The object is always mapped back, so the current line
                                    // selected above is applied to the form in both branches.
                                    transaction.MapDataToForm(form);
                                }
                                finally
                                {
                                    form.Freeze(false);
                                }
                                break;
                        }
                        break;
                    case "tprPrpMtx":
                        // Row 0 is the column header; only a double click there sorts the matrix.
                        // The sort type is passed by ref and so is kept in the field between
                        // clicks.
                        if (itemEvent.Row == 0)
                        {
                            FormTools.SortMatriOrGrid(itemEvent.CurrentForm, itemEvent.ItemUID, itemEvent.ColUID, TestProtocolForm.Controls.QcProperties.SortSupportedColumns, ref TestPropertiesSortType);
                        }
                        break;
                    case "tprIPrMtx":
                        if (itemEvent.Row == 0)
                        {
                            FormTools.SortMatriOrGrid(itemEvent.CurrentForm, itemEvent.ItemUID, itemEvent.ColUID, TestProtocolForm.Controls.ItemProperties.SortSupportedColumns, ref ItemPropertiesSortType);
                        }
                        break;

                }

            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Runs before validation, and only for the five frequency boxes and only when their value
        /// actually changed. Rejecting the value with SetBubbleEvent(false) stops the validation.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            List<string> checkValues = new List<string> { "frqNoSTbx", "frqAcNoTbx", "frqReNoTbx", "frqIQFTbx", "frqIQTTbx" };
            if (itemEvent.ItemChanged && checkValues.Contains(itemEvent.ItemUID))
            {
                string msgKey = "";
                Form form = itemEvent.CurrentForm;
                // A fresh document object is created and filled from the form, so the checks see
                // the values currently on screen.
                var transaction = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol) as ITestProtocol;
                transaction.MapDataFromForm(form);
                switch (itemEvent.ItemUID)
                {
                    case "frqNoSTbx":
                        {
                            // Samples are clamped to zero or more. An acceptance number that is 0
                            // or above the sample count is set to the sample count: with 5 samples
                            // and acceptance 8, acceptance becomes 5 and rejection 0.
                            if (transaction.U_FrqNumberOfSamples < 0)
                            {
                                transaction.U_FrqNumberOfSamples = 0;
                                msgKey = "DORBEFEN_TestProtocolNumberOfSamplesError";
                            }

                            if (transaction.U_FrqAcceptanceNumber == 0 || transaction.U_FrqAcceptanceNumber > transaction.U_FrqNumberOfSamples)
                            {
                                transaction.U_FrqAcceptanceNumber = transaction.U_FrqNumberOfSamples;
                            }

                            // Rejection is always recomputed as samples minus acceptance, for
                            // example 10 − 7 = 3.
                            transaction.U_FrqRejectionNumber = transaction.U_FrqNumberOfSamples - transaction.U_FrqAcceptanceNumber;
                        }
                        break;

                    case "frqAcNoTbx":
                        {
                            // Acceptance is kept between 0 and the sample count: with 10 samples,
                            // an entry of 12 becomes 10, rejection becomes 0, and an error is
                            // shown.
                            if (transaction.U_FrqAcceptanceNumber < 0)
                            {
                                transaction.U_FrqAcceptanceNumber = 0;
                                msgKey = "DORBEFEN_TestProtocolAcceptanceNumberError";
                            }

                            if (transaction.U_FrqAcceptanceNumber > transaction.U_FrqNumberOfSamples)
                            {
                                transaction.U_FrqAcceptanceNumber = transaction.U_FrqNumberOfSamples;
                                msgKey = "DORBEFEN_TestProtocolAcceptanceNumberError";
                            }

                            transaction.U_FrqRejectionNumber = transaction.U_FrqNumberOfSamples - transaction.U_FrqAcceptanceNumber;
                        }
                        break;

                    // Rejection is clamped the same way, and acceptance is then derived from it:
                    // with 10 samples and rejection 3, acceptance becomes 7.
                    case "frqReNoTbx":
                        {
                            if (transaction.U_FrqRejectionNumber < 0)
                            {
                                transaction.U_FrqRejectionNumber = 0;
                                msgKey = "DORBEFEN_TestProtocolRejectionNumberError";
                            }

                            if (transaction.U_FrqRejectionNumber > transaction.U_FrqNumberOfSamples)
                            {
                                transaction.U_FrqRejectionNumber = transaction.U_FrqNumberOfSamples;
                                msgKey = "DORBEFEN_TestProtocolRejectionNumberError";
                            }

                            transaction.U_FrqAcceptanceNumber = transaction.U_FrqNumberOfSamples - transaction.U_FrqRejectionNumber;
                        }
                        break;

                    case "frqIQFTbx":
                        {
                            // A negative From is set to 0. A From above a positive To clears To to
                            // 0: From 50 with To 20 leaves To at 0. A To of 0 is never compared
                            // against From.
                            if (transaction.U_FrqInputQuantityFrom < 0)
                            {
                                transaction.U_FrqInputQuantityFrom = 0;
                                msgKey = "DORBEFEN_TestProtocolInputQuantityFromError";
                            }

                            if (transaction.U_FrqInputQuantityTo > 0 && transaction.U_FrqInputQuantityFrom > transaction.U_FrqInputQuantityTo)
                            {
                                transaction.U_FrqInputQuantityTo = 0;
                                msgKey = "DORBEFEN_TestProtocolInputQuantityToError";
                            }
                        }
                        break;

                    case "frqIQTTbx":
                        {
                            // To is cleared to 0 when it is negative, or when both bounds are
                            // positive and From is greater than To.
                            if (transaction.U_FrqInputQuantityTo < 0 || transaction.U_FrqInputQuantityTo > 0 && transaction.U_FrqInputQuantityFrom > 0 && transaction.U_FrqInputQuantityFrom > transaction.U_FrqInputQuantityTo)
                            {
                                transaction.U_FrqInputQuantityTo = 0;
                                msgKey = "DORBEFEN_TestProtocolInputQuantityToError";
                            }
                        }
                        break;
                }

                // A message is shown only when a rule had to correct a value, and in that case the
                // validation is rejected.
                if (!string.IsNullOrWhiteSpace(msgKey))
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage(msgKey));
                    SetBubbleEvent(false);
                }

                // The corrected values are written back to the form whether or not the validation
                // was rejected.
                transaction.MapDataToForm(form);
                // The form is released only inside this branch, because it is only taken from the
                // event here.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}

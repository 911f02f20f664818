/*
 * Opens a multiple test results window when Ctrl+Tab is pressed in the value or reference column
 * of either the test results matrix or the item properties matrix on the quality control test
 * form. It fills the test document from the form, moves to the line under the cursor in the
 * matching collection and copies that line's test details into a QualityControlTestData object.
 * That object is stored for the form under the key "RecMultiTR" before
 * MultipleTestResultsManager.Display is called with the same form id. The key press is kept from
 * reaching the form only when the window opens, and any error is shown in the status bar as a
 * warning.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.Tools.MultipleTestResults;
using System;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest {
    /// <summary>
    /// The handler is attached only to forms of type "DORBEFEN_QCTest".
    /// </summary>
    partial class QualityControlTestEventHandler : ApplicationItemEvent {
        /// <summary>
        /// Runs before the form handles the key; every early return leaves bubbling on, so the key
        /// press then reaches the form as usual.
        /// </summary>
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent) {
            // Character code 9 is Tab, so only Ctrl+Tab is handled and Tab alone moves between
            // cells as usual.
            if ( itemEvent.CharPressed == 9 && itemEvent.Modifiers == SAPbouiCOM.BoModifiersEnum.mt_CTRL ) {
                switch ( itemEvent.ItemUID ) {
                    case "QctTsRMtx":
                    case "QctIPrMtx":
                        switch ( itemEvent.ColUID ) {
                            case "tstValCol":
                            case "tstRfCCol":
                                // When the multiple test results feature is off, the shortcut does
                                // nothing and the key passes through.
                                if ( !QualityControlTestContextMenuInitializer.IsMultipleTestResultsEnabled() ) {
                                    return;
                                }
                                try {
                                    // Row -1 and row 0 have no data line behind them, so nothing
                                    // is opened for them.
                                    if ( itemEvent.Row == -1 || itemEvent.Row == 0 ) {
                                        return;
                                    }

                                    var qualityControlTestForm = itemEvent.CurrentForm;
                                    // A new empty test document is created and then filled from
                                    // the open form, so the line reads below use the form's
                                    // current data.
                                    var qualityControlTestUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTest) as IQualityControlTest2;
                                     qualityControlTestUDO .LoadFromForm(itemEvent.CurrentForm);
                                    // Matrix rows start at 1 and collection lines at 0, so row 3
                                    // selects line index 2; this index is also passed on as
                                    // EventRowNo.
                                    int eventRowNo = itemEvent.Row - 1;
                                    int testLineNo = 0;
                                    string testType = "";
                                    string propertyCode = "";
                                    ConditionType expression = ConditionType.ValueExactly;
                                    double rangeValueFrom = 0;
                                    double rangeValueTo = 0;
                                    string referenceCode = "";
                                    // The inspector comes from the document header and is the same
                                    // for lines from both matrices.
                                    string inspectorCode = qualityControlTestUDO.U_InsCode;
                                    string unitOfMeasure = "";
                                    string propertyName = "";
                                    // Test result lines are marked "T" and take their unit of
                                    // measure from the line itself, while item property lines are
                                    // marked "I" and look up their unit of measure by property
                                    // code.
                                    if ( itemEvent.ItemUID == "QctTsRMtx" ) {
                                        qualityControlTestUDO.TestResults.SetCurrentLine(eventRowNo);
                                        // A test result line without a property code has nothing
                                        // to record results for, so the shortcut is ignored.
                                        if ( String.IsNullOrEmpty(qualityControlTestUDO.TestResults.U_PrpCode) ) {
                                            return;
                                        }
                                        testLineNo = qualityControlTestUDO.TestResults.U_LineNum;
                                        testType = "T";
                                        propertyCode = qualityControlTestUDO.TestResults.U_PrpCode;
                                        expression = qualityControlTestUDO.TestResults.U_Expression;
                                        rangeValueFrom = qualityControlTestUDO.TestResults.U_RangeValueFrom;
                                        rangeValueTo = qualityControlTestUDO.TestResults.U_RangeValueTo;
                                        referenceCode = qualityControlTestUDO.TestResults.U_RefCode;
                                        unitOfMeasure = qualityControlTestUDO.TestResults.U_UnitOfMeasure;
                                        propertyName = QualityControlTestContextMenuInitializer.GetTestPropertyName(propertyCode);
                                    } else {
                                        qualityControlTestUDO.ItemProperties.SetCurrentLine(eventRowNo);
                                        // Item property lines without a property code are ignored
                                        // in the same way.
                                        if ( String.IsNullOrEmpty(qualityControlTestUDO.ItemProperties.U_PrpCode) ) {
                                            return;
                                        }
                                        testLineNo = qualityControlTestUDO.ItemProperties.U_LineNum;
                                        testType = "I";
                                        propertyCode = qualityControlTestUDO.ItemProperties.U_PrpCode;
                                        expression = qualityControlTestUDO.ItemProperties.U_Expression;
                                        rangeValueFrom = qualityControlTestUDO.ItemProperties.U_RangeValueFrom;
                                        rangeValueTo = qualityControlTestUDO.ItemProperties.U_RangeValueTo;
                                        referenceCode = qualityControlTestUDO.ItemProperties.U_RefCode;
                                        unitOfMeasure = QualityControlTestContextMenuInitializer.GetItemPropertyUoM(propertyCode);
                                        propertyName = QualityControlTestContextMenuInitializer.GetItemPropertyName(propertyCode);
                                    }

                                    var qualityControlTestData = new QualityControlTestData();
                                    qualityControlTestData.EventRowNo = eventRowNo;
                                    qualityControlTestData.Udo = qualityControlTestUDO;
                                    qualityControlTestData.QualityControlTestFormId = qualityControlTestForm.UniqueID;
                                    qualityControlTestData.TestLineNo = testLineNo;
                                    qualityControlTestData.TestType = testType;
                                    qualityControlTestData.PropertyCode = propertyCode;
                                    qualityControlTestData.Expression = expression;
                                    qualityControlTestData.RangeValueFrom = rangeValueFrom;
                                    qualityControlTestData.RangeValueTo = rangeValueTo;
                                    qualityControlTestData.ReferenceCode = referenceCode;
                                    qualityControlTestData.InspectorCode = inspectorCode;
                                    qualityControlTestData.UnitOfMeasure = unitOfMeasure;
                                    qualityControlTestData.PropertyName = propertyName;
                                    // The data is stored under the form's unique id and the key
                                    // "RecMultiTR", the same id that is passed to Display on the
                                    // next lines.
                                    FormDataHolder.SetResource(qualityControlTestForm.UniqueID, "RecMultiTR", qualityControlTestData);
                                    var multiTestResoutsManager = new MultipleTestResultsManager();
                                    multiTestResoutsManager.Display(qualityControlTestForm.UniqueID);
                                    // Bubbling is turned off only after the window has been shown,
                                    // so the form does not also process the Ctrl+Tab.
                                    SetBubbleEvent(false);
                                } catch ( Exception ex ) {
                                    // Any exception from loading the document or opening the
                                    // window becomes a short warning, and bubbling stays on
                                    // because the call above was not reached.
                                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                                }
                                break;
                        }
                        break;
                }
            }
        }
    }
}

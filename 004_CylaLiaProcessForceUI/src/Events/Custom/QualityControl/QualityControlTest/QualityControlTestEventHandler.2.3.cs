/*
 * Intercepts Ctrl+Tab in the test value or reference code column of two matrices on the quality
 * control test form and opens a window for entering multiple test results for that row. The
 * handler loads the document from the form and reads the chosen line's property, condition and
 * range settings from either the test results or the item properties collection. It packs these,
 * with the form id and inspector code, into a QualityControlTestData, stores it under the form's
 * id with the key "RecMultiTR", then calls MultipleTestResultsManager.Display with the same id.
 * Exceptions raised after the feature check appear as a short status bar warning instead of
 * propagating.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.Tools.MultipleTestResults;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    [EnableEvent("DORBEFEN_QCTest")]
    internal class QualityControlTestEventHandler : ApplicationItemEvent
    {      
        /// <summary>
        /// Runs before the key press is handled; when the key, modifier, matrix, column or feature
        /// check does not match, the method returns without calling SetBubbleEvent, so the
        /// keystroke is not suppressed here.
        /// </summary>
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CharPressed == ((int)CylaLia.Core.UI.Events.PItemEvent.Keys.Tab)
                && itemEvent.Modifiers == SAPbouiCOM.BoModifiersEnum.mt_CTRL)
            {
                if ((itemEvent.ItemUID == "QctTsRMtx" || itemEvent.ItemUID == "QctIPrMtx")
                    && (itemEvent.ColUID == "tstValCol" || itemEvent.ColUID == "tstRfCCol"))
                {
                    if (!QualityControlTestContextMenuInitializer.IsMultipleTestResultsEnabled())
                        return;
                    try
                    {
                        // Row -1 and row 0 are not treated as data rows; matrix rows count from 1,
                        // hence testRowNumber = Row - 1 below, e.g. row 3 selects line index 2.
                        if (itemEvent.Row == -1 || itemEvent.Row == 0)
                            return;
                        SAPbouiCOM.Form pForm = itemEvent.CurrentForm;
                        // The document is created with an empty key and then filled from the
                        // current form through LoadFromForm before its lines are read.
                        IQualityControlTest2 udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OQCT) as IQualityControlTest2;
                        (udo as API.Core.UIUDOBean).LoadFromForm(pForm);
                        int testRowNumber = itemEvent.Row - 1;
                        int testLineNo = 0;
                        string testType = "";
                        string propertyCode = "";
                        string propertyName = "";


                        API.Enumerators.ConditionType expression = API.Enumerators.ConditionType.AnyValue;
                        double rangeValueFrom = 0;
                        double rangeValueTo = 0;
                        string refCode = "";
                        // The inspector code comes from the document header, so it is the same
                        // whichever matrix triggered the event.
                        string inspectorCode = udo.U_InsCode;
                        string uoM = "";                        
                        // Both collections expose the same fields; testType records the source as
                        // "T" for test results or "I" for item properties, and the UoM and name
                        // lookups use the matching property kind.
                        if (itemEvent.ItemUID == "QctTsRMtx")
                        {
                            udo.TestResults.SetCurrentLine(testRowNumber);
                            // A line without a property code is treated as empty and no window is
                            // opened for it.
                            if (String.IsNullOrEmpty(udo.TestResults.U_PrpCode))
                                return;
                            testLineNo = udo.TestResults.U_LineNum;
                            testType = "T";
                            propertyCode = udo.TestResults.U_PrpCode;
                            expression = udo.TestResults.U_Expression;
                            rangeValueFrom = udo.TestResults.U_RangeValueFrom;
                            rangeValueTo = udo.TestResults.U_RangeValueTo;
                            refCode = udo.TestResults.U_RefCode;
                            uoM = QualityControlTestContextMenuInitializer.GetTestPropertyUoM(propertyCode);
                            propertyName = QualityControlTestContextMenuInitializer.GetTestPropertyName(propertyCode);
                        }
                        else
                        {
                            udo.ItemProperties.SetCurrentLine(testRowNumber);
                            if (String.IsNullOrEmpty(udo.ItemProperties.U_PrpCode))
                                return;
                            testLineNo = udo.ItemProperties.U_LineNum;
                            testType = "I";
                            propertyCode = udo.ItemProperties.U_PrpCode;
                            expression = udo.ItemProperties.U_Expression;
                            rangeValueFrom = udo.ItemProperties.U_RangeValueFrom;
                            rangeValueTo = udo.ItemProperties.U_RangeValueTo;
                            refCode = udo.ItemProperties.U_RefCode;
                            uoM = QualityControlTestContextMenuInitializer.GetItemPropertyUoM(propertyCode);
                            propertyName = QualityControlTestContextMenuInitializer.GetItemPropertyName(propertyCode);
                        }

                        QualityControlTestData qualityControlTestData = new QualityControlTestData();
                        qualityControlTestData.EventRowNo = testRowNumber;
                        qualityControlTestData.Udo = udo;
                        qualityControlTestData.QualityControlTestFormId = pForm.UniqueID;
                        qualityControlTestData.TestLineNo = testLineNo;
                        qualityControlTestData.TestType = testType;
                        qualityControlTestData.PropertyCode = propertyCode;
                        qualityControlTestData.Expression = expression;
                        qualityControlTestData.RangeValueFrom = rangeValueFrom;
                        qualityControlTestData.RangeValueTo = rangeValueTo;
                        qualityControlTestData.ReferenceCode = refCode;
                        qualityControlTestData.InspectorCode = inspectorCode;
                        qualityControlTestData.UnitOfMeasure = uoM;
                        qualityControlTestData.PropertyName = propertyName;
                        // Display receives only the form id, so the data must be stored under that
                        // id and this key before the manager is called.
                        Core.UI.Tools.FormDataHolder.SetResource(pForm.UniqueID, "RecMultiTR", qualityControlTestData);

                        MultipleTestResultsManager multipleTestResultsManager = new MultipleTestResultsManager();                        
                        multipleTestResultsManager.Display(pForm.UniqueID);
                        // Stops further handling of this Ctrl+Tab press once the window has been
                        // displayed.
                        SetBubbleEvent(false);                        
                    }
                    catch (Exception ex)
                    {
                        // The error is reported as a short warning and the event is not
                        // suppressed, since SetBubbleEvent was not reached.
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                    }
                }                
            }
        }
    }
}

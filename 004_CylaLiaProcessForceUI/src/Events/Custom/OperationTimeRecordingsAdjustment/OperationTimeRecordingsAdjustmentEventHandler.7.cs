/*
 * Handles link-arrow presses in the lines matrix of the operation time recording adjustment form
 * by opening whatever the pressed cell refers to: an operation, resource, base adjustment,
 * manufacturing order, project, dimension code or distribution rule. Each case reads the clicked
 * row's value from the "@DORBEFEN_ATR1" data source, opens the matching form and turns off
 * bubbling so the default link handling does not also run. Empty project or dimension codes skip
 * the open and leave bubbling as it was. A private helper refreshes an already open recording or
 * adjustment form for a given DocEntry.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    using System;
    using CylaLia.Core.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.Translations;
    using CylaLia.Core.Connection;

    using CylaLia.Core.UI.Attributes;

    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.MasterDataInterfaces.ProductionProcess;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Core.ModelStructureMatrix;
    using CylaLia.ProcessForce.Core.Queries.OperationTimeRecordings;
    using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
    using PostSharp.Patterns.Diagnostics;
    using CylaLia.BusinessLogic.ErrorHandling;

    /// <summary>
    /// The same identifier is the object type that RefreshBaseForm maps to the adjustment header
    /// table.
    /// </summary>
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    internal class OperationTimeRecordingsAdjustmentEventHandler : ApplicationItemEvent
    {
        private static string[] colstovalidate = new string[] { "edcol", "etcol", "sdcol", "nrRes", "stcol", "U_NetQty", "recqccol" };

        private static string[] columnsThrowRecalculated = new string[] { "sdcol", "stcol", "edcol", "etcol" };

        /// <summary>
        /// Runs before the default link behaviour, so turning off bubbling here replaces it. Matrix
        /// rows are 1-based and data source offsets are 0-based, so every lookup below uses Row -
        /// 1; clicking row 3 reads offset 2.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Fetched once per event from the form that raised it; every case reads its key from
            // this line table.
            var dbface = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ATR1");

            switch (itemEvent.ColUID)
            {
                // Both operation columns open the same operation record. The stored code is passed
                // through GetOperationCode with an empty first argument before it reaches form
                // "DORBEFEN_14".
                case "occol":
                case "oncol":
                    var oprCode = dbface.GetValue("U_OprCode", itemEvent.Row - 1).Trim();
                    FormOpener.OpenMasterDataForm("DORBEFEN_14", ItemUtils.Technology.GetOperationCode("", oprCode), ObjectTypes.Operation, false);
                    // Without this the default link handling would also run after the custom form
                    // opens.
                    SetBubbleEvent(false);
                    break;
                // Resource columns follow the same pattern as operations, using U_RscCode and
                // GetResourceCode.
                case "rccol":
                case "rncol":
                    var rscCode = dbface.GetValue("U_RscCode", itemEvent.Row - 1).Trim();
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", rscCode), ObjectTypes.Resource, false);
                    SetBubbleEvent(false);
                    break;
                // The line's U_BaseEntry is opened as another adjustment document.
                case "bdcol":
                    var baseEntry = dbface.GetValue("U_BaseEntry", itemEvent.Row - 1).Trim();
                    FormOpener.OpenDocumentForm("DORBEFEN_87", baseEntry, ObjectTypes.OperationTimeRecordingAdjustment);
                    SetBubbleEvent(false);
                    break;
                // The line's manufacturing order DocEntry opens the manufacturing order document
                // form.
                case "mdcol":
                    var mordocEntry = dbface.GetValue("U_MORDocEntry", itemEvent.Row - 1).Trim();
                    FormOpener.OpenDocumentForm("DORBEFEN_6", mordocEntry, ObjectTypes.ManufacturingOrder);
                    SetBubbleEvent(false);
                    break;

                case "Project":

                    var projectCode = dbface.GetValue("U_Project", itemEvent.Row - 1).Trim();

                    // With no project on the line, nothing opens and bubbling stays as it was, so
                    // the default handling proceeds.
                    if (string.IsNullOrEmpty(projectCode))
                        break;

                    // The project codes form opens with the line's project as its key.
                    ConnectionHolder.Application.OpenForm(global::SAPbouiCOM.BoFormObjectEnum.fo_ProjectCodes, "", projectCode);
                    SetBubbleEvent(false);
                    break;
                // Dim1 to Dim5 read U_OcrCode, U_OcrCode2 to U_OcrCode5 in turn, and each opens
                // the same loading factors form keyed by that code.
                case "Dim1":
                    var dim1 = dbface.GetValue("U_OcrCode", itemEvent.Row - 1).Trim();
                    // An empty dimension code skips the open, as with projects.
                    if (string.IsNullOrEmpty(dim1))
                        break;

                    ConnectionHolder.Application.OpenForm(global::SAPbouiCOM.BoFormObjectEnum.fo_LoadingFactors, "", dim1);
                    SetBubbleEvent(false);
                    break;
                case "Dim2":

                    var dim2 = dbface.GetValue("U_OcrCode2", itemEvent.Row - 1).Trim();
                    if (string.IsNullOrEmpty(dim2))
                        break;

                    ConnectionHolder.Application.OpenForm(global::SAPbouiCOM.BoFormObjectEnum.fo_LoadingFactors, "", dim2);
                    SetBubbleEvent(false);
                    break;
                case "Dim3":

                    var dim3 = dbface.GetValue("U_OcrCode3", itemEvent.Row - 1).Trim();
                    if (string.IsNullOrEmpty(dim3))
                        break;

                    ConnectionHolder.Application.OpenForm(global::SAPbouiCOM.BoFormObjectEnum.fo_LoadingFactors, "", dim3);
                    SetBubbleEvent(false);
                    break;
                case "Dim4":

                    var dim4 = dbface.GetValue("U_OcrCode4", itemEvent.Row - 1).Trim();
                    if (string.IsNullOrEmpty(dim4))
                        break;

                    ConnectionHolder.Application.OpenForm(global::SAPbouiCOM.BoFormObjectEnum.fo_LoadingFactors, "", dim4);
                    SetBubbleEvent(false);
                    break;
                case "Dim5":

                    var dim5 = dbface.GetValue("U_OcrCode5", itemEvent.Row - 1).Trim();
                    if (string.IsNullOrEmpty(dim5))
                        break;

                    ConnectionHolder.Application.OpenForm(global::SAPbouiCOM.BoFormObjectEnum.fo_LoadingFactors, "", dim5);
                    SetBubbleEvent(false);
                    break;

                // Unlike the other cases, this passes the 1-based row unchanged, together with the
                // "lines" matrix and the originating form and its UID, so the distribution rule
                // form can act on that row.
                case "OcrCodeDS":
                    /*Open Distribution Rules UDO*/
                    SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes.OperationTimeRecordingAdjustment,
                                                                                                         "lines",
                                                                                                         itemEvent.Row,
                                                                                                         application.Forms.Item(itemEvent.FormUID),
                                                                                                         itemEvent.CurrentForm.UniqueID,
                                                                                                         CylaLia.ProcessForce.API.Documents.SelectDistributionRule.Objects.OperationTimeRecording.ToString());
                    // Uses the two-argument overload with an empty string, unlike the other cases.
                    SetBubbleEvent(false, "");

                    break;
            }
        }

        /// <summary>
        ///     Refreshes the DataSourceTable.
        /// </summary>
        /// <param name="docentry">DocEntry of the record</param>
        /// <param name="ObjectType">Object's RecTypeOepnedFrom</param>
        private void RefreshBaseForm(string docentry, string ObjectType)
        {
            // Only "DORBEFEN_OperTRecAdj" maps to the "@DORBEFEN_OATR" table and the adjustment
            // object type; any other value, including a misspelt one, maps to "@DORBEFEN_OOTR" and
            // the recording object type. Either way the form is located and refreshed by matching
            // DocEntry to docentry.
            FormOpener.FindFormAndRefresh(ObjectType, ObjectType == "DORBEFEN_OperTRecAdj" ? "@DORBEFEN_OATR" : "@DORBEFEN_OOTR", "DocEntry", docentry, ObjectType == "DORBEFEN_OperTRecAdj" ? ObjectTypes.OperationTimeRecordingAdjustment : ObjectTypes.OperationTimeRecording);
        }
    }
}

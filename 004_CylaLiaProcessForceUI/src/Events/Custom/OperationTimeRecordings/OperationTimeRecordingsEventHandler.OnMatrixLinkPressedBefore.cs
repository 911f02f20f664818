/*
 * Intercepts link-arrow presses in a matrix of the operation time recording form before the
 * platform handles them, and opens a related form instead. The pressed column picks the target:
 * operation, resource, production order, project, one of five distribution dimension codes, or the
 * distribution rule dialog. Each lookup reads the pressed row's value from the @DORBEFEN_OTR1 data
 * source. Once a form has been opened, bubbling is switched off so the default link behaviour does
 * not also run.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventFilters;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.ExtendedMenu;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using Connection = CylaLia.Core.Connection;
using DiMe = CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.OperationReport;
using SAPbobsCOM;
using ResourceAttendanceCore = CylaLia.ProcessForce.API.Documents.ResourceAttendance.Core;
using ProductionDowntimeCore = CylaLia.ProcessForce.API.Documents.ProductionDowntime.Core;
using CylaLia.ProcessForce.API.InventoryEntryContainers;
using DateTime = System.DateTime;
using CylaLia.Core.UI.UserFeedBack;
using SubstitutionCore = CylaLia.ProcessForce.API.Documents.BatchSubstitution.Core;
using CylaLia.Core.UI.Events.Args;
using System.Linq.Expressions;
using CylaLia.ProcessForce.UI.Events;
using Documents = CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.CustomQueries;
using static SAPbouiCOM.Framework.Application;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    partial class OperationTimeRecordingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Column UIDs held in one static array shared by every instance of this partial class;
        /// only the reference is set at start-up, and the array itself is not read-only.
        /// </summary>
        private static string[] colstovalidate = new string[] { "edcol", "etcol", "sdcol", "nrRes", "stcol", "U_NetQty", "recqccol" };

        /// <summary>
        /// Runs before the platform processes a matrix link press; the switch on itemEvent.ColUID
        /// picks the target, and a column not listed leaves the event to bubble unchanged.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Every lookup below reads this data source at offset Row - 1, because matrix rows
                // count from 1 and data source offsets from 0; pressing row 3 reads offset 2.
                var ds = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OTR1");

                switch (itemEvent.ColUID)
                {
                    // The code and name columns of an operation lead to the same master data form,
                    // keyed by the row's trimmed U_OprCode passed through
                    // ItemUtils.Technology.GetOperationCode with an empty first argument.
                    case "occol":
                    case "oncol":
                        string oprCode = ds.GetValue("U_OprCode", itemEvent.Row - 1).Trim();
                        FormOpener.OpenMasterDataForm("DORBEFEN_14", ItemUtils.Technology.GetOperationCode("", oprCode), ObjectTypes.oCT_Operation);
                        // Stopping the bubble here keeps the platform from also following the link
                        // after the master data form has been opened.
                        SetBubbleEvent(false);
                        break;

                    // Resource code and name columns mirror the operation case, using U_RscCode
                    // and GetResourceCode instead.
                    case "rccol":
                    case "rncol":
                        string rscCode = ds.GetValue("U_RscCode", itemEvent.Row - 1).Trim();
                        FormOpener.OpenMasterDataForm("DORBEFEN_12", ItemUtils.Technology.GetResourceCode("", rscCode), ObjectTypes.oCT_Resource);
                        SetBubbleEvent(false);
                        break;

                    // The base document column opens the production order whose entry number is
                    // stored on the line as U_BaseEntry.
                    case "bdcol":
                        string orderEntry = ds.GetValue("U_BaseEntry", itemEvent.Row - 1).Trim();
                        FormOpener.OpenDocumentForm("DORBEFEN_6", orderEntry, ObjectTypes.oProductionOrder);
                        SetBubbleEvent(false);
                        break;

                    case "Project":

                        // The project form is opened with the line's project as its key. When the
                        // line has no project the event is left to bubble and default handling
                        // applies.
                        if (!string.IsNullOrEmpty(ds.GetValue("U_Project", itemEvent.Row - 1).Trim()))
                        {
                            Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_ProjectCodes, "", ds.GetValue("U_Project", itemEvent.Row - 1).Trim());
                            SetBubbleEvent(false);

                        }
                        break;
                    // Dim1 reads U_OcrCode, while Dim2 to Dim5 read U_OcrCode2 to U_OcrCode5, and
                    // all five open the same loading factors form keyed by that code. An empty
                    // code leaves the case before bubbling is turned off, so default handling
                    // applies, as it does for Project.
                    case "Dim1":
                        string oc1Code = ds.GetValue("U_OcrCode", itemEvent.Row - 1).Trim();
                        if (string.IsNullOrEmpty(oc1Code)) break;
                        Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_LoadingFactors, "", oc1Code);
                        SetBubbleEvent(false);
                        break;

                    case "Dim2":
                        string oc2Code = ds.GetValue("U_OcrCode2", itemEvent.Row - 1).Trim();
                        if (string.IsNullOrEmpty(oc2Code)) break;
                        Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_LoadingFactors, "", oc2Code);
                        SetBubbleEvent(false);
                        break;
                    case "Dim3":
                        string oc3Code = ds.GetValue("U_OcrCode3", itemEvent.Row - 1).Trim();
                        if (string.IsNullOrEmpty(oc3Code)) break;
                        Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_LoadingFactors, "", oc3Code);
                        SetBubbleEvent(false);
                        break;
                    case "Dim4":
                        string oc4Code = ds.GetValue("U_OcrCode4", itemEvent.Row - 1).Trim();
                        if (string.IsNullOrEmpty(oc4Code)) break;
                        Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_LoadingFactors, "", oc4Code);
                        SetBubbleEvent(false);
                        break;
                    case "Dim5":
                        string oc5Code = ds.GetValue("U_OcrCode5", itemEvent.Row - 1).Trim();
                        if (string.IsNullOrEmpty(oc5Code)) break;
                        Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_LoadingFactors, "", oc5Code);
                        SetBubbleEvent(false);
                        break;
                    case "OcrCodeDS":
                        // The form is fetched again by UID from the application's Forms
                        // collection, because the dispatcher takes this form object alongside the
                        // current form's UniqueID and the line object type name.
                        var dummyForm = this.application.Forms.Item(itemEvent.FormUID);
                        // Unlike the other cases, this call passes the 1-based matrix row as it
                        // stands, not Row - 1, together with the literal "lines".
                        SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(
                                                                                                     ObjectTypes.oOperationTimeRecording
                                                                                                    , "lines"
                                                                                                    , itemEvent.Row
                                                                                                    , dummyForm
                                                                                                    , itemEvent.CurrentForm.UniqueID
                                                                                                    , Objects.OperationTimeRecordingLine.ToString()
                                                                                                    );
                        // Bubbling is stopped after the dispatch call returns, with no check on
                        // whether a dialog was actually shown.
                        SetBubbleEvent(false, "");
                        break;
                }

            }
            catch (Exception ex)
            {
                // A bare throw rethrows the original exception with its stack trace intact, so the
                // caller sees the failure exactly as it was raised inside the switch.
                throw;
            }
        }
    }
}

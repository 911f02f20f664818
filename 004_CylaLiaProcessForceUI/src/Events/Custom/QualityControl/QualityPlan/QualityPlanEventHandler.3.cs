/*
 * Handles SAP Business One item events for the quality plan form: link buttons that open a related
 * master data record, choose-from-list picks that write a chosen code into the plan, a counter
 * that suppresses matrix loads, and repositioning of a label and field after a resize. The link
 * and choose-from-list handlers each build a fresh quality plan UDO object and fill it from the
 * form with LoadFromForm, and choose-from-list writes it back with LoadToForm. HandleEvent decides
 * by form type whether events reach this handler. The constructor prepares the resize layout and a
 * restore helper that OnFormResizeAfter consults before doing any layout work.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    [ExtremelyVerbose()]
    internal class QualityPlanEventHandler : ApplicationItemEvent
    {
        public QualityPlanEventHandler() : base()
        {
            // Preallocated with capacity 1.
            validatingControls = new List<string>(1);
            // Must run here, before any resize event, because OnFormResizeAfter calls
            // formresizer.Resize.
            InitializeFormResizeInfo();
            // Its DisableEventAfterResize flag is checked first in OnFormResizeAfter, and it also
            // receives every resize event that gets past that check.
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        #region Itms

        /// <summary>
        /// For the three link buttons, the plan is read from the form, the default link action is
        /// cancelled, and the plan's stored code is used to find and open the matching master data
        /// record.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;

                try
                {
                    switch (itemEvent.ItemUID)
                    {
                        case "SamTabLnk":
                            IQualityPlan qualityPlanUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OQUA) as IQualityPlan;
                            (qualityPlanUDO as UIUDOBean).LoadFromForm(frm);
                            // Bubbling is turned off before the lookup, so the default link action
                            // stays cancelled even when no record is found.
                            SetBubbleEvent(false);
                            // The arguments name the user table, the returned column Code, the
                            // filter column U_Code and the plan's sampling table value to match.
                            String code = QueryManager.ExecuteSimpleQuery<String>("", "@DORBEFEN_OSTB", "Code", "U_Code", qualityPlanUDO.U_SamplingTable);
                            // An empty result means no matching record, so nothing opens.
                            if (String.IsNullOrEmpty(code))
                                break;
                            FormOpener.OpenMasterDataForm("DORBEFEN_OSTB", code, ObjectTypes.DORBEFEN_OSTB, false);
                            break;

                        case "InsLevLnk":
                            IQualityPlan InsLevUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OQUA) as IQualityPlan;
                            (InsLevUDO as UIUDOBean).LoadFromForm(frm);
                            SetBubbleEvent(false);
                            // Same lookup as the sampling table link, against the inspection level
                            // table.
                            String insLevCode = QueryManager.ExecuteSimpleQuery<String>("", "@DORBEFEN_OILV", "Code", "U_Code", InsLevUDO.U_InspectionLevel);
                            if (String.IsNullOrEmpty(insLevCode))
                                break;
                            FormOpener.OpenMasterDataForm("DORBEFEN_OILV", insLevCode, ObjectTypes.DORBEFEN_OILV, false);
                            break;

                        case "AQLimitLnk":
                            IQualityPlan aqLimitUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OQUA) as IQualityPlan;
                            (aqLimitUDO as UIUDOBean).LoadFromForm(frm);
                            SetBubbleEvent(false);
                            String aqLimitCode = QueryManager.ExecuteSimpleQuery<String>("", "@DORBEFEN_OAQL", "Code", "U_Code", aqLimitUDO.U_AcceptanceQualityLimit);
                            // Same check as the other links, written as a positive test instead of
                            // an early break.
                            if (!String.IsNullOrEmpty(aqLimitCode))
                                FormOpener.OpenMasterDataForm("DORBEFEN_OAQL", aqLimitCode, ObjectTypes.DORBEFEN_OAQL, false);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Errors are shown to the user in a message box and not rethrown, so the event
                    // completes.
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, bShowAsMessageBox: true, exception: ex);
                }
                finally
                {
                    // The form COM object is released whether or not a case matched or failed.
                    Core.DI.Tools.Memory.ReleaseComObject(frm);
                }
            }
            catch (Exception ex)
            {
                // The outer catch rethrows the original exception unchanged.
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the helper reports that post-resize handling is disabled, no layout work
                // is done.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);
                // The stored layout is applied only to a visible form.
                if (frm.Visible)
                    formresizer.Resize(ref frm);
                SAPbouiCOM.Items items = frm.Items;
                SAPbouiCOM.Item aqlRectangle = items.Item("Rectangle");
                SAPbouiCOM.Item lblAqlMark = items.Item("1");
                SAPbouiCOM.Item edtAqlMark = items.Item("2");
                try
                {
                    // The label and field sit 20 below the rectangle's bottom edge; for example,
                    // Top 100 and Height 50 give 170 for both.
                    int lblAqlMarkTop = aqlRectangle.Top + aqlRectangle.Height + 20;
                    lblAqlMark.Top = lblAqlMarkTop;
                    edtAqlMark.Top = lblAqlMarkTop;
                }
                catch
                {
                }
                finally
                {
                    // The item COM objects are released in reverse order of acquisition, the Items
                    // collection last.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(edtAqlMark);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(lblAqlMark);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(aqlRectangle);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // The selection and the list ID come from the event, not from the form.
                    ChooseFromListEvent oCFLEvnt = itemEvent.CFL_Event;

                    // With no selection, for example when the list is closed without choosing, the
                    // form is left untouched.
                    if (oCFLEvnt.SelectedObjects != null && oCFLEvnt.SelectedObjects.Rows.Count > 0)
                    {
                        switch (oCFLEvnt.ChooseFromListUID)
                        {
                            case "CFL_SamplingTable":
                                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                                IQualityPlan qualityPlanUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OQUA) as IQualityPlan;
                                (qualityPlanUDO as UIUDOBean).LoadFromForm(frm);
                                // Only the first selected row's U_Code is used; any further
                                // selected rows are ignored.
                                qualityPlanUDO.U_SamplingTable = oCFLEvnt.SelectedObjects.GetValue("U_Code", 0);
                                (qualityPlanUDO as UIUDOBean).LoadToForm(frm);
                                // Switching to update mode makes the change savable; add mode is
                                // kept so a new plan is still added rather than updated.
                                if (frm.Mode != BoFormMode.fm_ADD_MODE)
                                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;

                            case "CFL_InspectionLevel":
                                SAPbouiCOM.Form frm2 = itemEvent.CurrentForm;
                                // Same read, set and write-back sequence as the sampling table
                                // case, for the inspection level.
                                IQualityPlan InspLevUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OQUA) as IQualityPlan;
                                (InspLevUDO as UIUDOBean).LoadFromForm(frm2);
                                InspLevUDO.U_InspectionLevel = oCFLEvnt.SelectedObjects.GetValue("U_Code", 0);
                                (InspLevUDO as UIUDOBean).LoadToForm(frm2);
                                if (frm2.Mode != BoFormMode.fm_ADD_MODE)
                                    frm2.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;

                            case "CFL_AcceptanceQualityLimit":
                                SAPbouiCOM.Form frm3 = itemEvent.CurrentForm;
                                // Same sequence again, for the acceptance quality limit.
                                IQualityPlan AQLimitUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OQUA) as IQualityPlan;
                                (AQLimitUDO as UIUDOBean).LoadFromForm(frm3);
                                AQLimitUDO.U_AcceptanceQualityLimit = oCFLEvnt.SelectedObjects.GetValue("U_Code", 0);
                                (AQLimitUDO as UIUDOBean).LoadToForm(frm3);
                                if (frm3.Mode != BoFormMode.fm_ADD_MODE)
                                    frm3.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // As in the link handler, the error is shown in a message box and not passed
                    // on.
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, bShowAsMessageBox: true, exception: ex);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The Load user data source acts as a countdown: each time it holds a positive number, one
        /// matrix load is cancelled and the number drops by one. Starting at 2, the first two loads
        /// are cancelled and the third proceeds; a value of zero or a non-numeric value lets the
        /// load proceed.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            int i;
            try
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;

                try
                {
                    i = 0;
                    // TryParse leaves i at 0 on failure, so a non-numeric value never cancels the
                    // load.
                    if (Int32.TryParse(frm.DataSources.UserDataSources.Item("Load").Value, out i)
                        && i > 0)
                    {
                        SetBubbleEvent(false);
                        // The decremented value is stored back so that the next load sees the
                        // lower count.
                        frm.DataSources.UserDataSources.Item("Load").Value = (i - 1).ToString();
                    }
                }
                catch { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type DORBEFEN_QualityPlan are routed to this handler.
                return itemEvent.FormTypeEx == "DORBEFEN_QualityPlan";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion Itms

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout file path is built from the process's current directory, so the form
                // XML must sit under UI\Forms\Custom\QualityControl\QualityPlan relative to where
                // the application runs.
                formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\QualityControl\\QualityPlan\\DORBEFEN_QualityPlanForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}

/*
 * Handles events for the quality plan form. Link buttons open the master record that a plan field
 * points to, and choose-from-list picks write the chosen code back into the form. A resize keeps
 * two buttons below a rectangle, and a counter in a user data source holds back matrix loads. The
 * press and choose-from-list handlers build a quality plan document from the factory and fill it
 * from the form, so the form is the state they share. The resize layout file is set up in the
 * constructor, before any event arrives.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System.Collections.Generic;
using EventsCore = CylaLia.Core.UI.Events;
using ExceptionHandler = CylaLia.Core.Exceptions.ExceptionHandler;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    class QualityPlanEventHandler : ApplicationItemEvent
    {

        public QualityPlanEventHandler()
        {
            validatingControls = new List<string>(1);
            // The resizer must exist before OnFormResizeAfter calls formresizer.Resize, so it is
            // built here rather than on first resize.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new Tools.FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Handles the three link buttons, which follow the same steps. The form is read into a
        /// quality plan document to get the stored value, and the press is cancelled. The value is
        /// then looked up against U_Code to get the record's Code, and the master data form opens
        /// only on a match. Any other item ID is ignored, and the form COM object is released in
        /// every case.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "SamTabLnk":
                        var docSamTabLnk = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlanDocument) as IQualityPlan;
                        (docSamTabLnk as UIUDOBean).LoadFromForm(form);
                        // Bubbling is cancelled before the lookup, so the default press handling
                        // is suppressed even when no record matches or the query throws.
                        SetBubbleEvent(false);
                        var samTabCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OSTB", "Code", "U_Code", docSamTabLnk.U_SamplingTable);
                        // A null or empty result, from an empty plan field or no matching U_Code
                        // row, opens nothing.
                        if (!string.IsNullOrEmpty(samTabCode))
                            FormOpener.OpenMasterDataForm("DORBEFEN_OSTB", samTabCode, ObjectTypes.SamplingTable, false);
                        break;
                    case "InsLevLnk":
                        var docLnk = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlanDocument) as IQualityPlan;
                        (docLnk as UIUDOBean).LoadFromForm(form);
                        SetBubbleEvent(false);
                        var inspLevCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OILV", "Code", "U_Code", docLnk.U_InspectionLevel);
                        if (!string.IsNullOrEmpty(inspLevCode))
                            FormOpener.OpenMasterDataForm("DORBEFEN_OILV", inspLevCode, ObjectTypes.InspectionLevel, false);
                        break;
                    case "AQLimitLnk":
                        var docAqlLnk = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlanDocument) as IQualityPlan;
                        (docAqlLnk as UIUDOBean).LoadFromForm(form);
                        SetBubbleEvent(false);
                        var aqLimitCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OAQL", "Code", "U_Code", docAqlLnk.U_AcceptanceQualityLimit);
                        if (!string.IsNullOrEmpty(aqLimitCode))
                            FormOpener.OpenMasterDataForm("DORBEFEN_OAQL", aqLimitCode, ObjectTypes.AcceptanceQualityLimits, false);
                        break;
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref EventsCore.PItemEvent itemEvent)
        {
            // When the restore helper flags the resize to be skipped, nothing below runs: neither
            // the layout resizer nor the button placement.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            var form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            // The XML-driven layout is applied only to a visible form, but the buttons below are
            // still repositioned.
            if (form.Visible)
                formresizer.Resize(ref form);
            var items = form.Items;
            var rect = items.Item("Rectangle");
            var scrap = items.Item("1");
            var rework = items.Item("2");
            try
            {
                // Items "1" and "2" share one row 20 units below the rectangle's bottom edge. For
                // example, Top 100 and Height 200 put both at 320. A failure while setting
                // positions is swallowed, so the buttons stay where they were.
                var topOfSectionLevel = rect.Top + rect.Height + 20;
                scrap.Top = topOfSectionLevel;
                rework.Top = topOfSectionLevel;
            }
            catch { }
            finally
            {
                // Each fetched item and the collection are released in the reverse order of
                // fetching.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rework);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(scrap);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rect);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Runs only when the selection has at least one row, and takes U_Code from the first row
        /// only. The form is loaded into a quality plan document, the matching field is set, and
        /// the document is written back to the form. A form in add mode keeps that mode; any other
        /// mode is switched to update mode so the change is marked for saving.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref EventsCore.PItemEvent itemEvent)
        {
            var cfl_event = itemEvent.CFL_Event;
            try
            {
                // The null check comes first so that Rows is never read from a missing selection.
                if ((cfl_event.SelectedObjects != null) && (cfl_event.SelectedObjects.Rows.Count > 0))
                {
                    switch (cfl_event.ChooseFromListUID)
                    {
                        case "CFL_SamplingTable":
                            var frmSamTab = itemEvent.CurrentForm;
                            var docSamTab = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlanDocument) as IQualityPlan;
                            (docSamTab as UIUDOBean).LoadFromForm(frmSamTab);
                            var idSamTab = docSamTab;
                            idSamTab.U_SamplingTable = cfl_event.SelectedObjects.GetValue("U_Code", 0);
                            (docSamTab as UIUDOBean).LoadToForm(frmSamTab);

                            if (frmSamTab.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                frmSamTab.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            break;
                        case "CFL_InspectionLevel":
                            var frmInspLev = itemEvent.CurrentForm;
                            var docInspLev = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlanDocument) as IQualityPlan;
                            (docInspLev as UIUDOBean).LoadFromForm(frmInspLev);
                            var idInspLev = docInspLev;
                            idInspLev.U_InspectionLevel = cfl_event.SelectedObjects.GetValue("U_Code", 0);
                            (docInspLev as UIUDOBean).LoadToForm(frmInspLev);
                            if (frmInspLev.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                frmInspLev.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            break;
                        case "CFL_AcceptanceQualityLimit":
                            var frmAqLim = itemEvent.CurrentForm;
                            var docAqLim = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlanDocument) as IQualityPlan;
                            (docAqLim as UIUDOBean).LoadFromForm(frmAqLim);
                            var iAqLim = docAqLim;
                            iAqLim.U_AcceptanceQualityLimit = cfl_event.SelectedObjects.GetValue("U_Code", 0);
                            (docAqLim as UIUDOBean).LoadToForm(frmAqLim);
                            if (frmAqLim.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                frmAqLim.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Treats the "Load" user data source as a countdown. If it parses to a positive n, this
        /// matrix load is cancelled and n-1 is stored. A value of "2" therefore blocks two loads
        /// and lets the third through. A non-numeric value, zero, a negative value or any error
        /// lets the load proceed.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                var helpInt = 0;
                if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out helpInt))
                {
                    if (helpInt > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (helpInt - 1).ToString();
                    }
                }
            }
            catch
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type DORBEFEN_QualityPlan are handled; every other form type is ignored.
            var hasAuthorized = itemEvent.FormTypeEx == "DORBEFEN_QualityPlan";
            return hasAuthorized;
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current directory, so the layout file is found
            // only when the application runs with that folder as its working directory.
            formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\QualityControl\\QualityPlan\\DORBEFEN_QualityPlanForm.xml");
        }

    }
}

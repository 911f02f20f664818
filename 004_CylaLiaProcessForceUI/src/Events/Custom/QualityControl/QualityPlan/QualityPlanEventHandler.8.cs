/*
 * Handles events for the quality plan form. Link buttons open the master data record for the
 * plan's sampling table, inspection level or acceptance quality limit. Choose-from-list selections
 * write the chosen code into the plan and move the form into update mode. A resize lays out the
 * form and places buttons "1" and "2" below the "Rectangle" item, and matrix loading is held back
 * while the "Load" counter is positive. The link and choose-from-list handlers each build a new
 * quality plan document from the form's current values, and COM objects taken from the form are
 * released after use.
 */
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;

    using SAPbouiCOM;

    using System;
    using System.Collections.Generic;

    using CylaLia.ProcessForce.API.UI;
    using CylaLia.ProcessForce.Tools;

    /// <summary>
    /// Receives item events registered under the quality plan name; HandleEvent further limits them
    /// to forms of that type.
    /// </summary>
    [EnableEvent("DORBEFEN_QualityPlan")]
    internal class QualityPlanEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Creates the one-slot list of validating controls, loads the resize layout and creates
        /// the restore helper; if the layout cannot be built, construction throws.
        /// </summary>
        public QualityPlanEventHandler() : base()
        {
            this.validatingControls = new List<string>(1);
            this.InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Handles presses on the three link buttons; any other item falls through the switch
        /// untouched.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    var itemUid = itemEvent.ItemUID;
                    switch (itemUid)
                    {
                        case "SamTabLnk":
                            // The plan is filled from the form rather than the database, so the
                            // lookup uses the value currently on screen, including unsaved edits.
                            var qualityPlanSt = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                            (qualityPlanSt as UIUDOBean).LoadFromForm(form);
                            // Bubbling is turned off before the lookup, so the press is suppressed
                            // even when no matching record is found and nothing opens.
                            this.SetBubbleEvent(false);

                            // Finds the Code in @DORBEFEN_OSTB whose U_Code equals the plan's
                            // sampling table; an empty result means no form is opened.
                            var t = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OSTB", "Code", "U_Code", (qualityPlanSt as IQualityPlan).U_SamplingTable);
                            if (string.IsNullOrEmpty(t))
                                break;

                            // Opens the sampling table master data form on the found Code.
                            FormOpener.OpenMasterDataForm("DORBEFEN_OSTB", t, ObjectTypes.DORBEFEN_SamplingTable, false);
                            break;

                        // Same pattern as the sampling table link, using @DORBEFEN_OILV and the
                        // plan's inspection level.
                        case "InsLevLnk":
                            var qualityPlanIlv = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                            (qualityPlanIlv as UIUDOBean).LoadFromForm(form);
                            this.SetBubbleEvent(false);

                            var ilv = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OILV", "Code", "U_Code", (qualityPlanIlv as IQualityPlan).U_InspectionLevel);
                            if (string.IsNullOrEmpty(ilv))
                                break;

                            FormOpener.OpenMasterDataForm("DORBEFEN_OILV", ilv, ObjectTypes.DORBEFEN_InspectionLevel, false);
                            break;
                        // Same pattern again for @DORBEFEN_OAQL and the acceptance quality limit,
                        // written with a positive check instead of an early break.
                        case "AQLimitLnk":
                            var qualityPlanAql = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                            
                            (qualityPlanAql as UIUDOBean).LoadFromForm(form);
                            this.SetBubbleEvent(false);

                            var aql = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OAQL", "Code", "U_Code", (qualityPlanAql as IQualityPlan).U_AcceptanceQualityLimit);
                            if (!string.IsNullOrEmpty(aql))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_OAQL", aql, ObjectTypes.DORBEFEN_AcceptanceQualityLimit, false);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Errors inside the switch are registered and reported rather than rethrown,
                    // and the finally block still releases the form.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Adjusts the layout after a resize.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the restore helper has resize handling disabled, the handler returns
                // before touching the form.
                if (this.formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                Form form = itemEvent.CurrentForm;
                this.formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                if (form.Visible)
                {
                    // The stored layout is applied only to a visible form.
                    this.formresizer.Resize(ref form);
                }

                var items = form.Items;
                var item1 = items.Item("Rectangle");
                var item21 = items.Item("1");
                var item22 = items.Item("2");

                // Any failure while moving the buttons is swallowed, so a layout problem never
                // blocks the resize.
                try
                {
                    // Places both buttons 20 units below the rectangle's bottom edge; for example,
                    // Top 300 and Height 50 put them at 370.
                    int gap = item1.Top + item1.Height + 20;

                    item21.Top = gap;
                    item22.Top = gap;
                }
                catch (Exception)
                {
                }
                finally
                {
                    // COM objects are released in reverse order of acquisition, ending with the
                    // form.
                    Memory.ReleaseComObject(item22);
                    Memory.ReleaseComObject(item21);
                    Memory.ReleaseComObject(item1);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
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
                    var evn = itemEvent.CFL_Event;
                    // Acts only when at least one row was chosen; only the first row's U_Code is
                    // used.
                    if (evn.SelectedObjects != null && evn.SelectedObjects.Rows.Count > 0)
                    {

                        var cflUid = evn.ChooseFromListUID;
                        switch (cflUid)
                        {
                            case "CFL_SamplingTable":
                                {
                                    Form form = itemEvent.CurrentForm;
                                    // The plan is loaded from the form, one field is replaced with
                                    // the chosen code, and the whole plan is written back to the
                                    // form.
                                    var qualityPlan = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                                    (qualityPlan as UIUDOBean).LoadFromForm(form);
                                    (qualityPlan as IQualityPlan).U_SamplingTable = evn.SelectedObjects.GetValue("U_Code", 0);
                                    (qualityPlan as UIUDOBean).LoadToForm(form);
                                    // Add mode is kept so a new record stays new; any other mode
                                    // becomes update mode, so a plan viewed in OK mode is marked
                                    // as changed and can be saved.
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    Memory.ReleaseComObject(form);
                                }
                                break;

                            case "CFL_InspectionLevel":
                                {
                                    Form form = itemEvent.CurrentForm;
                                    var qualityPlan = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                                    (qualityPlan as UIUDOBean).LoadFromForm(form);
                                    (qualityPlan as IQualityPlan).U_InspectionLevel = evn.SelectedObjects.GetValue("U_Code", 0);
                                    (qualityPlan as UIUDOBean).LoadToForm(form);
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    Memory.ReleaseComObject(form);
                                }
                                break;

                            case "CFL_AcceptanceQualityLimit":
                                {
                                    Form form = itemEvent.CurrentForm;
                                    var qualityPlan = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                                    (qualityPlan as UIUDOBean).LoadFromForm(form);
                                    (qualityPlan as IQualityPlan).U_AcceptanceQualityLimit = evn.SelectedObjects.GetValue("U_Code", 0);
                                    (qualityPlan as UIUDOBean).LoadToForm(form);
                                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                                    Memory.ReleaseComObject(form);
                                }
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are registered and reported without reaching the caller.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Uses the "Load" user data source as a countdown of matrix loads to skip.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    int numberOfRows = 0;
                    // A non-numeric value or a count of zero or below lets the load proceed. For
                    // example, "2" blocks this load and stores "1", the next call blocks and
                    // stores "0", and the third load goes through.
                    if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out numberOfRows))
                    {
                        if (numberOfRows > 0)
                        {
                            this.SetBubbleEvent(false);
                            form.DataSources.UserDataSources.Item("Load").Value = (numberOfRows - 1).ToString();
                        }
                    }
                }
                catch { }
                finally
                {
                    // The form is released whether the parse succeeds or fails, since the inner
                    // catch swallows any error.
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Accepts only events from forms of type DORBEFEN_QualityPlan, matching the EnableEvent
        /// registration.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool retVal;
            try
            {
                // Compares the extended form type with the same name used in the EnableEvent
                // attribute.
                retVal = itemEvent.FormTypeEx == "DORBEFEN_QualityPlan";
            }
            catch (Exception ex)
            {
                throw;
            }
            return retVal;
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout XML path is built from the process's current directory, so it depends
                // on the working directory the add-on was started in.
                this.formresizer =
                    new Core.UI.Tools.FormResizeInfo(
                        System.Environment.CurrentDirectory
                        + @"\UI\Forms\Custom\QualityControl\QualityPlan\DORBEFEN_QualityPlanForm.xml");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}

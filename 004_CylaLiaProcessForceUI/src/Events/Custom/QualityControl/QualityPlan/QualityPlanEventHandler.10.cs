/*
 * Handles user-interface events for the quality plan form: link buttons that open a referenced
 * master data record, choose-from-list picks that write a chosen code into the plan, layout after
 * a resize, and a counter that cancels matrix loads. The constructor builds the resize helpers
 * before any handler runs. The link and choose-from-list handlers go through an IQualityPlan
 * document from the UDO factory, reading the form into it, then opening a record or writing a
 * changed value back. Each handler takes the form from the event and releases the COM objects it
 * acquired.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.SDK.Forms;
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.Tools;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    class QualityPlanEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        #region Constructor
        /// <summary>
        /// Sets up the state the handlers share. InitializeFormResizeInfo must run here so that
        /// formresizer is set before OnFormResizeAfter uses it.
        /// </summary>
        public QualityPlanEventHandler()
        {
            this.validatingControls = new List<string>(1);
            InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new CylaLia.ProcessForce.Tools.FormRestoreAdjustHelper();
        }
        #endregion

        /// <summary>
        /// Each link button follows the same steps: read the plan from the form, cancel the press,
        /// look up the referenced record's Code, and open that record if a code was found.
        /// </summary>
        [LogExecution(Priority = 1)]
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // The form reference is released in the finally block whichever branch runs, including
            // the default case and a failing one.
            SAPbouiCOM.Form instance = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "SamTabLnk":
                        {
                            // The document is only used to read the current field value off the
                            // form; nothing is written back.
                            var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.OT_QUALITY_PLAN) as CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan;
                            doc.LoadFromForm(instance);
                            // Bubbling is switched off before the lookup, so the press is
                            // cancelled even when no matching record exists and no form opens.
                            SetBubbleEvent(false);
                            // The query is given the user table, the columns Code and U_Code, and
                            // the plan's sampling table value; the returned Code is the key passed
                            // to the opener.
                            string code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OSTB", "Code", "U_Code", doc.U_SamplingTable);

                            // A null or empty result means no record matched, and the handler then
                            // does nothing more.
                            if (!string.IsNullOrEmpty(code))
                            {
                                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_OSTB",
                                    code,
                                    CylaLia.ProcessForce.API.Core.ObjectTypes.OT_SAMPLING_TABLE);
                            }
                            break;
                        }
                    // Same flow as the sampling table link, but against the inspection level table
                    // and its object type.
                    case "InsLevLnk":
                        {
                            var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.OT_QUALITY_PLAN) as CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan;
                            doc.LoadFromForm(instance);
                            SetBubbleEvent(false);
                            string code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OILV", "Code", "U_Code", doc.U_InspectionLevel);

                            if (!string.IsNullOrEmpty(code))
                            {
                                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_OILV",
                                    code,
                                    CylaLia.ProcessForce.API.Core.ObjectTypes.OT_INSPECTION_LEVEL);
                            }
                            break;
                        }
                    // Same flow again for the acceptance quality limit table and its object type.
                    case "AQLimitLnk":
                        {
                            var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.OT_QUALITY_PLAN) as CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan;
                            doc.LoadFromForm(instance);
                            SetBubbleEvent(false);
                            string code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OAQL", "Code", "U_Code", doc.U_AcceptanceQualityLimit);

                            if (!string.IsNullOrEmpty(code))
                            {
                                CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_OAQL",
                                    code,
                                    CylaLia.ProcessForce.API.Core.ObjectTypes.OT_ACCEPTANCE_QUALITY_LIMIT);
                            }
                            break;
                        }
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure in a branch is reported through the shared handler rather than
                // thrown back to the event loop.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(instance);

            }
        }

        [LogExecution(Priority = 1)]
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            {
                // While the restore helper has resize handling switched off, the whole layout pass
                // is skipped.
                if (this.formRestoreAdjHelper.DisableEventAfterResize == false)
                {

                    SAPbouiCOM.Form instance = itemEvent.CurrentForm;

                    // The restore helper runs first. The general resizer is applied only to a
                    // visible form.
                    formRestoreAdjHelper.OnFormResize(instance, ref itemEvent);

                    if (instance.Visible)
                        this.formresizer.Resize(ref instance);

                    SAPbouiCOM.Items items = instance.Items;

                    // The label and grid are placed under the item named Rectangle, so their
                    // position follows that item's size after the resize.
                    SAPbouiCOM.Item rect = items.Item("Rectangle");
                    SAPbouiCOM.Item lbl = items.Item("1");
                    SAPbouiCOM.Item grid = items.Item("2");
                    try
                    {
                        // The label and grid start 20 pixels under the rectangle's bottom edge;
                        // with Top 100 and Height 50, both move to Top 170.
                        int newTop = rect.Top + rect.Height + 20;
                        lbl.Top = newTop;
                        grid.Top = newTop;
                    }
                    catch
                    {

                    }
                    finally
                    {
                        // All five COM references are released even when repositioning fails. They
                        // are released in the reverse order of acquisition.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grid);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(lbl);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rect);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(instance);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the code from a choose-from-list pick into the matching plan field and refreshes
        /// the form with it.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            {
                try
                {
                    SAPbouiCOM.ChooseFromListEvent evt = itemEvent.CFL_Event;

                    // An empty or cancelled selection leaves the form unchanged.
                    if (evt.SelectedObjects != null && evt.SelectedObjects.Rows.Count > 0)
                    {
                        switch (evt.ChooseFromListUID)
                        {
                            case "CFL_SamplingTable":
                                {
                                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                                    var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.OT_QUALITY_PLAN) as CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan;
                                    // The whole plan is read from the form so that LoadToForm
                                    // writes back every field, not only the changed one.
                                    doc.LoadFromForm(form, true);
                                    // Only the U_Code of the first selected row is used, even if
                                    // several rows were picked.
                                    doc.U_SamplingTable = evt.SelectedObjects.GetValue("U_Code", 0);
                                    doc.LoadToForm(form);
                                    // An existing plan is put into update mode so the change can
                                    // be saved; a new plan stays in add mode.
                                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);

                                }
                                break;
                            // Same steps as the sampling table pick, storing the code in the
                            // inspection level field.
                            case "CFL_InspectionLevel":
                                {
                                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                                    var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.OT_QUALITY_PLAN) as CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan;
                                    doc.LoadFromForm(form, true);
                                    doc.U_InspectionLevel = evt.SelectedObjects.GetValue("U_Code", 0);
                                    doc.LoadToForm(form);
                                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                                }
                                break;
                            // Same steps again, storing the code in the acceptance quality limit
                            // field.
                            case "CFL_AcceptanceQualityLimit":
                                {
                                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                                    var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.OT_QUALITY_PLAN) as CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan;
                                    doc.LoadFromForm(form, true);
                                    doc.U_AcceptanceQualityLimit = evt.SelectedObjects.GetValue("U_Code", 0);
                                    doc.LoadToForm(form);
                                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors from any branch are reported with the exception attached.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
        }

        /// <summary>
        /// Treats the Load user data source as a count of matrix loads to cancel. Each cancelled
        /// load lowers the count by one.
        /// </summary>
        [LogExecution(Priority = 1)]
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
                SAPbouiCOM.Form instance = itemEvent.CurrentForm;
                try
                {
                    int load = 0;
                    // If Load is missing, empty, not a number, or zero or less, the load goes
                    // ahead. A missing source throws, and the empty catch lets the load go ahead
                    // too.
                    if (int.TryParse(instance.DataSources.UserDataSources.Item("Load").Value, out load) && load > 0)
                    {
                        SetBubbleEvent(false);
                        // With Load at 2, the next two loads are cancelled (2 to 1, then 1 to 0)
                        // and the third one runs.
                        instance.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch
                {
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(instance);
                }
        }

        #region Handle event
        [LogExecution(Priority = 1)]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only forms of type DORBEFEN_QualityPlan reach the handlers in this class.
            return itemEvent.FormTypeEx == "DORBEFEN_QualityPlan";
        }

        #endregion

        #region FormResize additional info
        /// <summary>
        /// UI\\Forms\\Custom\\QualityControl\\QualityPlan\\DORBEFEN_QualityPlanForm.xml
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            // The layout file path is built from the process's current directory, so it depends on
            // the directory the application starts in.
            this.formresizer = new Core.UI.Tools.FormResizeInfo(
            string.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\QualityControl\\QualityPlan\\DORBEFEN_QualityPlanForm.xml"));
        }
        #endregion
    }
}

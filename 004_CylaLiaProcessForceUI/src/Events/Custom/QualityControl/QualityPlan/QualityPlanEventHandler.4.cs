/*
 * Handles UI events for the quality plan form. Each link button opens the master data record that
 * the plan points to. Each choose-from-list puts the picked code into the plan and back on the
 * form. Resize moves the two standard buttons below a rectangle, and matrix loads are skipped
 * while a "Load" counter is positive. Every handler rebuilds an IQualityPlan bean from the form's
 * current values rather than keeping one, and the resize helpers are created once in the
 * constructor.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costs;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.DAO;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    /// <summary>
    /// Only forms whose FormTypeEx is "DORBEFEN_QualityPlan" reach these overrides, as HandleEvent
    /// below checks.
    /// </summary>
    [EnableEvent("DORBEFEN_QualityPlan")]
    internal class QualityPlanEventHandler : ApplicationItemEvent
    {

        public QualityPlanEventHandler() : base()
        {
            // The list is created empty with room for one control name.
            this.validatingControls = new List<string>(1);
            // The resize layout is read from the form XML before the restore helper is built, so
            // both exist before any resize event arrives.
            InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new Tools.FormRestoreAdjustHelper();
        }

        #region Overrides

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "SamTabLnk":
                        {
                            // The plan is loaded from the form so that a sampling table typed but
                            // not yet saved is still followed.
                            var QualityPlan = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                            (QualityPlan as UIUDOBean).LoadFromForm(form);
                            // The default link behaviour is cancelled before the lookup, so
                            // nothing opens when the lookup returns an empty string.
                            SetBubbleEvent(false);
                            // The query against @DORBEFEN_OSTB is given the Code and U_Code
                            // columns and the plan's sampling table value, and its string result
                            // becomes the key of the record to open.
                            var code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OSTB", "Code", "U_Code", QualityPlan.U_SamplingTable);
                            if (!String.IsNullOrEmpty(code))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_OSTB", code, API.Core.ObjectTypes.DORBEFEN_OSTB);
                            }
                            break;
                        }

                    case "InsLevLnk":
                        {
                            // Same pattern as the sampling table link, applied to the inspection
                            // level table @DORBEFEN_OILV.
                            var QualityPlan = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                            (QualityPlan as UIUDOBean).LoadFromForm(form);
                            SetBubbleEvent(false);
                            var code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OILV", "Code", "U_Code", QualityPlan.U_InspectionLevel);
                            if (!String.IsNullOrEmpty(code))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_OILV", code, API.Core.ObjectTypes.DORBEFEN_OILV);
                            }
                            break;
                        }

                    case "AQLimitLnk":
                        {
                            // Same pattern again for the acceptance quality limit table
                            // @DORBEFEN_OAQL.
                            var QualityPlan = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                            (QualityPlan as UIUDOBean).LoadFromForm(form);
                            SetBubbleEvent(false);
                            var code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OAQL", "Code", "U_Code", QualityPlan.U_AcceptanceQualityLimit);
                            if (!String.IsNullOrEmpty(code))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_OAQL", code, API.Core.ObjectTypes.DORBEFEN_OAQL);
                            }
                            break;
                        }

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are reported rather than rethrown, and the finally block still releases
                // the form.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // While the helper flags resize events as disabled, nothing is moved or released here.
            if (this.formRestoreAdjHelper.DisableEventAfterResize)
                return;

            var form = itemEvent.CurrentForm;

            this.formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            // The layout resizer runs only on a visible form, but the buttons below are still
            // repositioned either way.
            if (form.Visible)
                this.formresizer.Resize(ref form);

            var items = form.Items;
            var rectangle = items.Item("Rectangle");
            var tl1 = items.Item("1");
            var tl2 = items.Item("2");

            try
            {
                // The buttons sit 20 pixels below the rectangle's bottom edge. For example, a
                // rectangle with Top 300 and Height 50 puts buttons "1" and "2" at Top 370.
                var top = rectangle.Top + rectangle.Height + 20;
                tl1.Top = top;
                tl2.Top = top;
            }
            catch { }
            finally
            {
                // The COM wrappers are released in reverse order of acquisition, the form last.
                Memory.ReleaseComObject(tl2);
                Memory.ReleaseComObject(tl1);
                Memory.ReleaseComObject(rectangle);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                // A selection that was cancelled or empty changes nothing.
                if ((cflEvent.SelectedObjects != null) && cflEvent.SelectedObjects.Rows.Count > 0)
                {
                    switch (cflEvent.ChooseFromListUID)
                    {
                        case "CFL_SamplingTable":
                            {
                                Form form = itemEvent.CurrentForm;

                                var QualityPlan = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                                (QualityPlan as UIUDOBean).LoadFromForm(form);
                                // Only the first selected row is used, and its U_Code, not its
                                // key, is stored in the plan.
                                QualityPlan.U_SamplingTable = cflEvent.SelectedObjects.GetValue("U_Code", 0);
                                (QualityPlan as UIUDOBean).LoadToForm(form);
                                // In add mode the form stays in add. In any other mode, including
                                // OK, the form is switched to update so the change can be saved.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                Memory.ReleaseComObject(form);

                                break;
                            }
                        case "CFL_InspectionLevel":
                            {
                                Form form = itemEvent.CurrentForm;

                                var QualityPlan = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                                (QualityPlan as UIUDOBean).LoadFromForm(form);
                                // Stores the picked inspection level code, then writes back and
                                // sets the mode as for the sampling table.
                                QualityPlan.U_InspectionLevel = cflEvent.SelectedObjects.GetValue("U_Code", 0);
                                (QualityPlan as UIUDOBean).LoadToForm(form);
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                Memory.ReleaseComObject(form);

                                break;
                            }
                        case "CFL_AcceptanceQualityLimit":
                            {
                                Form form = itemEvent.CurrentForm;

                                var QualityPlan = Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                                (QualityPlan as UIUDOBean).LoadFromForm(form);
                                // Stores the picked acceptance quality limit code, then writes
                                // back and sets the mode as for the sampling table.
                                QualityPlan.U_AcceptanceQualityLimit = cflEvent.SelectedObjects.GetValue("U_Code", 0);
                                (QualityPlan as UIUDOBean).LoadToForm(form);
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                Memory.ReleaseComObject(form);

                                break;
                            }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                Int32 value = 0;
                // "Load" works as a countdown of matrix loads to skip. With "2", this load is
                // cancelled and the value becomes "1". The next load is cancelled and it becomes
                // "0", and the load after that proceeds. A value that is zero or not a number lets
                // the load through.
                if (Int32.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out value) && value > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (value - 1).ToString();
                }
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        #region Validate
        /// <summary>
        /// This gate keeps this handler from reacting to other forms' events.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_QualityPlan";
        }

        #endregion
        #endregion

        #region Methods
        public void InitializeFormResizeInfo()
        {
            // The path is relative to the process's current directory at construction time, not to
            // the assembly's location.
            this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo("" + System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\QualityControl\\QualityPlan\\DORBEFEN_QualityPlanForm.xml");
        }

        #endregion
    }
}

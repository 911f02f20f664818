/*
 * Handles item events on the DORBEFEN_QualityPlan form, with HandleEvent filtering events by form
 * type before any of the handlers run. Each handler that needs document values first copies the
 * form into a fresh IQualityPlan object through LoadFromForm. Link-button presses use that object
 * to find the linked sampling table, inspection level or acceptance quality limit record and open
 * its master-data form. Choose-from-list results are written into the same three fields and sent
 * back with LoadToForm. Resize keeps the two bottom buttons below the "Rectangle" item, and a
 * "Load" counter held in a user data source can block matrix loads.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    /// <summary>
    /// Ties this handler to the DORBEFEN_QualityPlan event registration, and the constructor
    /// prepares the resize layout and restore helper that OnFormResizeAfter relies on.
    /// </summary>
    [EnableEvent("DORBEFEN_QualityPlan")]
    internal class QualityPlanEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The PostSharp Log aspect is turned off for the constructor only.
        /// </summary>
        [Log(AttributeExclude = true)]
        public QualityPlanEventHandler()
        {
            validatingControls = new System.Collections.Generic.List<string>(1);
            // This must run before any resize event, because OnFormResizeAfter calls formresizer
            // without a null check.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnItemPressedBefore(string FormUID,
                                                 ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "SamTabLnk":
                        {
                            // A new plan object is built and filled from the form on each press,
                            // so the lookup sees unsaved edits on screen rather than the stored
                            // record.
                            var ud = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                            (ud as UIUDOBean).LoadFromForm(form);
                            // This runs before the query, so the press is suppressed even when no
                            // linked record is found or the lookup throws.
                            SetBubbleEvent(false);

                            // U_SamplingTable holds the U_Code value chosen through
                            // CFL_SamplingTable, so the query matches it against the U_Code column
                            // of @DORBEFEN_OSTB and returns that row's Code, which the master-data
                            // form is opened with.
                            var linkedSamplingTableCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("",
                                                                                                            "@DORBEFEN_OSTB",
                                                                                                            "Code",
                                                                                                            "U_Code",
                                                                                                            ud.U_SamplingTable);
                            // An empty field or a code with no matching row gives a null or empty
                            // result, and then nothing opens and no message is shown.
                            if (!string.IsNullOrEmpty(linkedSamplingTableCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_OSTB", linkedSamplingTableCode, API.Core.ObjectTypes.DORBEFEN_SamplingTable);
                            }
                        }
                        break;

                    case "InsLevLnk":
                        {
                            var ud = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                            (ud as UIUDOBean).LoadFromForm(form);
                            SetBubbleEvent(false);

                            // Same mapping as the sampling-table link: the stored U_Code value in
                            // U_InspectionLevel is turned into the Code of the @DORBEFEN_OILV row.
                            var linkedInspectionLevelCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("",
                                                                                                            "@DORBEFEN_OILV",
                                                                                                            "Code",
                                                                                                            "U_Code",
                                                                                                            ud.U_InspectionLevel);
                            if (!string.IsNullOrEmpty(linkedInspectionLevelCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_OILV", linkedInspectionLevelCode, API.Core.ObjectTypes.DORBEFEN_InspectionLevel);
                            }
                        }
                        break;

                    case "AQLimitLnk":
                        {
                            var ud = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                            (ud as UIUDOBean).LoadFromForm(form);
                            SetBubbleEvent(false);

                            // Same mapping for U_AcceptanceQualityLimit against @DORBEFEN_OAQL.
                            var linkedAcceptanceQualityLimitCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("",
                                                                                                            "@DORBEFEN_OAQL",
                                                                                                            "Code",
                                                                                                            "U_Code",
                                                                                                            ud.U_AcceptanceQualityLimit);
                            if (!string.IsNullOrEmpty(linkedAcceptanceQualityLimitCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_OAQL", linkedAcceptanceQualityLimitCode, API.Core.ObjectTypes.DORBEFEN_AcceptanceQualityLimit);
                            }
                        }
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in the lookup or form opening is reported through the shared error
                // handler instead of reaching the SAP event loop.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        
        public override void OnFormResizeAfter(string FormUID,
                                               ref PItemEvent itemEvent)
        {
            // While the restore helper has resize handling switched off, nothing is fetched, so
            // nothing needs releasing on this early return.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;

            var form = itemEvent.CurrentForm;

            // The restore helper sees the resize before the XML-driven resizer moves items, and
            // the resizer only runs for a visible form.
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            if (form.Visible)
                formresizer.Resize(ref form);

            var items = form.Items;

            var rectangle = items.Item("Rectangle");
            var docs_rl = items.Item("1");
            var docs_rr = items.Item("2");
            try
            {
                //jako szybkie obejscie tego aby ulozenie z boku pilo do suwaka
                var top = rectangle.Top + rectangle.Height + 20;
                docs_rl.Top = top;
                docs_rr.Top = top;
            }
            catch
            {
            }
            finally
            {
                // The item wrappers are released in reverse order of retrieval, then the Items
                // collection and the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(docs_rr);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(docs_rl);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rectangle);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnChooseFromListAfter(string FormUID,
                                                   ref PItemEvent itemEvent)
        {
            try
            {
                var cflEvent = itemEvent.CFL_Event;
                // A cancelled or empty selection leaves the form and its mode untouched.
                if (cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
                {
                    switch (cflEvent.ChooseFromListUID)
                    {
                        case "CFL_SamplingTable":
                            {
                                var form = itemEvent.CurrentForm;
                                var ud = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                                (ud as UIUDOBean).LoadFromForm(form);
                                // Only row 0 of the selection is used, and its U_Code value, not
                                // Code, is stored, which the link buttons later map back to Code.
                                ud.U_SamplingTable = cflEvent.SelectedObjects.GetValue("U_Code", 0);
                                (ud as UIUDOBean).LoadToForm(form);

                                // Any mode other than add, including OK mode, is switched to
                                // update mode, so the changed value is marked as needing to be
                                // saved; add mode stays as it is so a new plan can still be added.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                            }
                            break;

                        case "CFL_InspectionLevel":
                            {
                                var form = itemEvent.CurrentForm;
                                var ud = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                                (ud as UIUDOBean).LoadFromForm(form);
                                // The read, set and write-back sequence keeps the other values on
                                // the form, because LoadToForm writes back the whole object loaded
                                // just before.
                                ud.U_InspectionLevel = cflEvent.SelectedObjects.GetValue("U_Code", 0);
                                (ud as UIUDOBean).LoadToForm(form);

                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                            }
                            break;

                        case "CFL_AcceptanceQualityLimit":
                            {
                                var form = itemEvent.CurrentForm;
                                var ud = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_QualityPlan) as IQualityPlan;
                                (ud as UIUDOBean).LoadFromForm(form);
                                ud.U_AcceptanceQualityLimit = cflEvent.SelectedObjects.GetValue("U_Code", 0);
                                (ud as UIUDOBean).LoadToForm(form);

                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                            }
                            break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors while applying the selection are reported and not passed on.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnMatrixLoadBefore(string FormUID,
                                                ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                var q = 0;
                // "Load" works as a countdown of matrix loads to suppress. With "2", the next load
                // is blocked and "1" is stored, the one after is blocked and "0" is stored, and
                // later loads go through. An empty or non-numeric value lets the load go through.
                if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out q) && q > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (q - 1).ToString();
                }
            }
            catch
            { }
            finally
            {
                // The form wrapper is released whether or not the counter was read, and errors
                // reading the data source are ignored so the load proceeds.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type DORBEFEN_QualityPlan reach the handlers above.
            return itemEvent.FormTypeEx == "DORBEFEN_QualityPlan";
        }

        public void InitializeFormResizeInfo()
        {
            // The layout file path depends on the process's current directory, so it must point at
            // the folder that holds the UI\Forms tree when the handler is constructed.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(
                   System.Environment.CurrentDirectory +
                        "\\UI\\Forms\\Custom\\QualityControl\\QualityPlan\\DORBEFEN_QualityPlanForm.xml"
               );
        }
    }
}

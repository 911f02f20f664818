/*
 * Handles UI events for the quality plan form. Pressing one of three items resolves the plan's
 * stored code through a user table and opens the matching master data form. Choose-from-list picks
 * write the chosen U_Code back into the plan. Resizes move items "1" and "2" below "Rectangle",
 * and a counter in the "Load" user data source suppresses matrix loads. Each handler builds an
 * IQualityPlan from the factory, fills it from the form with LoadFromForm and, when it changes a
 * field, writes it back with LoadToForm.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    /// <summary>
    /// The same form type string is checked again in HandleEvent, so both must be changed together.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_QualityPlan")]
    internal class QualityPlanEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public QualityPlanEventHandler()
        {
            validatingControls = new System.Collections.Generic.List<string>(1);
            // Must run here because OnFormResizeAfter calls formresizer.Resize on every visible
            // resize.
            InitializeFormResizeInfo();
            // OnFormResizeAfter consults this helper first, and its DisableEventAfterResize flag
            // can skip the whole handler.
            formRestoreAdjHelper = new Tools.FormRestoreAdjustHelper();
        }

        [LogException]
        public override void OnItemPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            // Declared outside the inner try so the finally block can release it after any case,
            // including the early returns.
            SAPbouiCOM.Form form;
            string itemUID;
            try
            {
                form = itemEvent.CurrentForm;
                try
                {
                    itemUID = itemEvent.ItemUID;
                    switch (itemUID)
                    {
                        case "SamTabLnk":
                            //get data
                            var ud = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan) as IQualityPlan;
                            ud.LoadFromForm(form);
                            // The press is marked as not bubbling before the lookup, so it stays
                            // consumed even when nothing is found and no form opens.
                            SetBubbleEvent(false);
                            // Queries @DORBEFEN_OSTB with the plan's U_SamplingTable value; a null
                            // or empty result ends the handler, and the finally block still
                            // releases the form.
                            var sampT = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OSTB", "Code", "U_Code", ud.U_SamplingTable);
                            if (string.IsNullOrEmpty(sampT)) return;
                            //open master data form
                            FormOpener.OpenMasterDataForm("DORBEFEN_OSTB", sampT, ObjectTypes.SamplingTable, false);
                            break;
                        // Same steps as the previous case, using the inspection level value and
                        // table @DORBEFEN_OILV.
                        case "InsLevLnk":
                            //get data
                            var ud2 = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan) as IQualityPlan;
                            ud2.LoadFromForm(form);
                            SetBubbleEvent(false);
                            var inspLev = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OILV", "Code", "U_Code", ud2.U_InspectionLevel);
                            if (string.IsNullOrEmpty(inspLev)) return;
                            //open master data form
                            FormOpener.OpenMasterDataForm("DORBEFEN_OILV", inspLev, ObjectTypes.InspectionLevel, false);
                            break;
                        // Same steps again, using the acceptance quality limit value and table
                        // @DORBEFEN_OAQL.
                        case "AQLimitLnk":
                            //get data
                            var ud3 = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan) as IQualityPlan;
                            ud3.LoadFromForm(form);
                            SetBubbleEvent(false);
                            var accQlt = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OAQL", "Code", "U_Code", ud3.U_AcceptanceQualityLimit);
                            if (string.IsNullOrEmpty(accQlt)) return;
                            //open master data form
                            FormOpener.OpenMasterDataForm("DORBEFEN_OAQL", accQlt, ObjectTypes.AquaLimit, false);
                            break;
                    }
                }
                catch (System.Exception e)
                {
                    // Errors are registered here, not thrown, so a failed lookup or open does not
                    // reach the caller and the bubble flag stays as already set.
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // Runs on every path, including a return inside the switch.
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        [LogException]
        public override void OnFormResizeAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // While the helper sets this flag, no layout work happens, not even the button
                // repositioning below.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                {
                    return;
                }

                var form = itemEvent.CurrentForm;

                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

                // Layout from the XML file is applied only to a visible form; the button positions
                // below are set either way.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }

                var items = form.Items;
                var rectangle = items.Item("Rectangle");
                var item1 = items.Item("1");
                var item2 = items.Item("2");
                try
                {
                    // Example: a rectangle at Top 300 with Height 50 puts both buttons at Top 370.
                    var t = rectangle.Top + rectangle.Height + 20;
                    item1.Top = t;
                    item2.Top = t;
                }
                catch
                {
                }
                finally
                {
                    // Released in reverse order of retrieval, even if setting the positions
                    // failed.
                    Core.DI.Tools.Memory.ReleaseComObject(item2);
                    Core.DI.Tools.Memory.ReleaseComObject(item1);
                    Core.DI.Tools.Memory.ReleaseComObject(rectangle);
                    Core.DI.Tools.Memory.ReleaseComObject(items);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        [LogException]
        public override void OnChooseFromListAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                // A cancelled or empty selection leaves the form untouched.
                if (cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
                {
                    switch (cflEvent.ChooseFromListUID)
                    {
                        case "CFL_SamplingTable":
                            var form = itemEvent.CurrentForm;
                            var ud = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan) as IQualityPlan;
                            ud.LoadFromForm(form);
                            // Only the first selected row is used, even if several were selected.
                            ud.U_SamplingTable = cflEvent.SelectedObjects.GetValue("U_Code", 0);
                            ud.LoadToForm(form);
                            // A new record stays in add mode; an existing one is switched to
                            // update mode so the changed value can be saved.
                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE) break;
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            break;

                        case "CFL_InspectionLevel":
                            var form2 = itemEvent.CurrentForm;
                            var ud2 = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan) as IQualityPlan;
                            ud2.LoadFromForm(form2);
                            ud2.U_InspectionLevel = cflEvent.SelectedObjects.GetValue("U_Code", 0);
                            ud2.LoadToForm(form2);
                            if (form2.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE) break;
                            form2.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            break;

                        case "CFL_AcceptanceQualityLimit":
                            var form3 = itemEvent.CurrentForm;
                            var ud3 = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan) as IQualityPlan;
                            ud3.LoadFromForm(form3);
                            ud3.U_AcceptanceQualityLimit = cflEvent.SelectedObjects.GetValue("U_Code", 0);
                            ud3.LoadToForm(form3);
                            // Same mode rule as the other two cases, written as a condition
                            // instead of an early break.
                            if (form3.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            {
                                form3.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        [LogException]
        public override void OnMatrixLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            //hack for rows after reload form
            try
            {
                System.Int32 reloadCnt = 0;
                var form = itemEvent.CurrentForm;
                try
                {
                    // The "Load" user data source holds the counter as text; a missing source or a
                    // non-numeric value is ignored and the load goes ahead.
                    if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out reloadCnt))
                    {
                        // Example: a stored "2" blocks this load and stores "1", the next load
                        // stores "0", and later loads proceed.
                        if (reloadCnt > 0)
                        {
                            SetBubbleEvent(false);
                            form.DataSources.UserDataSources.Item("Load").Value = (--reloadCnt).ToString();
                        }
                    }
                }
                catch
                {
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        [LogException]
        public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
        {
            // Only forms of type DORBEFEN_QualityPlan are sent to this handler.
            var handleEvent = itemEvent.FormTypeEx == "DORBEFEN_QualityPlan";

            return handleEvent;
        }

        /// <summary>
        /// Called from the constructor; an exception while reading the layout is rethrown, so the
        /// handler cannot be created without it.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The resize layout is read from the quality plan form XML under the working
                // directory, so the process must start from the add-on folder or the file will not
                // be found.
                formresizer = new Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\QualityControl\\QualityPlan\\DORBEFEN_QualityPlanForm.xml");
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}

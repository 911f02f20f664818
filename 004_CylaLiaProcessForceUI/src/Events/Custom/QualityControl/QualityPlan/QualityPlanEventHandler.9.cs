/*
 * Handles item events for one quality plan form type. When a link button is pressed, it opens the
 * related sampling table, inspection level or acceptance quality limit record. When a
 * choose-from-list selection arrives, it writes the chosen code back into the form. It also lays
 * out the form after a resize and gates matrix loads with a counter. For the two quality plan
 * handlers, the current form is read into an IQualityPlan document object, one field is used or
 * changed, and for a selection the object is written back with LoadToForm; each handler releases
 * the COM form object it fetched.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.Tools;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    /// <summary>
    /// HandleEvent accepts only events whose FormTypeEx matches the same form type named in this
    /// attribute.
    /// </summary>
    [EnableEvent("DORBEFEN_QualityPlan")]
    class QualityPlanEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets up the resizer and the restore helper here, because OnFormResizeAfter uses both
        /// fields without checking them for null.
        /// </summary>
        public QualityPlanEventHandler()
        {
            this.validatingControls = new List<string>(1);
            this.InitializeFormResizeInfo();
            this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }
        /// <summary>
        /// Each link button rebuilds the plan from the form's current values, so an unsaved code
        /// the user just typed is also followed.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                string itemUID = itemEvent.ItemUID;
                switch (itemUID)
                {
                    case "SamTabLnk":
                        IQualityPlan qualityPlan = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OQPN) as IQualityPlan;
                        ((UIUDOBean)qualityPlan).LoadFromForm(form);
                        // Bubbling is turned off before the lookup, so the default link action is
                        // suppressed even when no matching record is found.
                        this.SetBubbleEvent(false);
                        // Looks up the Code column of the master table for the row whose U_Code
                        // equals the plan's field. An empty or null result means no such row, and
                        // then no form is opened.
                        string value = QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_OSTB", "Code", "U_Code", qualityPlan.U_SamplingTable);
                        if (!String.IsNullOrEmpty(value))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_OSTB", value, API.Core.ObjectTypes.DORBEFEN_OSTB, false);
                        }
                        break;
                    case "InsLevLnk":
                        IQualityPlan qualityPlan1 = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OQPN) as IQualityPlan;
                        ((UIUDOBean)qualityPlan1).LoadFromForm(form);
                        this.SetBubbleEvent(false);
                        string value1 = QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_OILV", "Code", "U_Code", qualityPlan1.U_InspectionLevel);
                        if (!String.IsNullOrEmpty(value1))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_OILV", value1, API.Core.ObjectTypes.DORBEFEN_OILV, false);
                        }
                        break;
                    case "AQLimitLnk":
                        IQualityPlan qualityPlan2 = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OQPN) as IQualityPlan;
                        ((UIUDOBean)qualityPlan2).LoadFromForm(form);
                        this.SetBubbleEvent(false);
                        string value2 = QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_OAQL", "Code", "U_Code", qualityPlan2.U_AcceptanceQualityLimit);
                        if (!String.IsNullOrEmpty(value2))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_OAQL", value2, API.Core.ObjectTypes.DORBEFEN_OAQL, false);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are registered rather than rethrown. The finally block releases the form
                // for every item ID, including ones that match no case.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // While the restore helper flags that events after a resize are disabled, no
                // layout work is done.
                if(this.formRestoreAdjHelper.DisableEventAfterResize)
                    return;

                Form form = itemEvent.CurrentForm;
                // The restore helper sees every resize first; the XML-based resizer runs only for
                // a visible form.
                this.formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                if (form.Visible)
                {
                    this.formresizer.Resize(ref form);
                }
                Items itemsCollect = form.Items;
                Item rectangleItem = itemsCollect.Item("Rectangle");
                Item item1 = itemsCollect.Item("1");
                Item item2 = itemsCollect.Item("2");
                try
                {
                    // Puts buttons "1" and "2" 20 units below the bottom edge of Rectangle; for
                    // example Top 300 and Height 150 give a Top of 470 for both.
                    int relativeItemVerticalPosition = rectangleItem.Top + rectangleItem.Height + 20;
                    item1.Top = relativeItemVerticalPosition;
                    item2.Top = relativeItemVerticalPosition;
                }
                catch { }
                finally
                {
                    // Any failure while positioning is swallowed by the empty catch, so these
                    // releases still run, in reverse order of acquisition.
                    Memory.ReleaseComObject(item2);
                    Memory.ReleaseComObject(item1);
                    Memory.ReleaseComObject(rectangleItem);
                    Memory.ReleaseComObject(itemsCollect);
                    Memory.ReleaseComObject(form);
                }
            }
            catch(Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Copies the U_Code of the chosen record into the matching plan field, then writes the
        /// whole plan back to the form.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                // A cancelled choice arrives with no selected rows and leaves the form unchanged.
                if (cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
                {
                    switch (cflEvent.ChooseFromListUID)
                    {
                        case "CFL_SamplingTable":
                            Form form = itemEvent.CurrentForm;
                            IQualityPlan qualityPlan = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OQPN) as IQualityPlan;
                            ((UIUDOBean)qualityPlan).LoadFromForm(form);
                            // Only row 0 is read, even when several rows were selected.
                            qualityPlan.U_SamplingTable = (string)cflEvent.SelectedObjects.GetValue("U_Code", 0);
                            ((UIUDOBean)qualityPlan).LoadToForm(form);
                            // Switching to update mode marks the record as changed so it can be
                            // saved; a document still in add mode keeps that mode.
                            if (form.Mode != BoFormMode.fm_ADD_MODE) { form.Mode = BoFormMode.fm_UPDATE_MODE; }
                            // The form is fetched and released only inside a matched case; any
                            // other list ID touches no form.
                            Memory.ReleaseComObject(form);
                            break;
                        case "CFL_InspectionLevel":
                            Form form1 = itemEvent.CurrentForm;
                            IQualityPlan qualityPlan1 = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OQPN) as IQualityPlan;
                            ((UIUDOBean)qualityPlan1).LoadFromForm(form1);
                            qualityPlan1.U_InspectionLevel = (string)cflEvent.SelectedObjects.GetValue("U_Code", 0);
                            ((UIUDOBean)qualityPlan1).LoadToForm(form1);
                            if (form1.Mode != BoFormMode.fm_ADD_MODE) { form1.Mode = BoFormMode.fm_UPDATE_MODE; }
                            Memory.ReleaseComObject(form1);
                            break;
                        case "CFL_AcceptanceQualityLimit":
                            Form form2 = itemEvent.CurrentForm;
                            IQualityPlan qualityPlan2 = Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.DORBEFEN_OQPN) as IQualityPlan;
                            ((UIUDOBean)qualityPlan2).LoadFromForm(form2);
                            qualityPlan2.U_AcceptanceQualityLimit = (string)cflEvent.SelectedObjects.GetValue("U_Code", 0);
                            ((UIUDOBean)qualityPlan2).LoadToForm(form2);
                            if (form2.Mode != BoFormMode.fm_ADD_MODE) { form2.Mode = BoFormMode.fm_UPDATE_MODE; }
                            Memory.ReleaseComObject(form2);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// The "Load" user data source works as a counter that skips matrix loads. For example,
        /// with "2" the next event is blocked and the value becomes "1", the one after is blocked
        /// and it becomes "0", and later loads go ahead. A value that does not parse, or one of
        /// zero or less, lets the load proceed, and any exception is swallowed.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                int currentLoadValue = 0;
                if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out currentLoadValue) && currentLoadValue > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (currentLoadValue - 1).ToString();
                }
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Acceptance depends only on the form type, not on the item or the event type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool isItemValidating = itemEvent.FormTypeEx == "DORBEFEN_QualityPlan";

            return isItemValidating;
        }
        public void InitializeFormResizeInfo()
        {
            // The layout file path is built from the process's current directory, so the resizer
            // depends on the working directory the add-on is started in.
            this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\QualityControl\QualityPlan\DORBEFEN_QualityPlanForm.xml");
        }
    }
}

/*
 * Handles item events of the quality plan form. These cover link buttons that open the sampling
 * table, inspection level and acceptance quality limit records, choose-from-list picks that fill
 * those same three fields, and form resizing. Each link and pick first copies the form into a
 * quality plan document object, so the field values read or written go through that object.
 * Resizing relies on a layout read from the form's XML file and on a restore helper, both set up
 * in the constructor. OnMatrixLoadBefore consumes the Load counter that the data event handler
 * sets after an update.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Tools;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    class QualityPlanEventHandler : ApplicationItemEvent
    {
        public QualityPlanEventHandler()
        {
            // Both the default and the current size start at 725 by 510 before any resize event.
            defaultFormHeight = 510;
            defaultFormWidth = 725;
            currentFormHeight = 510;
            currentFormWidth = 725;

            this.validatingControls = new List<string>(1);

            // The resize layout must exist before OnFormResizeAfter calls formresizer.Resize.
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // Each link case cancels the default link action and looks up a code in the
                // matching table by the field's value. It opens that master data form only when
                // the lookup returns a non-empty string.
                switch (itemEvent.ItemUID)
                {
                    case "SamTabLnk":
                        IQualityPlan udo = UdoFactoryClass.CreateDocument("", ObjectTypes.UD_QualityPlan) as IQualityPlan;
                        (udo as UIUDOBean).LoadFromForm(form);

                        // Bubbling is turned off before the lookup, so the default link action is
                        // cancelled even when no record is found.
                        SetBubbleEvent(false);

                        // Queries @DORBEFEN_OSTB with the Code and U_Code column names and the
                        // plan's sampling table value.
                        string areaCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OSTB", "Code", "U_Code", (object)udo.U_SamplingTable);

                        if (string.IsNullOrEmpty(areaCode))
                            break;

                        FormOpener.OpenMasterDataForm("DORBEFEN_OSTB", areaCode, ObjectTypes.UD_SamplingTable, false);
                        break;

                    case "InsLevLnk":
                        IQualityPlan udo1 = UdoFactoryClass.CreateDocument("", ObjectTypes.UD_QualityPlan) as IQualityPlan;
                        (udo1 as UIUDOBean).LoadFromForm(form);

                        SetBubbleEvent(false);

                        string areaCode1 = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OILV", "Code", "U_Code", (object)udo1.U_InspectionLevel);

                        if (string.IsNullOrEmpty(areaCode1))
                            break;

                        FormOpener.OpenMasterDataForm("DORBEFEN_OILV", areaCode1, ObjectTypes.UD_InspectionLevel, false);
                        break;

                    case "AQLimitLnk":
                        IQualityPlan udo2 = UdoFactoryClass.CreateDocument("", ObjectTypes.UD_QualityPlan) as IQualityPlan;
                        (udo2 as UIUDOBean).LoadFromForm(form);

                        SetBubbleEvent(false);

                        string areaCode2 = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OAQL", "Code", "U_Code", (object)udo2.U_AcceptanceQualityLimit);

                        // Same as the two cases above, written as a single condition instead of an
                        // early break.
                        if (!string.IsNullOrEmpty(areaCode2))
                            FormOpener.OpenMasterDataForm("DORBEFEN_OAQL", areaCode2, ObjectTypes.UD_AcceptanceQualityLimit, false);
                        break;
                }
            }
            catch (System.Exception exception)
            {
                // Errors are logged, and the form wrapper is still released in finally.
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The restore helper can ask for post-resize handling to be skipped, in which case
            // nothing is moved or released.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            var form = itemEvent.CurrentForm;
            this.formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

            // The layout is reapplied only for a visible form.
            if (form.Visible)
                formresizer.Resize(ref form);

            Items items = form.Items;
            Item rectangle = items.Item("Rectangle");
            Item btnOk = items.Item("1");
            Item btnCancel = items.Item("2");

            try
            {
                // OK and Cancel are placed 20 units below the rectangle's bottom edge; for
                // example, a rectangle at top 100 with height 300 puts both buttons at 420.
                int top = rectangle.Top + rectangle.Height + 20;
                btnOk.Top = top;
                btnCancel.Top = top;
            }
            catch (System.Exception) { }
            finally
            {
                // Wrappers are released in the reverse order they were obtained, the child items
                // before the form.
                Memory.ReleaseComObject(btnCancel);
                Memory.ReleaseComObject(btnOk);
                Memory.ReleaseComObject(rectangle);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }

        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent CFLevent = itemEvent.CFL_Event;

                // Nothing happens when the list was closed without a selection.
                if (CFLevent.SelectedObjects != null && CFLevent.SelectedObjects.Rows.Count > 0)
                {
                    switch (CFLevent.ChooseFromListUID)
                    {
                        case "CFL_SamplingTable":
                            Form form = itemEvent.CurrentForm;
                            IQualityPlan udo = UdoFactoryClass.CreateDocument("", ObjectTypes.UD_QualityPlan) as IQualityPlan;
                            (udo as UIUDOBean).LoadFromForm(form);

                            // Only the U_Code of the first selected row is used, even if several
                            // rows were chosen.
                            udo.U_SamplingTable = CFLevent.SelectedObjects.GetValue("U_Code", 0);

                            (udo as UIUDOBean).LoadToForm(form);
                            // Writing the value back through the document object and switching to
                            // update mode marks the record as changed; add mode is kept so a new
                            // record stays new.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            Memory.ReleaseComObject(form);
                            break;

                        case "CFL_InspectionLevel":
                            Form form1 = itemEvent.CurrentForm;
                            IQualityPlan udo1 = UdoFactoryClass.CreateDocument("", ObjectTypes.UD_QualityPlan) as IQualityPlan;
                            (udo1 as UIUDOBean).LoadFromForm(form1);

                            udo1.U_InspectionLevel = CFLevent.SelectedObjects.GetValue("U_Code", 0);

                            (udo1 as UIUDOBean).LoadToForm(form1);
                            if (form1.Mode != BoFormMode.fm_ADD_MODE)
                                form1.Mode = BoFormMode.fm_UPDATE_MODE;
                            Memory.ReleaseComObject(form1);
                            break;

                        case "CFL_AcceptanceQualityLimit":
                            Form form2 = itemEvent.CurrentForm;
                            IQualityPlan udo2 = UdoFactoryClass.CreateDocument("", ObjectTypes.UD_QualityPlan) as IQualityPlan;
                            (udo2 as UIUDOBean).LoadFromForm(form2);

                            udo2.U_AcceptanceQualityLimit = CFLevent.SelectedObjects.GetValue("U_Code", 0);

                            (udo2 as UIUDOBean).LoadToForm(form2);
                            if (form2.Mode != BoFormMode.fm_ADD_MODE)
                                form2.Mode = BoFormMode.fm_UPDATE_MODE;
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
        /// Load acts as a countdown. While it parses to a number above 0, the matrix load is
        /// cancelled and the value drops by one, so the 1 set after an update skips exactly one
        /// load and leaves 0.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                int loadNumber = 0;

                // If Load does not exist or does not parse, the matrix load goes ahead; the empty
                // catch swallows the lookup error.
                if (Int32.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out loadNumber) && loadNumber > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadNumber - 1).ToString();
                }
            }
            catch
            { }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Item events are handled only for the DORBEFEN_QualityPlan form type.
            return itemEvent.FormTypeEx == "DORBEFEN_QualityPlan";
        }
        public void InitializeFormResizeInfo()
        {
            // The layout file path is built from the process's current directory, so it depends on
            // where the application was started.
            this.formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\QualityControl\QualityPlan\DORBEFEN_QualityPlanForm.xml");
        }
    }
}

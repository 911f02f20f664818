/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_QualityPlan". Link buttons open
 * the master data forms for the plan's sampling table, inspection level and acceptance quality
 * limit. Choose-from-list selections write the chosen code back into the plan, and resizing moves
 * two sections below a rectangle. Each handler that reads or changes field values builds a new
 * quality plan document from the factory and loads it from the form, so the form itself carries
 * the data between events. Errors in the link and choose-from-list handlers go to
 * ExceptionHandler.RegisterError, while resize and matrix-load errors are swallowed.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Queries;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_QualityPlan")]
    [Log]

    internal class QualityPlanEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Sets up the state shared by the handlers. It creates an empty list of validating
        /// controls with capacity one, reads the resize layout that OnFormResizeAfter uses through
        /// formresizer, and creates the helper that tracks form restore requests.
        /// </summary>
        public QualityPlanEventHandler()
        {
            validatingControls = new List<string>(1);
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Runs before the pressed item's default action. For each of the three link items it reads
        /// the plan from the form and queries the matching user table for the Code of the row whose
        /// U_Code equals the plan's field. It opens that master data record only when the query
        /// returns a non-empty code. Presses on any other item pass through unchanged.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form Form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "SamTabLnk":
                        var document = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan) as IQualityPlan;
                        (document as UIUDOBean).LoadFromForm(Form);
                        // Bubbling is cancelled before the lookup, so the default link action is
                        // suppressed even when no code is found and nothing opens.
                        this.SetBubbleEvent(false);
                        string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OSTB", "Code", "U_Code", document.U_SamplingTable);
                        if (string.IsNullOrEmpty(code))
                        {
                            break;
                        }

                        FormOpener.OpenMasterDataForm("DORBEFEN_OSTB", code, API.Core.ObjectTypes.DorbeFen_OSTB, false);

                        break;

                    case "InsLevLnk":
                        var document1 = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan) as IQualityPlan;
                        (document1 as UIUDOBean).LoadFromForm(Form);
                        this.SetBubbleEvent(false);
                        string code1 = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OILV", "Code", "U_Code", document1.U_InspectionLevel);
                        if (string.IsNullOrEmpty(code1))
                        {
                            break;
                        }

                        FormOpener.OpenMasterDataForm("DORBEFEN_OILV", code1, API.Core.ObjectTypes.DorbeFen_OILV, false);

                        break;

                    case "AQLimitLnk":
                        var document2 = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan) as IQualityPlan;
                        (document2 as UIUDOBean).LoadFromForm(Form);
                        this.SetBubbleEvent(false);
                        string code2 = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OAQL", "Code", "U_Code", document2.U_AcceptanceQualityLimit);

                        // Follows the same rule as the other two links, written as a positive
                        // check: a null or empty code opens nothing.
                        if (!string.IsNullOrEmpty(code2))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_OAQL", code2, API.Core.ObjectTypes.DorbeFen_OAQL, false);
                        }

                        break;
                }
            }
            catch (Exception exp)
            {
                ExceptionHandler.RegisterError(exp.Message, true, exp);
            }
            finally
            {
                // The form is released even when the query or the form opener throws.
                Memory.ReleaseComObject(Form);
            }
        }

        /// <summary>
        /// After the resizer has scaled the items, sections "1" and "2" are placed 20 pixels below
        /// the bottom edge of "Rectangle". For example, a rectangle with Top 10 and Height 50 puts
        /// both sections at Top 80.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The method returns before any COM object is acquired, so this early exit needs no
            // release.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            Form Form = itemEvent.CurrentForm;
            // Restore Request
            formRestoreAdjHelper.OnFormResize(Form, ref itemEvent);
            // The stored layout is applied only while the form is visible, but the sections are
            // still repositioned when it is hidden.
            if (Form.Visible)
                formresizer.Resize(ref Form);
            var items = Form.Items;
            var ITRectangle = items.Item("Rectangle");
            var ITSection1 = items.Item("1");
            var ITSection2 = items.Item("2");
            try
            {
                int sectionsTop = ITRectangle.Top + ITRectangle.Height + 20;
                ITSection1.Top = sectionsTop;
                ITSection2.Top = sectionsTop;
            }
            catch
            {

            }
            finally
            {
                // The COM objects are released in reverse order of acquisition, the form
                // last.
                Memory.ReleaseComObject(ITSection2);
                Memory.ReleaseComObject(ITSection1);
                Memory.ReleaseComObject(ITRectangle);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(Form);
            }
        }

        /// <summary>
        /// Runs after a choose-from-list closes. If at least one row was selected, it writes the
        /// U_Code of the first selected row into the plan field that matches the list's UID. It
        /// then reloads the form from the document. A null selection or zero rows changes nothing.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                if ((oCFLEvento.SelectedObjects != null) && (oCFLEvento.SelectedObjects.Rows.Count > 0))
                {
                    switch (oCFLEvento.ChooseFromListUID)
                    {
                        case "CFL_SamplingTable":
                            {
                                Form oForm = itemEvent.CurrentForm;
                                var document = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan) as IQualityPlan;
                                (document as UIUDOBean).LoadFromForm(oForm);
                                document.U_SamplingTable = oCFLEvento.SelectedObjects.GetValue("U_Code", 0);
                                (document as UIUDOBean).LoadToForm(oForm);

                                // A record being added stays in add mode, and any other mode
                                // becomes update mode so the new value can be saved.
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                Memory.ReleaseComObject(oForm);

                                break;
                            }

                        case "CFL_InspectionLevel":
                            {
                                Form oForm1 = itemEvent.CurrentForm;
                                var document1 = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan) as IQualityPlan;
                                (document1 as UIUDOBean).LoadFromForm(oForm1);
                                document1.U_InspectionLevel = oCFLEvento.SelectedObjects.GetValue("U_Code", 0);
                                (document1 as UIUDOBean).LoadToForm(oForm1);

                                if (oForm1.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm1.Mode = BoFormMode.fm_UPDATE_MODE;
                                Memory.ReleaseComObject(oForm1);

                                break;
                            }

                        case "CFL_AcceptanceQualityLimit":
                            {
                                Form oForm2 = itemEvent.CurrentForm;
                                var document2 = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan) as IQualityPlan;
                                (document2 as UIUDOBean).LoadFromForm(oForm2);
                                document2.U_AcceptanceQualityLimit = oCFLEvento.SelectedObjects.GetValue("U_Code", 0);
                                (document2 as UIUDOBean).LoadToForm(oForm2);

                                if (oForm2.Mode != BoFormMode.fm_ADD_MODE)
                                    oForm2.Mode = BoFormMode.fm_UPDATE_MODE;
                                Memory.ReleaseComObject(oForm2);

                                break;
                            }
                    }
                }
            }
            catch (Exception exp)
            {
                ExceptionHandler.RegisterError(exp.Message, true, exp);
            }
        }

        /// <summary>
        /// Uses the numeric user data source "Load" as a countdown of matrix loads to suppress.
        /// While its value is positive, each load is cancelled and the value drops by one. For
        /// example, a value of 2 blocks the next two loads and leaves 0, after which loads go
        /// through. Non-numeric, zero or negative values let the load proceed.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form Form = itemEvent.CurrentForm;
            try
            {
                int Pos = 0;
                if (int.TryParse(Form.DataSources.UserDataSources.Item("Load").Value, out Pos))
                {
                    if ((Pos > 0))
                    {
                        this.SetBubbleEvent(false);
                        Form.DataSources.UserDataSources.Item("Load").Value = (Pos - 1).ToString();
                    }
                }
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(Form);
            }
        }

        /// <summary>
        /// The extended form type must equal "DORBEFEN_QualityPlan" exactly, since string equality
        /// here is ordinal and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == ("DORBEFEN_QualityPlan");
        }

        /// <summary>
        /// Each call replaces formresizer with a fresh instance built from the XML file.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            // The resize layout is read from the quality plan form definition, and the path is
            // built from the current working directory, so it depends on where the process is
            // started.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\QualityControl\QualityPlan\DORBEFEN_QualityPlanForm.xml");
        }
    }
}

/*
 * Handles UI events for the quality plan form: link buttons, choose-from-list picks, resizing and
 * matrix loading. Link presses and list picks go through the same round trip, where a quality plan
 * document is filled from the form, read or changed, and for picks written back. Resizing first
 * asks the restore helper whether to skip, then runs the XML-driven resizer and places two panels
 * below a rectangle item. A "Load" user data source acts as a countdown that cancels that many
 * matrix loads.
 */
using System.Collections.Generic;
using NLog;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using DataTable = System.Data.DataTable;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent(CustomUDO.QualityPlan.FormType)]
    class QualityPlanEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the resize info from the form XML and a restore-adjust helper, which
        /// OnFormResizeAfter reads on every resize.
        /// </summary>
        public QualityPlanEventHandler()
        {
            validatingControls = new List<string>(1);
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Each link case rebuilds the plan from the form to read its current code and opens the
        /// matching master data form by key.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "SamTabLnk":
                        {
                            var udo = Factory.UdoFactoryClass.CreateDocument() as IQualityPlan;
                            (udo as UIUDOBean).LoadFromForm(form);
                            // Bubbling is switched off before the lookup, so it stays off even
                            // when no key is found and nothing opens.
                            SetBubbleEvent(false);
                            // The query is given the sampling table, the "Code" and "U_Code"
                            // columns and the plan's sampling table value; only a non-empty result
                            // is used as the key.
                            var sampleTableKey = QueryManager.ExecuteSimpleQuery<string>(string.Empty,"@DORBEFEN_OSTB","Code", "U_Code", udo.U_SamplingTable);
                            if (!string.IsNullOrEmpty(sampleTableKey))
                                FormOpener.OpenMasterDataForm(CustomUDO.QualitySampleTable.TableName, sampleTableKey, CustomUDO.QualitySampleTable.ObjectType, false);
                        }
                        break;
                    case "InsLevLnk":
                        {
                            var udo = Factory.UdoFactoryClass.CreateDocument() as IQualityPlan;
                            (udo as UIUDOBean).LoadFromForm(form);
                            SetBubbleEvent(false);
                            var inspectionLevelKey = QueryManager.ExecuteSimpleQuery<string>(string.Empty,"@DORBEFEN_OILV", "Code", "U_Code",udo.U_InspectionLevel);
                            if (!string.IsNullOrEmpty(inspectionLevelKey))
                                FormOpener.OpenMasterDataForm(CustomUDO.InspectionLevel.TableName, inspectionLevelKey, CustomUDO.InspectionLevel.ObjectType, false);
                        }
                        break;
                    case "AQLimitLnk":
                        {
                            var udo = Factory.UdoFactoryClass.CreateDocument() as IQualityPlan;
                            (udo as UIUDOBean).LoadFromForm(form);
                            SetBubbleEvent(false);
                            var acceptanceLimitKey = QueryManager.ExecuteSimpleQuery<string>(string.Empty,"@DORBEFEN_OAQL","Code","U_Code", udo.U_AcceptanceQualityLimit);
                            if (!string.IsNullOrEmpty(acceptanceLimitKey))
                                FormOpener.OpenMasterDataForm(CustomUDO.AcceptanceQualityLimit.TableName, acceptanceLimitKey, CustomUDO.AcceptanceQualityLimit.ObjectType,false);
                        }
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // Errors go to the shared handler; the finally block still releases the form COM
                // object.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { Memory.ReleaseComObject(form); }
        }

        /// <summary>
        /// The restore helper can disable this handler, in which case neither the resizer nor the
        /// panel placement runs.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            Form form = itemEvent.CurrentForm;
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

            // The XML-driven resizer only runs for a visible form; the panel placement below runs
            // either way.
            if (form.Visible)
                formresizer.Resize(ref form);

            Items items = form.Items;
            Item rectangle = items.Item("Rectangle");
            Item cfPanel = items.Item("1");
            Item listPanel = items.Item("2");

            try
            {
                // Both panels sit 20 below the rectangle's bottom edge; for example, Top 10 and
                // Height 100 give a top of 130.
                int top = rectangle.Top + rectangle.Height + 20;
                cfPanel.Top = top;
                listPanel.Top = top;

            }
            catch
            {
            }
            finally
            {
                // COM objects are released in reverse order of acquisition, including when setting
                // Top throws.
                Memory.ReleaseComObject(listPanel);
                Memory.ReleaseComObject(cfPanel);
                Memory.ReleaseComObject(rectangle);
                Memory.ReleaseComObject(items);
            }

        }

        /// <summary>
        /// Nothing happens when the pick returned no rows; otherwise only the first selected row's
        /// U_Code is used.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cfl = itemEvent.CFL_Event;
                if (cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count > 0)
                {
                    switch (cfl.ChooseFromListUID)
                    {
                        case "CFL_SamplingTable":
                            {
                                var form = itemEvent.CurrentForm;
                                // Loading the whole plan from the form before setting one field
                                // keeps the other field values when it is written back.
                                var udo = (Factory.UdoFactoryClass.CreateDocument() as IQualityPlan);
                                (udo as UIUDOBean).LoadFromForm(form);
                                udo.U_SamplingTable = cfl.SelectedObjects.GetValue("U_Code", 0);
                                (udo as UIUDOBean).LoadToForm(form);
                                // A form in add mode stays in add mode; in any other mode it
                                // switches to update mode so the change can be saved.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        case "CFL_InspectionLevel":
                            {
                                var form = itemEvent.CurrentForm;
                                var udo = (Factory.UdoFactoryClass.CreateDocument() as IQualityPlan);
                                (udo as UIUDOBean).LoadFromForm(form);
                                udo.U_InspectionLevel = cfl.SelectedObjects.GetValue("U_Code", 0);
                                (udo as UIUDOBean).LoadToForm(form);
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            break;
                        case "CFL_AcceptanceQualityLimit":
                            {
                                var form = itemEvent.CurrentForm;
                                var udo = (Factory.UdoFactoryClass.CreateDocument() as IQualityPlan);
                                (udo as UIUDOBean).LoadFromForm(form);
                                udo.U_AcceptanceQualityLimit = cfl.SelectedObjects.GetValue("U_Code",0);
                                (udo as UIUDOBean).LoadToForm(form);
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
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
        /// The "Load" user data source is a countdown: with "2", the next two loads are cancelled
        /// (2→1, 1→0) and the third proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                int loadCount = 0;
                // A non-numeric or zero value lets the load go through unchanged; any error is
                // swallowed.
                if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out loadCount))
                {
                    if (loadCount > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadCount - 1).ToString();
                    }
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// Claims an event only when the form type equals the quality plan form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result = itemEvent.FormTypeEx == CustomUDO.QualityPlan.FormType;

            return result;
        }

        public void InitializeFormResizeInfo()
        {
            // The XML path is built from the process's current directory, so it depends on the
            // working directory at start-up.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\QualityControl\\QualityPlan\\DORBEFEN_QualityPlanForm.xml");
        }


    }
}

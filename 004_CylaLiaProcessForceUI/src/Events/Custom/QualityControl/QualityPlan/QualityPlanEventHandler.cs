/*
 * Handles UI events for forms of type "DORBEFEN_QualityPlan". Link buttons open the master record
 * for the plan's sampling table, inspection level or acceptance quality limit. Choose-from-list
 * picks write the chosen code back into the form. Resizing re-lays out the form and puts the two
 * standard buttons under the "Rectangle" item, and a counter in the "Load" user data source can
 * hold off matrix loads. Handlers that need field values build a fresh quality plan object, fill
 * it with LoadFromForm, and write it back with LoadToForm only when they change something.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.UI.FormHelper.DataTransfer;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.DataInterfaces;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Integration.Synchronization;
using Item = SAPbouiCOM.Item;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using System.Linq.Expressions;
using System.Data;
using CylaLia.Core.DI.Documents.Actions;
using CylaLia.Core.ChooseFromList;
using CylaLia.ProcessForce.API.DataInterfaces.Master;
using SAPbobsCOM;
using CylaLia.ProcessForce.UI.Documents.QM.QualityPlan;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    /// <summary>
    /// The same form type string that HandleEvent compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_QualityPlan")]
	class QualityPlanEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
	{
		/// <summary>
		/// The resize layout is loaded here once, so formresizer exists before any
		/// OnFormResizeAfter call uses it.
		/// </summary>
		public QualityPlanEventHandler()
		{
            validatingControls = new List<string>(1);
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Runs before the default handling of a pressed item and acts only on the three link
        /// items. Any other item falls through with the event left to bubble.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
			{
				switch (itemEvent.ItemUID)
				{
					case "SamTabLnk":
                        {
                            // The plan object is only a carrier for the current form values, so
                            // the code can read the sampling table field as a typed property.
                            CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan qualityPlan = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan) as CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan;
                            (qualityPlan as UIUDOBean).LoadFromForm(form);
                            // The default link action is cancelled even when no matching record is
                            // found below, so a press on an empty field does nothing.
                            SetBubbleEvent(false);
                            // Finds the record's Code where U_Code equals the plan's sampling
                            // table, because the master data form is opened by Code. If the field
                            // is empty or nothing matches, the result is empty.
                            string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OSTB", "Code", "U_Code", qualityPlan.U_SamplingTable);
                            // No match means no form is opened and no message is shown.
                            if (!string.IsNullOrEmpty(code))
                                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_OSTB", code, API.Core.ObjectTypes.SamplingTable, false);
                            break;
                        }
					// Same pattern as the sampling table link, against the inspection level table.
					case "InsLevLnk":
                        {
                            CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan qualityPlan = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan) as CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan;
                            (qualityPlan as UIUDOBean).LoadFromForm(form);
                            SetBubbleEvent(false);
                            string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OILV", "Code", "U_Code", qualityPlan.U_InspectionLevel);
                            if (!string.IsNullOrEmpty(code))
                                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_OILV", code, API.Core.ObjectTypes.InspectionLevel, false);
                            break;
                        }
                    // Same pattern again, against the acceptance quality limit table.
                    case "AQLimitLnk":
                        {
                            CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan qualityPlan = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan) as CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan;
                            (qualityPlan as UIUDOBean).LoadFromForm(form);
                            SetBubbleEvent(false);
                            string code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OAQL", "Code", "U_Code", qualityPlan.U_AcceptanceQualityLimit);
                            if (!string.IsNullOrEmpty(code))
                                API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_OAQL", code, API.Core.ObjectTypes.AcceptanceQualityLimit, false);
                            break;
                        }
                }
            }
			catch (Exception ex)
            {
                // Errors from the lookup or form opening are reported here instead of reaching the
                // event loop.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
				// Runs on success and on error, so the form reference taken from the event is
				// always released.
				Memory.ReleaseComObject(form);
			}
		}

        /// <summary>
        /// Runs after the form is resized or restored.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // While the restore helper reports this flag, the whole re-layout is skipped.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            var form = itemEvent.CurrentForm;
            // The helper sees the event before the layout is recalculated.
            formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
            
            // A hidden form is not resized from the XML layout, but the buttons below are still
            // moved.
            if (form.Visible)
                formresizer.Resize(ref form);

            var items = form.Items;
            var rectangle = items.Item("Rectangle");
            var button1 = items.Item("1");
            var button2 = items.Item("2");

            int bottomOfrectangle;

            try
            {
                // The buttons are placed 20 units below the rectangle's bottom edge. A rectangle
                // with Top 300 and Height 100 puts both buttons at Top 420.
                bottomOfrectangle = rectangle.Top + rectangle.Height + 20;
                button1.Top = bottomOfrectangle;
                button2.Top = bottomOfrectangle;
            }
            catch { }
            finally
            {
                // Releases happen in reverse order of fetching and run even if positioning threw.
                Memory.ReleaseComObject(button2);
                Memory.ReleaseComObject(button1);
                Memory.ReleaseComObject(rectangle);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after a choose-from-list closes and copies the selection into the matching plan
        /// field.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent cflData = itemEvent.CFL_Event;
                // A cancelled list gives no rows, or null SelectedObjects, and nothing changes.
                if (cflData.SelectedObjects != null && cflData.SelectedObjects.Rows.Count > 0)
                    switch (cflData.ChooseFromListUID)
                    {
                        case "CFL_SamplingTable":
                            {
                                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                                CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan qualityPlan = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan) as CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan;
                                (qualityPlan as UIUDOBean).LoadFromForm(form);
                                // Only the first selected row is used, and its U_Code becomes the
                                // field value.
                                qualityPlan.U_SamplingTable = cflData.SelectedObjects.GetValue("U_Code", 0);
                                (qualityPlan as UIUDOBean).LoadToForm(form);
                                // A record that already exists is switched to update mode so the
                                // change can be saved. A new record stays in add mode.
                                if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                Memory.ReleaseComObject(form);
                            }
                            break;
                        // Same steps as the sampling table case, for the inspection level field.
                        case "CFL_InspectionLevel":
                            {
                                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                                CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan qualityPlan = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan) as CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan;
                                (qualityPlan as UIUDOBean).LoadFromForm(form);
                                qualityPlan.U_InspectionLevel = cflData.SelectedObjects.GetValue("U_Code", 0);
                                (qualityPlan as UIUDOBean).LoadToForm(form);
                                if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                Memory.ReleaseComObject(form);
                            }
                            break;
                        // Same steps again, for the acceptance quality limit field.
                        case "CFL_AcceptanceQualityLimit":
                            {
                                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                                CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan qualityPlan = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityPlan) as CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan.IQualityPlan;
                                (qualityPlan as UIUDOBean).LoadFromForm(form);
                                qualityPlan.U_AcceptanceQualityLimit = cflData.SelectedObjects.GetValue("U_Code", 0);
                                (qualityPlan as UIUDOBean).LoadToForm(form);
                                if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                Memory.ReleaseComObject(form);
                            }
                            break;
                    }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
		/// <summary>
		/// The "Load" user data source acts as a countdown of matrix loads to suppress. A value of
		/// "2" cancels this load and stores "1", the next load stores "0", and later loads go
		/// ahead.
		/// </summary>
		public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			SAPbouiCOM.Form form = itemEvent.CurrentForm;
			try
			{
				int loadTill = 0;
				// A value that is not a number, or is zero or negative, lets the load go ahead
				// with no change.
				if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out loadTill))
				{
					if (loadTill > 0)
					{
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadTill - 1).ToString();
                    }
				}
			}
			catch { }
			finally
			{
				Memory.ReleaseComObject(form);
			}
		}

        /// <summary>
        /// Only events from quality plan forms reach this handler's overrides.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_QualityPlan";
        }

        public void InitializeFormResizeInfo()
        {
            // The path is built from the process's current working directory, so the XML must sit
            // under UI\Forms\Custom\QualityControl\QualityPlan there.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\QualityControl\\QualityPlan\\DORBEFEN_QualityPlanForm.xml");
        }
    }
}

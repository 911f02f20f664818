/*
 * Handles context menu clicks on the schedule form, acting only after a click. A click either
 * copies the whole schedule into a new form in add mode, opens a maintenance orders report from a
 * tuple cached in ScheduleContextMenuInitializer.PMScheduleData under a key built from the form
 * and menu IDs, or adds or deletes a matrix row through MatrixContextMenuManager. Duplicate reads
 * the source form into one schedule document and builds a second one from a freshly loaded form.
 * It then copies header fields and each child table, remapping the line numbers that tie child
 * rows to their parent rows, writes the copy to the new form and closes the source.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
	[EnableEvent("DORBEFEN_PMSchedule")]
	class ScheduleContextMenuEventHandler : ApplicationContextMenuEvent
	{
		/// <summary>
		/// Empty, so nothing here blocks or changes a click before it runs.
		/// </summary>
		public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
		}

		/// <summary>
		/// Both the menu UID switch and the matrix context menu check run on every click, so one
		/// click can match both. The finally block releases the form's COM reference even if a step
		/// throws.
		/// </summary>
		public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			Form CurrentForm = menuEvent.CurrentForm;
			try
			{
				switch (menuEvent.MenuUID)
                {
					case "Duplicate":
						Duplicate(CurrentForm);
                        break;
					case "MaintenanceOrdersReport":
                        // The key joins the form's unique ID and the menu UID with an underscore,
                        // so form "F_7" gives "F_7_MaintenanceOrdersReport". It must match the key
                        // stored in PMScheduleData.
                        string parentFormId = string.Format("{0}_{1}", CurrentForm.UniqueID, menuEvent.MenuUID);
                        // If the cache is null or holds no entry for this form, the click does
                        // nothing and shows no message.
                        if (ScheduleContextMenuInitializer.PMScheduleData != null && ScheduleContextMenuInitializer.PMScheduleData.ContainsKey(parentFormId))
						{
							Tuple<string, string, string, string,int> kvp = ScheduleContextMenuInitializer.PMScheduleData[parentFormId];
							// The five tuple items are passed positionally, Item1 to Item5, so the
							// tuple layout in the cache must follow this parameter order.
							CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.PlantMaintenanceTools.MaintenanceOrdersReport(kvp.Item1, kvp.Item2, kvp.Item3, kvp.Item4, kvp.Item5);
						}
						break;
				}
				// This check is separate from the switch above. For a row add or a row delete, a
				// new schedule document object is handed to the manager, and the context menu is
				// disposed once the row change is done.
				if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Duplicate)
				{
					MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_F_PMSchedule_D));
					MatrixContextMenuManager.DisposeContextMenu(menuEvent);
				}
				else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
				{
					MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_F_PMSchedule_D));
					MatrixContextMenuManager.DisposeContextMenu(menuEvent);
				}
			}
			finally
			{
				// Releases the COM reference taken from the event, since the handler does not hold
				// on to the form after the click.
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(CurrentForm);
			}
		}

		/// <summary>
		/// Copies the schedule on the given form into a new form in add mode, child tables
		/// included, and then closes the given form.
		/// </summary>
		private static void Duplicate(Form form)
		{
			ISchedule data = (ISchedule) UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_F_PMSchedule_D);
			// Snapshot of the source form. Every value copied below is read from this object, not
			// from the form.
			data.LoadFromForm(form);

			// Opens a new, blank form of the schedule form type, which will receive the copy.
			Form newForm = FormDispatcher.Dispatch("DORBEFEN_OPMS").LoadForm(null);
			try
            {
				// Freezing stops the form from redrawing during the many writes below. The finally
				// block unfreezes it even if copying throws.
				newForm.Freeze(true);
				// Add mode is set before the form is read and written, so saving the form creates
				// a new record.
				newForm.Mode = BoFormMode.fm_ADD_MODE;
				ISchedule newData = (ISchedule)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.UDO_F_PMSchedule_D);
				// Loading from the blank form gives each child collection its starting lines. Each
				// copy loop below fills the last line (Count - 1) and calls Add to append a fresh
				// line after it.
				newData.LoadFromForm(newForm);
				// Code and every header field listed here are copied value for value from the
				// source.
				newData.Code = data.Code;
				newData.U_PMType = data.U_PMType;
				newData.U_PMClassCode = data.U_PMClassCode;
				newData.U_Supervisor = data.U_Supervisor;
				newData.U_DeactivatedDate = data.U_DeactivatedDate;
				newData.U_OutOfService = data.U_OutOfService;
				newData.U_TimeBased = data.U_TimeBased;
				newData.U_PerformEvery = data.U_PerformEvery;
				newData.U_PerformEveryType = data.U_PerformEveryType;
				newData.U_FreqWarning = data.U_FreqWarning;
				newData.U_FreqWarningType = data.U_FreqWarningType;
				newData.U_MeterBased = data.U_MeterBased;
				newData.U_Extluding = data.U_Extluding;
				newData.U_StartingValue = data.U_StartingValue;
				newData.U_MeterInterval = data.U_MeterInterval;
				newData.U_MeterWarning = data.U_MeterWarning;
				newData.U_MeterUnit = data.U_MeterUnit;
				newData.U_PMScope = data.U_PMScope;
				newData.U_MIClassCode = data.U_MIClassCode;
				newData.U_MICategoryCode = data.U_MICategoryCode;
				newData.U_MICode = data.U_MICode;
				newData.U_MIName = data.U_MIName;
				newData.U_MeterType = data.U_MeterType;
				newData.U_MOTemplate = data.U_MOTemplate;
				newData.U_MOClassCode = data.U_MOClassCode;
				newData.U_MOCategoryCode = data.U_MOCategoryCode;
				newData.U_Remarks = data.U_Remarks;

				// Rows with an empty MI code are skipped, for example a blank trailing matrix
				// line.
				foreach (IScheduleServicedMIs row in data.ServicedMIs)
				{
					if (string.IsNullOrEmpty(row.U_MICode))
						continue;
					newData.ServicedMIs.SetCurrentLine(newData.ServicedMIs.Count - 1);
					newData.ServicedMIs.U_LineCode = row.U_LineCode;
					newData.ServicedMIs.U_PMType = row.U_PMType;
					newData.ServicedMIs.U_MICode = row.U_MICode;
					newData.ServicedMIs.U_Description = row.U_Description;
					newData.ServicedMIs.U_MIClassCode = row.U_MIClassCode;
					newData.ServicedMIs.U_MICategoryCode = row.U_MICategoryCode;
					newData.ServicedMIs.U_EMType = row.U_EMType;
					newData.ServicedMIs.U_MeterUnit = row.U_MeterUnit;
					newData.ServicedMIs.U_MOTemplate = row.U_MOTemplate;
					newData.ServicedMIs.U_MOClassCode = row.U_MOClassCode;
					newData.ServicedMIs.U_MOCategoryCode = row.U_MOCategoryCode;
					newData.ServicedMIs.U_MOType = row.U_MOType;
					newData.ServicedMIs.U_MOStatus = row.U_MOStatus;
					newData.ServicedMIs.U_MOPriority = row.U_MOPriority;
					newData.ServicedMIs.U_MODuration = row.U_MODuration;
					newData.ServicedMIs.U_HoursPerDay = row.U_HoursPerDay;
					newData.ServicedMIs.U_TimeBased = row.U_TimeBased;
					newData.ServicedMIs.U_PerformEvery = row.U_PerformEvery;
					newData.ServicedMIs.U_PerformEveryType = row.U_PerformEveryType;
					newData.ServicedMIs.U_StartingDate = row.U_StartingDate;
					newData.ServicedMIs.U_StartingTime = row.U_StartingTime;
					newData.ServicedMIs.U_RequiredDate = row.U_RequiredDate;
					newData.ServicedMIs.U_RequiredTime = row.U_RequiredTime;
					newData.ServicedMIs.U_FreqWarning = row.U_FreqWarning;
					newData.ServicedMIs.U_FreqWarningType = row.U_FreqWarningType;
					newData.ServicedMIs.U_MeterBased = row.U_MeterBased;
					newData.ServicedMIs.U_Extluding = row.U_Extluding;
					newData.ServicedMIs.U_StartingValue = row.U_StartingValue;
					newData.ServicedMIs.U_RequiredMeterValue = row.U_RequiredMeterValue;
					newData.ServicedMIs.U_CurrentTriggerValue = row.U_CurrentTriggerValue;
					newData.ServicedMIs.U_MeterInterval = row.U_MeterInterval;
					newData.ServicedMIs.U_MeterWarning = row.U_MeterWarning;
					newData.ServicedMIs.U_AssignedTo = row.U_AssignedTo;
					newData.ServicedMIs.U_DeactivatedDate = row.U_DeactivatedDate;
					newData.ServicedMIs.U_OutOfService = row.U_OutOfService;
					newData.ServicedMIs.Add();
				}

				Dictionary<int, int> revTaskLines = new Dictionary<int, int>(1);
				foreach (IScheduleTasks row in data.Tasks)
				{
					if (string.IsNullOrEmpty(row.U_TaskCode))
                        continue;
					newData.Tasks.SetCurrentLine(newData.Tasks.Count - 1);
					newData.Tasks.U_TaskCode = row.U_TaskCode;
					newData.Tasks.U_TaskName = row.U_TaskName;
					newData.Tasks.U_Trade = row.U_Trade;
					newData.Tasks.U_EstimatedDuration = row.U_EstimatedDuration;
					newData.Tasks.U_PeopleRequired = row.U_PeopleRequired;
					// The new line number is read before Add moves the collection to a fresh line.
					// Dictionary.Add throws if two source tasks share a line number.
					revTaskLines.Add(row.U_LineNum, newData.Tasks.U_LineNum);
					newData.Tasks.Add();
				}
				foreach (IScheduleChecklists row in data.Checklists)
				{
					// Checklists with no task line (zero or less) or no check code are skipped.
					// Each remaining checklist must point at a task copied above, or the map
					// lookup on the next write throws KeyNotFoundException.
					if (row.U_TaskLineNum <= 0 || string.IsNullOrEmpty(row.U_CheckCode))
                        continue;
					newData.Checklists.SetCurrentLine(newData.Checklists.Count - 1);
					newData.Checklists.U_TaskLineNum = revTaskLines[row.U_TaskLineNum];
					newData.Checklists.U_CheckCode = row.U_CheckCode;
					newData.Checklists.U_CheckScope = row.U_CheckScope;
					newData.Checklists.U_Type = row.U_Type;
					newData.Checklists.U_RequiredEntry = row.U_RequiredEntry;
					newData.Checklists.U_Done = row.U_Done;
					newData.Checklists.U_MeterType = row.U_MeterType;
					newData.Checklists.U_Findings = row.U_Findings;
					newData.Checklists.U_MICode = row.U_MICode;
					newData.Checklists.U_FollowUp = row.U_FollowUp;
					newData.Checklists.U_SourceFollowUp = row.U_SourceFollowUp;
					newData.Checklists.U_MemoFollowUp = row.U_MemoFollowUp;
					newData.Checklists.U_Remarks = row.U_Remarks;
					newData.Checklists.Add();
				}

				// revTempLines maps route template lines and is used by route tasks, route
				// materials and route tools. revTempTaskLines maps route task lines and is used by
				// route checklists. The templates loop must therefore run before those three
				// loops, and the route tasks loop before the route checklists loop.
				Dictionary<int, int> revTempLines = new Dictionary<int, int>(1);
				Dictionary<int, int> revTempTaskLines = new Dictionary<int, int>(1);
				foreach (IScheduleRouteTemplates row in data.RouteTemplates)
				{
					// Templates with a sequence of zero or less, or with no template code, are not
					// copied, so no child row can be remapped to them.
					if (row.U_Sequence <= 0 || string.IsNullOrEmpty(row.U_TemplateCode))
                        continue;
					newData.RouteTemplates.SetCurrentLine(newData.RouteTemplates.Count - 1);
					newData.RouteTemplates.U_Sequence = row.U_Sequence;
					newData.RouteTemplates.U_TemplateCode = row.U_TemplateCode;
					newData.RouteTemplates.U_JobScope = row.U_JobScope;
					newData.RouteTemplates.U_MICode = row.U_MICode;
					newData.RouteTemplates.U_Description = row.U_Description;
					newData.RouteTemplates.U_MIExclude = row.U_MIExclude;
					newData.RouteTemplates.U_Dependent = row.U_Dependent;
					newData.RouteTemplates.U_HasAdvRelation = row.U_HasAdvRelation;
					newData.RouteTemplates.U_AdvRelationType = row.U_AdvRelationType;
					newData.RouteTemplates.U_Duration = row.U_Duration;
					newData.RouteTemplates.U_HoursPerDay = row.U_HoursPerDay;
					newData.RouteTemplates.U_MOPriority = row.U_MOPriority;
					newData.RouteTemplates.U_ParentMO = row.U_ParentMO;
					revTempLines.Add(row.U_LineNum, newData.RouteTemplates.U_LineNum);
					newData.RouteTemplates.Add();
				}
				foreach (IScheduleRouteTasks row in data.RouteTasks)
				{
					if (row.U_TemplateLineNo <= 0 || string.IsNullOrEmpty(row.U_TaskCode))
						continue;
					newData.RouteTasks.SetCurrentLine(newData.RouteTasks.Count - 1);
					// Remaps the parent template line through revTempLines. A route task whose
					// template was skipped has no entry, and the lookup throws.
					newData.RouteTasks.U_TemplateLineNo = revTempLines[row.U_TemplateLineNo];
					newData.RouteTasks.U_TaskCode = row.U_TaskCode;
					newData.RouteTasks.U_TaskName = row.U_TaskName;
					newData.RouteTasks.U_Trade = row.U_Trade;
					newData.RouteTasks.U_EstimatedDuration = row.U_EstimatedDuration;
					newData.RouteTasks.U_PeopleRequired = row.U_PeopleRequired;
					// Recorded before Add, as with tasks, so it holds the number of the line just
					// filled.
					revTempTaskLines.Add(row.U_LineNum, newData.RouteTasks.U_LineNum);
					newData.RouteTasks.Add();
				}
				foreach (IScheduleRouteChecklists row in data.RouteChecklists)
				{
                    if (row.U_RouteTaskLineNum <= 0 || string.IsNullOrEmpty(row.U_CheckCode))
						continue;
					newData.RouteChecklists.SetCurrentLine(newData.RouteChecklists.Count - 1);
					// Route checklists hang off route tasks, not templates, so they are remapped
					// through revTempTaskLines.
					newData.RouteChecklists.U_RouteTaskLineNum = revTempTaskLines[row.U_RouteTaskLineNum];
					newData.RouteChecklists.U_CheckCode = row.U_CheckCode;
					newData.RouteChecklists.U_CheckScope = row.U_CheckScope;
					newData.RouteChecklists.U_Type = row.U_Type;
					newData.RouteChecklists.U_RequiredEntry = row.U_RequiredEntry;
					newData.RouteChecklists.U_Done = row.U_Done;
					newData.RouteChecklists.U_MeterType = row.U_MeterType;
					newData.RouteChecklists.U_Findings = row.U_Findings;
					newData.RouteChecklists.U_MICode = row.U_MICode;
					newData.RouteChecklists.U_FollowUp = row.U_FollowUp;
					newData.RouteChecklists.U_SourceFollowUp = row.U_SourceFollowUp;
					newData.RouteChecklists.U_MemoFollowUp = row.U_MemoFollowUp;
					newData.RouteChecklists.U_Remarks = row.U_Remarks;
					newData.RouteChecklists.Add();
				}
				foreach (IScheduleRouteMaterials row in data.RouteMaterials)
				{
					if (row.U_TemplateLineNo <= 0 || string.IsNullOrEmpty(row.U_ItemCode))
                        continue;
					newData.RouteMaterials.SetCurrentLine(newData.RouteMaterials.Count - 1);
					// Route materials are remapped through the same template map as route tasks.
					newData.RouteMaterials.U_TemplateLineNo = revTempLines[row.U_TemplateLineNo];
					newData.RouteMaterials.U_MaterialListCode = row.U_MaterialListCode;
					newData.RouteMaterials.U_MaterialListDesc = row.U_MaterialListDesc;
					newData.RouteMaterials.U_MaterialListClass = row.U_MaterialListClass;
					newData.RouteMaterials.U_ItemCode = row.U_ItemCode;
					newData.RouteMaterials.U_RevisionCode = row.U_RevisionCode;
					newData.RouteMaterials.U_ItemName = row.U_ItemName;
					newData.RouteMaterials.U_Quantity = row.U_Quantity;
					newData.RouteMaterials.U_UoM = row.U_UoM;
					newData.RouteMaterials.U_WhsCode = row.U_WhsCode;
					newData.RouteMaterials.U_IssueType = row.U_IssueType;
					newData.RouteMaterials.Add();
				}
				foreach (IScheduleRouteTools row in data.RouteTools)
				{
					if (row.U_TemplateLineNo <= 0 || string.IsNullOrEmpty(row.U_ItemCode))
						continue;
					newData.RouteTools.SetCurrentLine(newData.RouteTools.Count - 1);
					// Route tools are remapped through the template map, like route materials.
					newData.RouteTools.U_TemplateLineNo = revTempLines[row.U_TemplateLineNo];
					newData.RouteTools.U_ItemCode = row.U_ItemCode;
					newData.RouteTools.U_ItemName = row.U_ItemName;
					newData.RouteTools.U_MICode = row.U_MICode;
					newData.RouteTools.U_MIName = row.U_MIName;
					newData.RouteTools.U_SerialNo = row.U_SerialNo;
					newData.RouteTools.U_Description = row.U_Description;
					newData.RouteTools.U_Hours = row.U_Hours;
					newData.RouteTools.U_Quantity = row.U_Quantity;
					newData.RouteTools.U_TotalHours = row.U_TotalHours;
					newData.RouteTools.U_MO = row.U_MO;
					newData.RouteTools.Add();
				}

				// The material list header fields are copied here, right before the Materials
				// rows, and not with the other header fields above.
				newData.U_MaterialListCode = data.U_MaterialListCode;
				newData.U_MaterialListName = data.U_MaterialListName;
				newData.U_MaterialListClass = data.U_MaterialListClass;
				foreach (IScheduleMaterials row in data.Materials)
				{
					if (string.IsNullOrEmpty(row.U_ItemCode))
						continue;
					newData.Materials.SetCurrentLine(newData.Materials.Count - 1);
					newData.Materials.U_ItemCode = row.U_ItemCode;
					newData.Materials.U_RevisionCode = row.U_RevisionCode;
					newData.Materials.U_ItemName = row.U_ItemName;
					newData.Materials.U_Quantity = row.U_Quantity;
					newData.Materials.U_UoM = row.U_UoM;
					newData.Materials.U_WhsCode = row.U_WhsCode;
					newData.Materials.U_IssueType = row.U_IssueType;
					newData.Materials.Add();
				}
				foreach (IScheduleTools row in data.Tools)
				{
					if (string.IsNullOrEmpty(row.U_ItemCode))
						continue;
					newData.Tools.SetCurrentLine(newData.Tools.Count - 1);
					newData.Tools.U_ItemCode = row.U_ItemCode;
					newData.Tools.U_ItemName = row.U_ItemName;
					newData.Tools.U_MICode = row.U_MICode;
					newData.Tools.U_MIName = row.U_MIName;
					newData.Tools.U_SerialNo = row.U_SerialNo;
					newData.Tools.U_Description = row.U_Description;
					newData.Tools.U_Hours = row.U_Hours;
					newData.Tools.U_Quantity = row.U_Quantity;
					newData.Tools.U_TotalHours = row.U_TotalHours;
					newData.Tools.U_MO = row.U_MO;
					newData.Tools.Add();
				}

				// All copied values reach the new form only here, because the assignments above
				// change the document object and not the form. LoadMaterialTemplates is called
				// afterwards with the same form and document.
				newData.LoadToForm(newForm);
				ScheduleEventHandler.LoadMaterialTemplates(newForm, newData);
                // The source form is closed and released only after the copy has been written. If
                // any earlier step throws, the source form stays open.
                form.Close();
				Memory.ReleaseComObject(form);
            }
			finally
            {
				// Unfreezes the new form so it redraws with the copied data, also when copying
				// failed partway.
				newForm.Freeze(false);
            }
		}
	}
}

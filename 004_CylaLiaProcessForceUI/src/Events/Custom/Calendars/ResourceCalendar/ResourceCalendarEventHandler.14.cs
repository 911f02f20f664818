/*
 * Drives the resource calendar form for form type "DORBEFEN_RscCalendar", which HandleEvent
 * filters on. Most handlers work the same way: they build a fresh IResourceCalendar, call
 * LoadFromForm(form, true) to read the form into it, change it, then write it back with
 * LoadToForm. The form is therefore the only state shared between events. The "CH" choice of the
 * YouCanBtn combo opens the data selector. The chosen holiday code returns later through
 * OnDataSelectionAfter, which copies that holiday's dates into the Holidays lines.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using System.Collections;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
	[EnableEvent("DORBEFEN_RscCalendar")]
	internal class ResourceCalendarEventHandler : ApplicationItemEvent
	{
		public ResourceCalendarEventHandler()
		{
			// An item change on the code textbox or on any of the three matrices triggers a full
			// reload in OnValidateAfter.
			validatingControls = new List<string>();
			validatingControls.Add("CodeTbx");
			validatingControls.Add("WrkHrsMtx");
			validatingControls.Add("WrkHExMtx");
			validatingControls.Add("HolidsMtx");

			InitializeFormResizeInfo();
			formRestoreAdjHelper = new FormRestoreAdjustHelper();
		}

		#region Methods
        public void InitializeFormResizeInfo()
        {
            // The path is the current working directory followed by the form XML path, so it
            // depends on the directory the process starts in.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml");
        }
		#endregion

		#region Filters
		public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// Menu "1283" is enabled again on the form that raised the close event.
			itemEvent.CurrentForm.EnableMenu("1283", true);
		}

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;
			IChooseFromListEvent charged = itemEvent.CFL_Event;

			if (charged != null)
				if (charged.SelectedObjects != null && charged.SelectedObjects.Rows.Count > 0 && form.Mode != BoFormMode.fm_FIND_MODE && charged.ChooseFromListUID == "CFL_ResourceCode")
				{
					IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
					resourceCalendar.LoadFromForm(form, true);
					resourceCalendar.U_ResourceCode = charged.SelectedObjects.GetValue("U_RscCode", 0);
					resourceCalendar.LoadToForm(form);
					// Any mode other than add is switched to update, so the form counts the new
					// resource code as a change to save.
					if (form.Mode != BoFormMode.fm_ADD_MODE)
					{
						form.Mode = BoFormMode.fm_UPDATE_MODE;
					}
				}
		}

		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.ItemUID == "CodeLnk")
				{
					Form form = itemEvent.CurrentForm;
					IResourceCalendar resourceCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
					resourceCalendar.LoadFromForm(form);

					if (!string.IsNullOrEmpty(resourceCalendar.DS_ResourceTableCode))
					{
						// Nothing opens when the resource table code is empty. Bubbling is still
						// cancelled in both cases, so the link's default action never runs.
						FormOpener.OpenMasterDataForm("DORBEFEN_12", resourceCalendar.DS_ResourceTableCode, ObjectTypes.Resource, false);
					}
					SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
		}

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs on every item press. SwitchFolder ignores items that are not one of the three
            // tabs.
            SwitchFolder(itemEvent);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
			{
				Form form = itemEvent.CurrentForm;
				ButtonCombo btn = form.Items.Item("YouCanBtn").Specific as ButtonCombo;
				try
				{
					if (btn.Selected.Value.Trim() == "CH")
					{
						try
						{
							IResourceCalendar rscCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);

							DataSelectorForm.FormUid = FormUID;
							// The MSSQL text uses plain identifiers and the other branch uses
							// quoted ones. Both return an empty first column with the holiday
							// code, and the grid gives that first column zero width.
							DataSelectorForm.DataTable = ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.dt_MSSQL ? "SELECT '' AS Empty, HldCode FROM OHLD" : "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD";
							DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_SelectHolidays");
							DataSelectorForm.GridCaptions = new string[] { "", Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_HolidayCode") };
							DataSelectorForm.GridWidths = new int[] { 0, 375 };

							FormDispatcher.Dispatch("DataSelector").LoadForm();

						}
						catch (Exception exc)
						{
							ExceptionHandler.RegisterError(exc.Message, true, exc);
						}
					}
					else if (btn.Selected.Value.Trim() == "RE")
					{
						IResourceCalendar rscCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
						rscCalendar.LoadFromForm(form, true);
						// The loop runs from the last line down to the first. Deleting a row then
						// shifts only rows that were already visited.
						for (int i = rscCalendar.WorkingHoursExceptions.Count - 1; i >= 0; i--)
						{
							rscCalendar.WorkingHoursExceptions.SetCurrentLine(i);
							DateTime excpDate = rscCalendar.WorkingHoursExceptions.U_Date;
							// Only the date part is compared. Exceptions dated on the company date
							// or later are kept.
							if (excpDate.Date < ConnectionHolder.GetCompanyDate(""))
							{
								rscCalendar.WorkingHoursExceptions.DelRowAtPos(i);
							}
						}
						rscCalendar.LoadToForm(form);
					}
					else if (btn.Selected.Value.Trim() == "CW")
					{
						DateTime untilDate;
						try
						{
							// ValueEx is expected as eight digits YYYYMMDD. Inserting at position
							// 6 first leaves position 4 unchanged, so the result is YYYY-MM-DD.
							// Text that cannot be parsed falls into the catch below.
							untilDate = DateTime.Parse(form.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
							// A parse that gives either boundary value is rejected just like a
							// failed parse, and nothing is replicated.
							if (untilDate == DateTime.MinValue || untilDate == DateTime.MaxValue)
							{
								StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_ReplicationInvalidDateError");
								return;
							}
						}
						catch
						{
							StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_ReplicationInvalidDateError");
							return;
						}

						try
						{
							IResourceCalendar rscCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
							rscCalendar.LoadFromForm(form, true);

							// The replicator receives the calendar and the until date and writes
							// its rows into that same calendar. Those rows reach the form only
							// through the LoadToForm call that follows.
							new WorkingDaysExceptionsReplicator(rscCalendar, untilDate)
								.Replicate(rscCalendar);

							rscCalendar.LoadToForm(form);
						}
						catch (Exception exc)
						{
							ExceptionHandler.RegisterError(exc.Message, true, exc);
							StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_WorkingDaysExceptionsReplicationError", exc.Message);
						}
					}
				}
				catch (Exception exc)
				{
					ExceptionHandler.RegisterError(exc.Message, true, exc);
				}
				finally
				{
					// The finally block restores the caption after every choice, including early
					// returns and errors.
					btn.Caption = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
				}
			}
		}

		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;
			try
			{
				// "Load" acts as a counter of matrix loads to skip. With a value of 2, the next
				// two loads are cancelled as it drops 2→1→0, and the third load goes ahead. A
				// value that is not numeric is swallowed by the empty catch, and the load
				// proceeds.
				int loadCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
				if (loadCount > 0)
				{
					SetBubbleEvent(false);
					form.DataSources.UserDataSources.Item("Load").Value = (loadCount - 1).ToString();
				}
			}
			catch
			{
			}
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
                Form form = itemEvent.CurrentForm;
				// Only an actual change in one of the listed controls triggers the reload.
				if (itemEvent.ItemChanged)
				{
					if (validatingControls.Contains(itemEvent.ItemUID))
					{
						IResourceCalendar calendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);

						try
						{
							// The form stays frozen while the calendar is read and written back.
							// The finally block unfreezes it even when the reload fails.
							form.Freeze(true);
							calendar.LoadFromForm(form, true);

                            calendar.LoadToFormAfterLoad(form);

                        }
						catch (Exception ex)
						{
							StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
							ExceptionHandler.RegisterError(ex.Message, true, ex);
						}
						finally
						{
							form.Freeze(false);
						}
						return;
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// While the helper reports DisableEventAfterResize, the whole handler is skipped,
			// including the helper's own resize handling.
			if (this.formRestoreAdjHelper.DisableEventAfterResize)
				return;

			Form form = itemEvent.CurrentForm;

			this.formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

			// The layout is recalculated only for a visible form.
			if (form.Visible)
				formresizer.Resize(ref form);
		}

		public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
		{
			try
			{
				// The handler reacts only when a selector form UID is held and the target form has
				// the resource calendar type. Otherwise it leaves the selection alone.
				if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_RscCalendar")
				{
					Form form = ConnectionHolder.Application.Forms.Item(FormUid);

					try
					{
						form.Freeze(true);

						// Only the row under the first key of the sorted list is used, so holidays
						// come from a single selected code.
						if ((data.Count > 0) && (data[data.Keys[0]].Count > 0))
						{
                            IResourceCalendar calendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                            calendar.LoadFromForm(form, true);
                            CopyHolidays((string)data[data.Keys[0]]["HldCode"], calendar);
							calendar.LoadToForm(form);
						}
					}
					catch (Exception exc)
					{
						ExceptionHandler.RegisterError(exc.Message, true, exc);
					}
					finally
					{
						form.Freeze(false);
						// The selector form and its holder are disposed even when the copy fails,
						// which ends that selection.
						DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Holds the item UIDs whose validation triggers a reload. It is filled once in the
		/// constructor.
		/// </summary>
		private List<string> validatingControls;
        private FormRestoreAdjustHelper formRestoreAdjHelper;
		#endregion

		#region Properties
		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// Every other form type is passed over by this handler.
			return itemEvent.FormTypeEx == "DORBEFEN_RscCalendar";
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Reads the start date, end date and remarks of the given holiday code from HLD1 and adds
		/// one Holidays line per day in each range. An empty code or a null calendar does nothing.
		/// </summary>
		private void CopyHolidays(string holidayCode, IResourceCalendar udo)
		{
			if (string.IsNullOrEmpty(holidayCode))
				return;

			if (udo == null)
				return;

			try
			{
				QueryManager qManager = new QueryManager();
				qManager.SimpleTableName = "HLD1";
				qManager.SetSimpleResultFields("StrDate", "EndDate", "Rmrks");
				qManager.SetSimpleWhereFields("HldCode");

				using (CTRecordset hldRst = qManager.ExecuteSimpleParameters("", holidayCode))
				{
					int rowCount = hldRst.RecordCount;
					if (rowCount == 0)
						return;

					// The current line is set to the last Holidays line. Each date is written
					// there and then Add is called. Any result other than 1 throws and stops the
					// copy.
					udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);

					for (int i = 0; i < rowCount; i++)
					{
						DateTime startDate = hldRst.Fields.Item("StrDate").Value;
						DateTime endDate = hldRst.Fields.Item("EndDate").Value;
						string remarks = hldRst.Fields.Item("Rmrks").Value;

						// A one-day row adds a single line. A multi-day row adds one line for each
						// day, start and end included: a range from the 1st to the 3rd gives three
						// lines. If the start is after the end, no lines are added.
						if (startDate == endDate)
						{
							udo.Holidays.U_Date = startDate;
							udo.Holidays.U_Remarks = remarks;
							if (udo.Holidays.Add() != 1)
								throw new Exception(string.Format("{0} holiday could not be added.", startDate));
						}
						else
						{
							List<DateTime> _dates = new List<DateTime>();
							for (DateTime dtTemp = startDate; dtTemp <= endDate; dtTemp = dtTemp.AddDays(1))
							{
								_dates.Add(dtTemp);
							}
							foreach (DateTime eachDate in _dates)
							{
								udo.Holidays.U_Date = eachDate;
								udo.Holidays.U_Remarks = remarks;
								if (udo.Holidays.Add() != 1)
									throw new Exception(string.Format("{0} holiday could not be added.", eachDate));
							}
						}

						// The recordset advances only after a row has been fully added, so a
						// failure partway through leaves the rows after it uncopied.
						hldRst.MoveNext();
					}
				}
			}
			catch (Exception exc)
			{
				// Any failure, including a rejected Add, is rethrown with a general message. The
				// original exception is kept as the inner exception, and OnDataSelectionAfter
				// catches it.
				throw new Exception(string.Format("An unexpected error occurred while the list of holidays was copying: {0}", exc.Message), exc);
			}
		}

        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // Each tab sets PaneLevel 1, 2 or 3 to show its pane. It also points
                // Settings.MatrixUID at that tab's matrix, so form settings apply to the visible
                // matrix.
                if (itemEvent.ItemUID == "WrkHrsTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "WrkHrsMtx";
                    form.PaneLevel = 1;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "WrkHExTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "WrkHExMtx";
                    form.PaneLevel = 2;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "HolidsTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "HolidsMtx";
                    form.PaneLevel = 3;
                    form.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }
		#endregion

		/// <summary>
		/// In the handlers, the FormUID parameter hides this constant. The data selector is
		/// therefore given the event's form UID, not this value.
		/// </summary>
		private const string FormUID = "DORBEFEN_RscCalendar";
	}
}

/*
 * Handles the SAP Business One UI events of the resource calendar form, and only events whose form
 * type matches FormUID. Most handlers create an IResourceCalendar through the UDO factory, fill it
 * from the form, change it, and load it back, so the form always shows the object's state. The
 * "YouCanBtn" button combo starts three actions: choosing a holiday calendar through the shared
 * data selector, removing past working-hours exceptions, and replicating working-day exceptions up
 * to a date. The holiday choice finishes later in OnDataSelectionAfter, which copies the holiday
 * calendar's rows into the Holidays lines and then disposes the shared selector state.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Tools.Extensions.Matrix;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Preferences;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.ResourceCalendar
{
  [EnableEvent(FormUID)]
  internal partial class ResourceCalendarEventHandler : ApplicationItemEvent
  {
    /// <summary>
    /// Form type used by the EnableEvent attribute, by HandleEvent, and by OnDataSelectionAfter to
    /// tell whether a data selection belongs to this form.
    /// </summary>
    private const string FormUID = "DORBEFEN_RscCalendar";

    public ResourceCalendarEventHandler()
    {
      // Items whose change triggers the full reload in OnValidateAfter; a validate event on any
      // other item is ignored.
      validatingControls = new List<string>();
      validatingControls.Add("CodeTbx");
      validatingControls.Add("WrkHrsMtx");
      validatingControls.Add("WrkHExMtx");
      validatingControls.Add("HolidsMtx");
      InitializeFormResizeInfo();
      formRestoreAdjHelper = new FormRestoreAdjustHelper();
    }

    public void InitializeFormResizeInfo()
    {
      try
      {
        // The layout path is built from Environment.CurrentDirectory, so it depends on the process
        // working directory when the handler is constructed.
        this.formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml");
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormCloseAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
    {
      try
      {
        // Turns menu "1283" back on for the current form once the form has closed.
        itemEvent.CurrentForm.EnableMenu("1283", true);
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        var form = itemEvent.CurrentForm;
        var cfl = itemEvent.CFL_Event;

        // Acts only on the "CFL_ResourceCode" list, only outside find mode, and only when at least
        // one row came back; only the first selected row is read.
        if (cfl != null && cfl.SelectedObjects != null && cfl.SelectedObjects.Rows.Count > 0 && form.Mode != SAPbouiCOM.BoFormMode.fm_FIND_MODE && cfl.ChooseFromListUID == "CFL_ResourceCode")
        {
          // The round trip through the object writes the new resource code through the same
          // mapping as every other field, and keeps the values already on the form.
          IResourceCalendar resCalendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProcessForce_ResourceCalendar);
          (resCalendar as UIUDOBean).LoadFromForm(form);
          resCalendar.U_ResourceCode = cfl.SelectedObjects.GetValue("U_RscCode", 0);
          (resCalendar as UIUDOBean).LoadToForm(form);
          // Add mode is kept so a new record is still added; any other mode becomes update mode so
          // the change can be saved.
          if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        // The bubble event is cancelled for "CodeLnk" even when no resource table code is set, so
        // the default link behaviour never runs.
        if (itemEvent.ItemUID == "CodeLnk")
        {
          SAPbouiCOM.Form form = itemEvent.CurrentForm;
          IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProcessForce_ResourceCalendar);
          (udo as UIUDOBean).LoadFromForm(form);
          if (!string.IsNullOrEmpty(udo.DS_ResourceTableCode))
            FormOpener.OpenMasterDataForm("DORBEFEN_12", udo.DS_ResourceTableCode);
          SetBubbleEvent(false);
        }
      }
      catch (Exception ex)
      {
        // Errors are registered and not rethrown, so a failed lookup does not break the event
        // chain.
        ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
    }

    public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        SwitchFolder(itemEvent);
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
        {
          SAPbouiCOM.Form form = itemEvent.CurrentForm;
          SAPbouiCOM.ButtonCombo combo = form.Items.Item("YouCanBtn").Specific as SAPbouiCOM.ButtonCombo;
          try
          {
            // The selected value is trimmed before it is compared with "CH", "RE" and "CW"; any
            // other value only resets the caption.
            if (combo.Selected.Value.Trim() == "CH")
            {
              try
              {
                IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProcessForce_ResourceCalendar);
                // The selector is set up through static properties before the form loads, and its
                // result comes back through OnDataSelectionAfter.
                DataSelectorForm.FormUid = FormUID;
                // pass the SQL statement which returns list the holidays from the DataBase through this property
                DataSelectorForm.DataTable = "SELECT '' AS " + (ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.dt_MSSQL ? "Empty, HldCode FROM OHLD" : "\"Empty\", \"HldCode\" FROM OHLD");
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_SelectHolidays");
                DataSelectorForm.GridCaptions = new string[] { "", Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_HolidayCode") };
                DataSelectorForm.GridWidths = new int[] { 0, 375 };
                FormDispatcher.Dispatch("DataSelector").LoadForm(); // load the form.
              }
              catch (Exception ex)
              {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
              }
            }
            else if (combo.Selected.Value.Trim() == "RE")
            {
              IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProcessForce_ResourceCalendar);
              (udo as UIUDOBean).LoadFromForm(form);
              // The loop runs backwards so that deleting row i does not shift the rows still to be
              // visited. With three rows, deleting index 2 leaves indices 0 and 1 unchanged. Rows
              // dated before the company date are removed; rows on that date stay.
              for (int i = udo.WorkingHoursExceptions.Count - 1; i >= 0; i--)
              {
                udo.WorkingHoursExceptions.SetCurrentLine(i);
                var from = udo.WorkingHoursExceptions.U_Date;
                if (from.Date < ConnectionHolder.GetCompanyDate(""))
                  udo.WorkingHoursExceptions.DelRowAtPos(i);
              }
              (udo as UIUDOBean).LoadToForm(form);
            }
            else if (combo.Selected.Value.Trim() == "CW")
            {
              DateTime tillDate = DateTime.MinValue;
              try
              {
                // The value is read as eight digits in yyyyMMdd form. Inserting at 6 first keeps
                // index 4 valid, and yyyyMMdd becomes yyyy-MM-dd. An empty or short value makes
                // Insert throw, and the catch shows the same invalid-date error.
                tillDate = DateTime.Parse(form.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                if (tillDate == DateTime.MinValue || tillDate == DateTime.MaxValue)
                {
                  CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_ReplicationInvalidDateError");
                  return;
                }
              }
              catch
              {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_ReplicationInvalidDateError");
                return;
              }
              try
              {
                IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProcessForce_ResourceCalendar);
                (udo as UIUDOBean).LoadFromForm(form);
                // The replicator is built from the loaded calendar and the till date and then
                // applied to that same object, which is loaded back to the form.
                var replicator = new WorkingDaysExceptionsReplicator(udo, tillDate);
                replicator.Replicate(udo);
                (udo as UIUDOBean).LoadToForm(form);
              }
              catch (Exception ex)
              {
                // Registers the error and also shows it on the status bar, so a failed replication
                // is visible to the user.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ResourceCalendar_WorkingDaysExceptionsReplicationError", ex.Message);
              }
            }
          }
          catch (Exception ex)
          {
            // error
            ExceptionHandler.RegisterError(ex.Message, true, ex);
          }
          finally
          {
            // In a finally block, so the combo's caption is reset after every action, including
            // failures and early returns.
            combo.Caption = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
          }
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        SAPbouiCOM.Form form = itemEvent.CurrentForm;
        try
        {
          // "Load" works as a skip counter: while it is positive, each matrix load event is
          // cancelled and the counter drops by one. A value of 2 skips the next two loads. If the
          // value does not parse, the error is swallowed and the load goes ahead.
          int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
          if (load > 0)
          {
            SetBubbleEvent(false);
            form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
          }
        }
        catch
        {
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        SAPbouiCOM.Form form = itemEvent.CurrentForm;
        // Reloads only when the value really changed and the item is one of validatingControls.
        if (itemEvent.ItemChanged == true && this.validatingControls.Contains(itemEvent.ItemUID))
        {
          IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProcessForce_ResourceCalendar);
          try
          {
            // The form is frozen while it is reloaded, and the finally block unfreezes it even
            // when the reload fails.
            form.Freeze(true);

            (udo as UIUDOBean).LoadFromForm(form, true);
            (udo as UIUDOBean).LoadToFormAfterLoad(form);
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
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        // While the helper's flag is set, resize handling is skipped entirely. Otherwise the
        // helper adjusts the form first, and the layout resizer runs only on a visible form.
        if (formRestoreAdjHelper.DisableEventAfterResize)
          return;
        SAPbouiCOM.Form form = itemEvent.CurrentForm;
        formRestoreAdjHelper.OnFormResize(form, ref itemEvent);

        if (form.Visible)
          this.formresizer.Resize(ref form);
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
    {
      try
      {
        // check if the selector was called for the calling form.
        if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == FormUID)
        {
          SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);
          try
          {
            form.Freeze(true);
            // Only the HldCode of the first selected row is used, and only when that row has any
            // values.
            if (data.Count > 0 && data[data.Keys[0]].Count > 0)
            {
              IResourceCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProcessForce_ResourceCalendar);
              (udo as UIUDOBean).LoadFromForm(form);
              CopyHolidays((string)data[data.Keys[0]]["HldCode"], udo);
              (udo as UIUDOBean).LoadToForm(form);
            }
          }
          catch (Exception ex)
          {
            ExceptionHandler.RegisterError(ex.Message, true, ex);
          }
          finally
          {
            form.Freeze(false);
            // release them
            DataSelectorForm.Dispose();
            DataSelectorHolder.Dispose();
          }
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
      try
      {
        // Routes an event to this handler only when it comes from the resource calendar form type.
        return itemEvent.FormTypeEx == FormUID;
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Copies all holidays defined in the holiday calendar to the list of holidays of the resource calendar.
    /// </summary>
    /// <param name="holidayCode">Code of the holiday calendar</param>
    /// <param name="udo">Resource calendar object</param>
    private void CopyHolidays(string holidayCode, IResourceCalendar udo)
    {
      // Without a holiday code or a calendar there is nothing to copy, so it returns without
      // querying.
      if (String.IsNullOrEmpty(holidayCode) || udo == null)
        return;

      try
      {
        QueryManager qm = new QueryManager();
        // Reads the date range and remark of every HLD1 row whose HldCode equals holidayCode.
        qm.SimpleTableName = "HLD1";
        qm.SetSimpleResultFields("StrDate", "EndDate", "Rmrks");
        qm.SetSimpleWhereFields("HldCode");
        using (CylaLia.Core.DI.Database.CTRecordset resultRS = qm.ExecuteSimpleParameters("", new object[] { holidayCode }))
        {
          int count = resultRS.RecordCount;
          if (count == 0)
            return;
          // The line cursor moves to the last existing holiday line before the adds. Each Add must
          // return 1; any other result throws.
          udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);
          for (int i = 0; i < count; i++)
          {
            DateTime start = resultRS.Fields.Item("StrDate").Value;
            DateTime end = resultRS.Fields.Item("EndDate").Value;
            string remark = resultRS.Fields.Item("Rmrks").Value;
            if (start == end)
            { // one-day holiday
              udo.Holidays.U_Date = start;
              udo.Holidays.U_Remarks = remark;
              if (udo.Holidays.Add() != 1)
                throw new Exception($"{start} holiday could not be added.");
            }
            else
            { // multiple day
              List<DateTime> list = new List<DateTime>();
              // The range includes both ends: a holiday running from day 1 to day 3 adds three
              // lines, each with the same remark.
              for (DateTime c = start; c <= end; c = c.AddDays(1))
                list.Add(c);
              foreach (var l in list)
              {
                udo.Holidays.U_Date = l;
                udo.Holidays.U_Remarks = remark;
                if (udo.Holidays.Add() != 1)
                  throw new Exception($"{l} holiday could not be added.");
              }
            }
            // Moves to the next row after each row is handled; without this call every pass would
            // read the first row again.
            resultRS.MoveNext();
          }
        }
      }
      catch (Exception ex)
      {
        // Wraps the error with context and keeps it as the inner exception; OnDataSelectionAfter
        // catches and registers it.
        throw new Exception(string.Format("An unexpected error occurred while the list of holidays was copying: {0}", ex.Message), ex);
      }
    }

    private void SwitchFolder(CylaLia.Core.UI.Events.PItemEvent itemEvent)
    {
      try
      {
        SAPbouiCOM.Form form = itemEvent.CurrentForm;
        // Each tab sets its pane level (1, 2 or 3) and points the form settings at that tab's
        // matrix; a press on any other item changes nothing.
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
      catch (Exception ex)
      {
        ExceptionHandler.RegisterError(ex.Message, true, ex);
      }
    }
  }
}

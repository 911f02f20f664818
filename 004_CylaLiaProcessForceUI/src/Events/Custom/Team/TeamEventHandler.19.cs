/*
 * Handles SAP Business One UI events for the "DORBEFEN_Team" form and keeps a team document in
 * step with what the form shows. Most handlers follow one pattern. They create an empty team
 * document through the factory, fill it from the form with LoadFromForm, change a header field or
 * member lines, and write it back with LoadToForm. The chargehand choose-from-list is filtered
 * before it opens and its filter is cleared after a pick. The member name columns are pointed at
 * single or multi-select lists depending on the clicked row. Resizing goes through a restore
 * helper and a resize description read from the form XML.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.LabourPlanning.OperationsSchedule;
using CylaLia.ProcessForce.API.Documents.LabourPlanning.Schedule;
using CylaLia.ProcessForce.API.Documents.Team;
using CylaLia.ProcessForce.API.Tools.Logging;
using CylaLia.ProcessForce.Data.Connection;
using CylaLia.ProcessForce.Database.Default.Metadata;
using CylaLia.ProcessForce.Queries;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Documents.Team;
using CylaLia.ProcessForce.UI.Events.Common;
using CylaLia.ProcessForce.UI.Events.Common.Bean;
using CylaLia.ProcessForce.UI.Menu.Team;
using CylaLia.ProcessForce.ViewModels.Documents;
using CylaLia.ProcessForce.ViewModels.Factory;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using SAPbouiCOM.Enum;
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using DataTable = SAPbouiCOM.DataTable;
using Exception = System.Exception;
namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
  using Type = System.Type;

  [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Team")]
  internal class TeamEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
  {
    #region Construnctor

    /// <summary>
    /// Registers the item UIDs whose edits trigger the form round-trip in OnValidateAfter, and
    /// builds the resize helpers that OnFormResizeAfter uses.
    /// </summary>
    public TeamEventHandler()
    {
      itemsToValidate = new List<string>();
      itemsToValidate.Add("teamCodBox");
      itemsToValidate.Add("chhFulBox");
      itemsToValidate.Add("teamMemMtx");
      InitializeFormResizeInfo();
      formRestoreAdjHelper = new FormRestoreAdjustHelper();
    }

    #endregion Construnctor

    #region Handle Events

    public override void OnMatrixLinkPressedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
    {
      try
      {
        // A link press on a name column is turned into a linked click on the employee id cell of
        // the same row, so the link opens from the id.
        if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
        {
          var tmpEmpIdCell = (itemEvent.CurrentForm.Items.Item("teamMemMtx").Specific as Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row);
          tmpEmpIdCell.Click(BoCellClickType.ct_Linked, 0);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnMatrixLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
    {
      try
      {
        Form form = itemEvent.CurrentForm;
        try
        {
          // The "Load" user data source holds how many matrix loads still need to be suppressed.
          // For example, a value of 2 cancels the next two loads and lets the third through. A
          // value that won't convert is caught by the inner catch, and the event then continues.
          int loadnums = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
          if (loadnums > 0)
          {
            SetBubbleEvent(false);
            form.DataSources.UserDataSources.Item("Load").Value = (loadnums - 1).ToString();
          }
        }
        catch (Exception e) { }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnChooseFromListBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
    {
      try
      {
        Form form = itemEvent.CurrentForm;
        if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_CHH_FULLNAME")
        {
          // The team is read from the form only so that the current chargehand id can be passed to
          // the condition builder.
          ITeam team = (ITeam)UdoFactoryClass.CreateDocument("", ObjectTypes.Team);
          (team as UIUDOBean).LoadFromForm(form);
          form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(CreateConditionsForChargehandFullName(form, team.U_TeamChargehandId));
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnPickerClickedBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
    {
      try
      {
        Form form = itemEvent.CurrentForm;
        if (itemEvent.ColUID == "fstNamCol" || itemEvent.ColUID == "lstNamCol")
        {
          ITeam team = (ITeam)UdoFactoryClass.CreateDocument("", ObjectTypes.Team);
          (team as UIUDOBean).LoadFromForm(form);
          Matrix matrix = (form.Items.Item("teamMemMtx").Specific as Matrix);
          Column firstNameColumn = matrix.Columns.Item("fstNamCol");
          Column lastNameColumn = matrix.Columns.Item("lstNamCol");

          // When the clicked row number equals the member count, the _MULTI lists are attached.
          // OnChooseFromListAfter writes the first pick into the clicked line and adds a new
          // member line for each further pick. Any other row gets the single lists.
          if (itemEvent.Row == team.Members.Count)
          {
            firstNameColumn.ChooseFromListUID = "CFL_MEM_FIRSTNAME_MULTI";
            lastNameColumn.ChooseFromListUID = "CFL_MEM_LASTNAME_MULTI";
          }
          else
          {
            firstNameColumn.ChooseFromListUID = "CFL_MEM_FIRSTNAME";
            lastNameColumn.ChooseFromListUID = "CFL_MEM_LASTNAME";
          }

          // The alias is set again after every UID switch, so both kinds of list return the name
          // field for the column.
          firstNameColumn.ChooseFromListAlias = "firstName";
          lastNameColumn.ChooseFromListAlias = "lastName";
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnKeyDownAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
    {
      try
      {
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnValidateAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
    {
      try
      {
        // Only real edits on the registered items cause the reload and write-back; validates with
        // no change are ignored.
        if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
        {
          Form form = itemEvent.CurrentForm;
          ITeam team = (ITeam)UdoFactoryClass.CreateDocument("", ObjectTypes.Team);
          (team as UIUDOBean).LoadFromForm(form);

          if (itemEvent.ItemUID == "chhFulBox" && string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
          {
            //we need to do this because selecting empty value from chfl wont trigger OnChoose event.
            team.U_TeamChargehandId = 0;
          }

          (team as UIUDOBean).LoadToForm(form);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormLoadAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
    {
      try
      {
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormResizeAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
    {
      try
      {
        // While the restore helper reports DisableEventAfterResize, the handler leaves the form
        // untouched.
        if (formRestoreAdjHelper.DisableEventAfterResize)
          return;
        Form form = itemEvent.CurrentForm;
        formRestoreAdjHelper.OnFormResize(form, ref itemEvent); // we need to check form visibiity(because of events and form change visibility rule)
        if (form.Visible)
          formresizer.Resize(ref form);
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnChooseFromListAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
    {
      try
      {
        SAPbouiCOM.ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
        DataTable cflDataTable = cflEvent.SelectedObjects;
        if (cflDataTable != null)
        {
          if (cflEvent.ChooseFromListUID == "CFL_CHH_FULLNAME")
          {
            // Only the first selected row is used, because a team has one chargehand.
            int empId = Convert.ToInt32(cflDataTable.GetValue("empID", 0));
            Form form = itemEvent.CurrentForm;
            ITeam team = (ITeam)UdoFactoryClass.CreateDocument("", ObjectTypes.Team);
            (team as UIUDOBean).LoadFromForm(form);
            team.U_TeamChargehandId = empId;
            (team as UIUDOBean).LoadToForm(form);
            // The filter is cleared so that the next open doesn't keep the previous chargehand's
            // last name. OnChooseFromListBefore builds it again when the list is opened.
            form.ChooseFromLists.Item("CFL_CHH_FULLNAME").SetConditions(null);

            // Outside add mode the form is switched to update mode so that the changed chargehand
            // counts as a modification. A new record stays in add mode.
            if (form.Mode != BoFormMode.fm_ADD_MODE)
            {
              form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
          }
          else if (cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME" ||
                   cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME" ||
                   cflEvent.ChooseFromListUID == "CFL_MEM_FIRSTNAME_MULTI" ||
                   cflEvent.ChooseFromListUID == "CFL_MEM_LASTNAME_MULTI")
          {
            Form form = itemEvent.CurrentForm;
            ITeam team = (ITeam)UdoFactoryClass.CreateDocument("", ObjectTypes.Team);
            (team as UIUDOBean).LoadFromForm(form);

            for (int row = 0; row < cflDataTable.Rows.Count; row++)
            {
              int empId = Convert.ToInt32(cflDataTable.GetValue("empID", row));
              if (row == 0)
              {
                // cflEvent.Row is 1-based, so Row - 1 selects the clicked member line. For
                // example, picking three employees on row 3 overwrites line index 2 and then
                // appends a line for each of the other two.
                team.Members.SetCurrentLine(cflEvent.Row - 1 + row);
              }
              else
              {
                team.Members.Add();
              }

              // Each written line takes the header's team code along with the chosen employee id.
              team.Members.U_TeamCode = team.U_TeamCode;
              team.Members.U_EmpId = empId;
            }

            (team as UIUDOBean).LoadToForm(form);

            if (form.Mode != BoFormMode.fm_ADD_MODE)
            {
              form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
          }
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormStatusChanged(ref Core.UI.Events.PMenuEvent menuEvent)
    {
      try
      {
        Form form = menuEvent.CurrentForm;
        try
        {
          // Clears the three chargehand name data sources whenever the form status changes. If a
          // data source is missing, the inner catch swallows the error.
          form.DataSources.UserDataSources.Item("ChhFrNmDS").ValueEx = string.Empty;
          form.DataSources.UserDataSources.Item("ChhLsNmDS").ValueEx = string.Empty;
          form.DataSources.UserDataSources.Item("ChhFlNmDS").ValueEx = string.Empty;
        }
        catch (Exception ex) { }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override bool HandleEvent(ref Core.UI.Events.PItemEvent itemEvent)
    {
      try
      {
        // Routes only events from forms of type "DORBEFEN_Team" to this handler.
        return itemEvent.FormTypeEx == "DORBEFEN_Team";
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    #endregion Handle Events

    #region Helper Methods

    /// <summary>
    /// If the chargehand box has text and a last name resolves for the id, the list is limited to
    /// employees with that exact last name. Otherwise, including when the box is empty or the
    /// lookup fails, it allows any employee whose last name is not null.
    /// </summary>
    private Conditions CreateConditionsForChargehandFullName(Form form, int employeeId)
    {
      // The Conditions collection is a COM object, so it is created from its class id rather than
      // with new.
      Conditions conditions = (Conditions)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));

      if (!string.IsNullOrEmpty((form.Items.Item("chhFulBox").Specific as EditText).Value))
      {
        // Returns early with the equality filter; the not-null fallback below is only reached when
        // there is no name to filter on.
        string employeeLastName = GetEmployeeLastName(employeeId);
        if (!string.IsNullOrEmpty(employeeLastName))
        {
          Condition condition = conditions.Add();
          condition.BracketOpenNum = 1;
          condition.Alias = "lastName";
          condition.Operation = BoConditionOperation.co_EQUAL;
          condition.CondVal = employeeLastName;
          condition.BracketCloseNum = 1;
          return conditions;
        }
      }

      Condition condition2 = conditions.Add();
      condition2.BracketOpenNum = 1;
      condition2.Alias = "lastName";
      condition2.Operation = BoConditionOperation.co_NOT_NULL;
      condition2.BracketCloseNum = 1;

      return conditions;
    }

    private string GetEmployeeFirstName(int employeeId)
    {
      try
      {
        return API.Tools.EmployeeTools.GetEmployeeData("", employeeId)["firstName"];
      }
      catch
      {
        return "";
      }
    }

    /// <summary>
    /// Any exception from the employee lookup becomes an empty string. For the chargehand filter,
    /// that sends control to the not-null fallback.
    /// </summary>
    private string GetEmployeeLastName(int employeeId)
    {
      try
      {
        return API.Tools.EmployeeTools.GetEmployeeData("", employeeId)["lastName"];
      }
      catch
      {
        return "";
      }
    }

    /// <summary>
    /// Passes the code to the scheduling tools with an empty first argument, the same way the
    /// employee lookups do.
    /// </summary>
    private string GetShiftCode(string shiftCode)
    {
      return API.Tools.SchedulingTools.GetShiftTableCode("", shiftCode);
    }

    #endregion Helper Methods

    #region ResizeForms

    public void InitializeFormResizeInfo()
    {
      // The path is built from the process's current directory, so it only resolves if the add-on
      // starts from its install folder.
      formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.Environment.CurrentDirectory + "\\UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml");
    }

    #endregion ResizeForms
  }
}

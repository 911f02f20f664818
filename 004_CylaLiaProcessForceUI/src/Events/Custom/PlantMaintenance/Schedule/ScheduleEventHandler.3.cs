/*
 * Narrows SAP Business One choose-from-list lookups on the schedule form before they open, using
 * the values the user has already entered. Most cases rebuild a schedule document from the current
 * form contents, read header or current-row fields, and replace the list's conditions with ones
 * derived from class, category, item and meter type codes. The route template lookup instead
 * records the row, fills the shared DataSelectorForm settings, opens that selector form and
 * cancels the built-in list. COM objects taken from the event and form are released in finally
 * blocks, inner ones before outer ones.
 */
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
  using System.Runtime.CompilerServices;

  using CylaLia.Core.DI.Tools;
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;
  using CylaLia.ProcessForce.API.Core;
  using CylaLia.ProcessForce.API.Core.Factory;
  using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
  using SAPbouiCOM;

  using PostSharp.Patterns.Diagnostics;

  [EnableEvent("DORBEFEN_PMSchedule")]
  internal partial class ScheduleEventHandler : ApplicationItemEvent
  {
    /// <summary>
    /// Runs before a choose-from-list opens; calling SetBubbleEvent(false) cancels the built-in
    /// list, which happens only in the route template case and the tool serial number rejections,
    /// while the other cases let it open with the new conditions.
    /// </summary>
    public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
    {
      // Both form and cfl are released in the outer finally, so every case must be done with them
      // before the switch exits.
      Form form = itemEvent.CurrentForm;
      var cfl = itemEvent.CFL_Event;
      try
      {
        switch (cfl.ChooseFromListUID)
        {
          // Replaces the standard list with the DataSelector form, which shows template code,
          // problem code and MI code from the maintenance order template table.
          case ("CFL_RouteTemplateCode"):
            try
            {
              // The event row is one-based while the stored index is zero-based, so clicking row 3
              // stores 2.
              CurrentTemplateRowNo = itemEvent.Row - 1;

              // These DataSelectorForm settings must all be set before LoadForm, because the
              // selector is opened with a null argument and has nothing else to go on.
              DataSelectorForm.FormUid = FormUID;
              DataSelectorForm.DataTable = @"SELECT ""Code"", ""U_ProblemCode"", ""U_MICode"" FROM ""@DORBEFEN_OMOT""";
              DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_TemplateCodeDataSelectorTitle");
              // The caption order must match the column order of the SELECT above, one caption per
              // column, three in all.
              DataSelectorForm.GridCaptions = new string[] { 
                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_CodeColumn"),
                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_ProblemCodeColumn"),
                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintenanceOrderTemplate_DataSelector_MICodeColumn")
                };
              CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm(null);
              break;
            }
            finally
            {
              // Runs even if the setup above throws, so the built-in list for this UID never
              // opens.
              this.SetBubbleEvent(false);
            }

          // Filters the header MI category list by the header MI class code, passing "MI" as the
          // kind of category.
          case ("CFL_HeaderMiCategory"):
            {
              // LoadFromForm copies the unsaved on-screen values into a fresh document, so the
              // conditions reflect what the user sees rather than what is stored.
              API.Documents.PlantMaintenance.Schedule.ISchedule mainObject = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
              (mainObject as UIUDOBean).LoadFromForm(form);
              var cflSettings = form.ChooseFromLists;
              var formCfl = cflSettings.Item(cfl.ChooseFromListUID);
              try
              {
                // The break inside the try still runs the finally below before control leaves the
                // switch.
                formCfl.SetConditions(mainObject.U_MIClassCode.GetCategoryChooseFromListConditions("MI"));
                break;
              }
              finally
              {
                // The list item taken from the collection is released first, then the collection
                // itself.
                formCfl.ReleaseComObject();
                cflSettings.ReleaseComObject();
              }
            }
          // Same as the MI category case, but uses the header MO class code with the "MO" kind.
          case ("CFL_HeaderMoCategory"):
            {
              API.Documents.PlantMaintenance.Schedule.ISchedule mainObject = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
              (mainObject as UIUDOBean).LoadFromForm(form);
              var cflSettings = form.ChooseFromLists;
              var formCfl = cflSettings.Item(cfl.ChooseFromListUID);
              try
              {
                formCfl.SetConditions(mainObject.U_MOClassCode.GetCategoryChooseFromListConditions("MO"));
                break;
              }
              finally
              {
                formCfl.ReleaseComObject();
                cflSettings.ReleaseComObject();
              }
            }
          // Filters maintainable items by header class, category and meter type; the empty last
          // argument means no specific MI code is passed.
          case ("CFL_HeaderMiCode"):
            {
              var cflSettings = form.ChooseFromLists;
              var formCfl = cflSettings.Item(cfl.ChooseFromListUID);
              API.Documents.PlantMaintenance.Schedule.ISchedule mainObject = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
              (mainObject as UIUDOBean).LoadFromForm(form);
              try
              {
                formCfl.SetConditions(mainObject.U_MIClassCode.GetMaintenableItemChooseFromListConditions(mainObject.U_MICategoryCode, mainObject.U_MeterType, ""));
                break;
              }
              finally
              {
                formCfl.ReleaseComObject();
                cflSettings.ReleaseComObject();
              }
            }
          // Filters maintenance order templates by header MO class and category, again with an
          // empty code argument.
          case ("CFL_HeaderMoTemplate"):
            {
              var cflSettings = form.ChooseFromLists;
              var formCfl = cflSettings.Item(cfl.ChooseFromListUID);
              API.Documents.PlantMaintenance.Schedule.ISchedule mainObject = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
              (mainObject as UIUDOBean).LoadFromForm(form);
              try
              {
                formCfl.SetConditions(mainObject.U_MOClassCode.GetMaintenanceOrderTemplateChooseFromListConditions(mainObject.U_MOCategoryCode, ""));
                break;
              }
              finally
              {
                formCfl.ReleaseComObject();
                cflSettings.ReleaseComObject();
              }
            }
          // Filters meter types by header MI class, category and the MI code already chosen.
          case ("CFL_MeterTypes"):
            {
              API.Documents.PlantMaintenance.Schedule.ISchedule mainObject = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
              (mainObject as UIUDOBean).LoadFromForm(form);
              var cflSettings = form.ChooseFromLists;
              var formCfl = cflSettings.Item(cfl.ChooseFromListUID);
              try
              {
                formCfl.SetConditions(mainObject.U_MIClassCode.GetEMTypeChooseFromListConditions(mainObject.U_MICategoryCode, mainObject.U_MICode));
                break;
              }
              finally
              {
                formCfl.ReleaseComObject();
                cflSettings.ReleaseComObject();
              }
            }
          // Limits the serial number list to serials of the tool item on the clicked row.
          case ("CFL_ToolSerialNo"):
            {
              try
              {
                // SetCurrentLine(Row - 1) points Tools at the clicked row, so U_ItemCode below is
                // read from that row and not from the first line.
                API.Documents.PlantMaintenance.Schedule.ISchedule mainObject = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
                (mainObject as UIUDOBean).LoadFromForm(form);
                (mainObject.Tools as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                // With no item on the row there is nothing to filter by, so the list is cancelled
                // instead of showing every serial.
                if (string.IsNullOrEmpty(mainObject.Tools.U_ItemCode))
                {
                  this.SetBubbleEvent(false);
                  break;
                }
                // Items not managed by serial number have no serials to choose, so the list is
                // cancelled.
                if (!IsItemManagedBySerialNo(mainObject.Tools.U_ItemCode))
                {
                  this.SetBubbleEvent(false);
                  break;
                }
                var cflSettings = form.ChooseFromLists;
                var formCfl = cflSettings.Item(cfl.ChooseFromListUID);
                try
                {
                  // Existing conditions are cleared first; then a single bracketed condition
                  // ItemCode = row item is built, with cr_NONE because nothing follows it, so item
                  // A100 shows only A100 serials.
                  formCfl.SetConditions(new Conditions());
                  Conditions condition = new Conditions();
                  SAPbouiCOM.Condition condition1 = condition.Add();
                  condition1.BracketOpenNum = 1;
                  condition1.Alias = "ItemCode";
                  condition1.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                  condition1.CondVal = mainObject.Tools.U_ItemCode;
                  condition1.BracketCloseNum = 1;
                  condition1.Relationship = BoConditionRelationship.cr_NONE;
                  formCfl.SetConditions(condition);
                }
                finally
                {
                  formCfl.ReleaseComObject();
                  cflSettings.ReleaseComObject();
                }
                break;
              }
              catch (Exception ex)
              {
                // Any failure is reported and the list is cancelled, so an unfiltered serial list
                // is never shown after an error.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
                break;
              }
            }
          // Row-level category lookup: ServicedMIs is moved to the clicked row before its class
          // code is read.
          case ("CFL_MIsCategoryCode"):
            {
              API.Documents.PlantMaintenance.Schedule.ISchedule mainObject = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
              (mainObject as UIUDOBean).LoadFromForm(form);
              var cflSettings = form.ChooseFromLists;
              var formCfl = cflSettings.Item(cfl.ChooseFromListUID);
              (mainObject.ServicedMIs as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
              try
              {
                formCfl.SetConditions(mainObject.ServicedMIs.U_MIClassCode.GetCategoryChooseFromListConditions("MI"));
                break;
              }
              finally
              {
                formCfl.ReleaseComObject();
                cflSettings.ReleaseComObject();
              }
            }
          // Same as the MI row category, using the row's MO class code with the "MO" kind.
          case ("CFL_MOsCategoryCode"):
            {
              API.Documents.PlantMaintenance.Schedule.ISchedule mainObject = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
              (mainObject as UIUDOBean).LoadFromForm(form);
              var cflSettings = form.ChooseFromLists;
              var formCfl = cflSettings.Item(cfl.ChooseFromListUID);
              (mainObject.ServicedMIs as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
              try
              {
                formCfl.SetConditions(mainObject.ServicedMIs.U_MOClassCode.GetCategoryChooseFromListConditions("MO"));
                break;
              }
              finally
              {
                formCfl.ReleaseComObject();
                cflSettings.ReleaseComObject();
              }
            }
          // Row fields take precedence and header fields fill the gaps, so a row left partly blank
          // inherits the header's selection.
          case ("CFL_MIsMiCode"):
            {
              var cflSettings = form.ChooseFromLists;
              var formCfl = cflSettings.Item(cfl.ChooseFromListUID);
              API.Documents.PlantMaintenance.Schedule.ISchedule mainObject = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
              (mainObject as UIUDOBean).LoadFromForm(form);
              (mainObject.ServicedMIs as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
              // The header MI code is passed only when the row has none; if the row already holds
              // an MI code, an empty string is passed instead.
              string newMICode = string.IsNullOrEmpty(mainObject.ServicedMIs.U_MICode) ? mainObject.U_MICode : "";
              // Example: a blank row meter type with header meter type HOURS yields HOURS, while a
              // row value of KM yields KM.
              string newMIMeterType = string.IsNullOrEmpty(mainObject.ServicedMIs.U_EMType) ? mainObject.U_MeterType : mainObject.ServicedMIs.U_EMType;
              string newMIClassCode = string.IsNullOrEmpty(mainObject.ServicedMIs.U_MIClassCode) ? mainObject.U_MIClassCode : mainObject.ServicedMIs.U_MIClassCode;
              string newMICategoryCode = string.IsNullOrEmpty(mainObject.ServicedMIs.U_MICategoryCode) ? mainObject.U_MICategoryCode : mainObject.ServicedMIs.U_MICategoryCode;
              try
              {
                formCfl.SetConditions(newMIClassCode.GetMaintenableItemChooseFromListConditions(newMICategoryCode, newMIMeterType, newMICode));
                break;
              }
              finally
              {
                formCfl.ReleaseComObject();
                cflSettings.ReleaseComObject();
              }
            }
          // Template lookup for the clicked serviced row, with the same row-first, header-fallback
          // rule for class and category.
          case ("CFL_MIsTemplate"):
            {
              var cflSettings = form.ChooseFromLists;
              var formCfl = cflSettings.Item(cfl.ChooseFromListUID);
              API.Documents.PlantMaintenance.Schedule.ISchedule mainObject = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
              (mainObject as UIUDOBean).LoadFromForm(form);
              (mainObject.ServicedMIs as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
              // As with the MI code case, the header template is passed only when the row's
              // template is empty, otherwise an empty string.
              string newMITemplateCode = string.IsNullOrEmpty(mainObject.ServicedMIs.U_MOTemplate) ? mainObject.U_MOTemplate : "";
              string newMOClassCode = string.IsNullOrEmpty(mainObject.ServicedMIs.U_MOClassCode) ? mainObject.U_MOClassCode : mainObject.ServicedMIs.U_MOClassCode;
              string newMOCategoryCode = string.IsNullOrEmpty(mainObject.ServicedMIs.U_MOCategoryCode) ? mainObject.U_MOCategoryCode : mainObject.ServicedMIs.U_MOCategoryCode;
              try
              {
                formCfl.SetConditions(newMOClassCode.GetMaintenanceOrderTemplateChooseFromListConditions(newMOCategoryCode, newMITemplateCode));
                break;
              }
              finally
              {
                formCfl.ReleaseComObject();
                cflSettings.ReleaseComObject();
              }
            }
          // Meter type lookup for the clicked row; class, category and MI code each use the row
          // value and fall back to the header when it is empty.
          case ("CFL_MIsEmType"):
            {
              API.Documents.PlantMaintenance.Schedule.ISchedule mainObject = UdoFactoryClass.CreateDocument("", ObjectTypes.PMSchedule);
              (mainObject as UIUDOBean).LoadFromForm(form);
              var cflSettings = form.ChooseFromLists;
              var formCfl = cflSettings.Item(cfl.ChooseFromListUID);
              (mainObject.ServicedMIs as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
              string newMIClassCode = string.IsNullOrEmpty(mainObject.ServicedMIs.U_MIClassCode) ? mainObject.U_MIClassCode : mainObject.ServicedMIs.U_MIClassCode;
              string newMICategoryCode = string.IsNullOrEmpty(mainObject.ServicedMIs.U_MICategoryCode) ? mainObject.U_MICategoryCode : mainObject.ServicedMIs.U_MICategoryCode;
              string newMICode = string.IsNullOrEmpty(mainObject.ServicedMIs.U_MICode) ? mainObject.U_MICode : mainObject.ServicedMIs.U_MICode;
              try
              {
                formCfl.SetConditions(newMIClassCode.GetEMTypeChooseFromListConditions(newMICategoryCode, newMICode));
                break;
              }
              finally
              {
                formCfl.ReleaseComObject();
                cflSettings.ReleaseComObject();
              }
            }
        }
      }
      finally
      {
        // Runs for every UID, including unmatched ones and cases that threw, so the event list
        // object and form are always released.
        cfl.ReleaseComObject();
        form.ReleaseComObject();
      }
    }
  }
}

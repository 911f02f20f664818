/*
 * Drives the visuals of the multiple-test-results form: it colors matrix rows by whether each row
 * passes, draws pass/fail bar images with percentage captions, toggles the transfer check box, and
 * builds conditions that match a test property's reference codes. Row coloring reads the form's
 * user data sources (RefCode, Expression, ValueFrom, ValueTo) and compares them with the row's
 * values from the form's data table. Every COM object fetched from the form is released in a
 * finally block, so releases happen even when a step throws.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.MultipleTestResults;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using Conditions = SAPbouiCOM.Conditions;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
  internal partial class MultipleTestResultsEventHandler : ApplicationItemEvent
  {
    /// <summary>
    /// When isEqual is true the box is disabled and Transfer is reset to "N", so a value chosen
    /// earlier does not stay set while the box cannot be changed.
    /// </summary>
    private static void SetTransferCheckBox(Form form, bool isEqual)
    {
      var dataSources = form.DataSources;
      var userDataSources = dataSources.UserDataSources;
      var transfer = userDataSources.Item("Transfer");
      var items = form.Items;
      var checkBoxTransfer = items.Item("TransCbx");
      try
      {
        if (isEqual == false)
        {
          checkBoxTransfer.Enabled = true;
        }
        else
        {
          checkBoxTransfer.Enabled = false;
          transfer.ValueEx = @"N";
        }
      }
      finally
      {
        Memory.ReleaseComObject(checkBoxTransfer);
        Memory.ReleaseComObject(items);
        Memory.ReleaseComObject(transfer);
        Memory.ReleaseComObject(userDataSources);
        Memory.ReleaseComObject(dataSources);
      }
    }

    internal static void SetStatistics(Form Form, Statistics statistics)
    {
      var items = Form.Items;
      var passImg = items.Item("PassImg");
      var failImg = items.Item("FailImg");
      var passPrcLbl = items.Item("PassPrcLbl");
      var passPrcLblSpec = passPrcLbl.Specific as StaticText;
      var failPrcrLbl = items.Item("FailPrcLbl");
      var passPrcLblSpecFail = failPrcrLbl.Specific as StaticText;
      try
      {
        // The baseline y sits 16 units above the pass label; bars grow upward from it because Top
        // is set to y minus the height.
        int y = passPrcLbl.Top - 16;
        // A zero total would divide by zero, so both bars collapse to a 1-unit line at the
        // baseline and the captions show zero.
        if (statistics.Total == 0)
        {
          passImg.Top = y;
          passImg.Height = 1;
          failImg.Top = y;
          failImg.Height = 1;
          passPrcLblSpec.Caption = @"0.00 %";
          passPrcLblSpecFail.Caption = @"0.00 %";
        }
        else
        {
          // Example: 3 passed of 8 gives 37.5, a bar height of 37 after truncation, and the
          // caption "37.50%" in the current culture's N2 format.
          double passedPrcnt = statistics.Passed / (double)statistics.Total * 100;
          double failedPrcnt = statistics.Failed / (double)statistics.Total * 100;
          int passedHeight = (int)passedPrcnt;
          int failedHeight = (int)failedPrcnt;
          // A share under 1 percent truncates to 0, so it is raised to 1 and the bar is still
          // drawn.
          if (passedHeight == 0)
            passedHeight = 1;
          if (failedHeight == 0)
            failedHeight = 1;
          passImg.Top = y - passedHeight;
          passImg.Height = passedHeight;
          failImg.Top = y - failedHeight;
          failImg.Height = failedHeight;
          passPrcLblSpec.Caption = string.Format("{0:N2}%", passedPrcnt);
          passPrcLblSpecFail.Caption = string.Format("{0:N2}%", failedPrcnt);
        }
      }
      finally
      {
        Memory.ReleaseComObject(passPrcLblSpecFail);
        Memory.ReleaseComObject(failPrcrLbl);
        Memory.ReleaseComObject(passPrcLblSpec);
        Memory.ReleaseComObject(passPrcLbl);
        Memory.ReleaseComObject(failImg);
        Memory.ReleaseComObject(passImg);
        Memory.ReleaseComObject(items);
      }
    }

    /// <summary>
    /// Colors the row only by whether testedRefCode equals the form's RefCode, and releases the
    /// CommonSetting it fetched itself.
    /// </summary>
    private void ColorRow(Form form, Matrix matrix, DataTable dataTable, int rowNo, string testedRefCode)
    {
      var settings = matrix.CommonSetting;
      try
      {
        string refCode = GetUserDataSourceValue(form, "RefCode");
        if (testedRefCode == refCode)
          settings.SetRowBackColor(rowNo, System.Drawing.ColorTranslator.ToWin32(System.Drawing.Color.FromArgb(0xC6, 0xFA, 0xA3)));
        else
          settings.SetRowBackColor(rowNo, System.Drawing.ColorTranslator.ToWin32(System.Drawing.Color.FromArgb(0xF1, 0x96, 0x83)));
      }
      finally
      {
        Memory.ReleaseComObject(settings);
      }
    }

    private void ColorRow(Form form, Matrix matrix, CommonSetting settings, DataTable dataTable, CylaLia.Core.UI.Events.PItemEvent itemEvent)
    {
      // The event's Row is the matrix row number, which the overload below maps to a data table
      // index.
      ColorRow(form, matrix, settings, dataTable, itemEvent.Row);
    }

    internal static void ColorRow(Form form, Matrix matrix, CommonSetting settings, DataTable dataTable, int rowNo)
    {
      // Flushing first makes the data table reads below see values just edited in the matrix.
      matrix.FlushToDataSource();

      string refCode = GetUserDataSourceValue(form, "RefCode");
      bool isRefCode = !string.IsNullOrEmpty(refCode);

      // Matrix rows are 1-based and data table rows 0-based, hence rowNo - 1.
      string instrumentCode = GetDataTableValue(form, "InsCode", rowNo - 1);
      string testedRefCode = GetDataTableValue(form, "RefCode", rowNo - 1);
      // A row with no instrument code, or with no tested reference code while the form has one,
      // gets a third color and is not judged pass or fail.
      if (string.IsNullOrWhiteSpace(instrumentCode) || isRefCode == true && string.IsNullOrWhiteSpace(testedRefCode))
      {
        settings.SetRowBackColor(rowNo, System.Drawing.ColorTranslator.ToWin32(System.Drawing.Color.FromArgb(0xFF, 0xF5, 0x70)));
        return;
      }

      bool result = false;
      // With a form reference code, passing means an exact string match; otherwise the row's
      // numeric value is compared.
      if (isRefCode == true)
      {
        result = testedRefCode == refCode;
      }
      else
      {
        // Invariant-culture parsing reads "12.5" the same under any user locale; text that is not
        // a number throws a FormatException.
        double itemValue = Convert.ToDouble(GetDataTableValue(form, "Value", rowNo - 1), CultureInfo.InvariantCulture);

        string selectedOption = GetUserDataSourceValue(form, "Expression");
        double valueFrom = Convert.ToDouble(GetUserDataSourceValue(form, "ValueFrom"), CultureInfo.InvariantCulture);
        double valueTo = Convert.ToDouble(GetUserDataSourceValue(form, "ValueTo"), CultureInfo.InvariantCulture);

        // valueFrom is the left operand of each comparison: with ValueFrom 10 and a row value of
        // 12, GT and GE pass and LT fails. Only BT uses valueTo, and an unknown code leaves result
        // false.
        switch (selectedOption)
        {
          case "BT":
            result = valueFrom <= itemValue && itemValue <= valueTo;
            break;

          case "EQ":
            result = valueFrom == itemValue;
            break;

          case "NE":
            result = !(valueFrom == itemValue);
            break;

          case "GT":
            result = valueFrom < itemValue;
            break;

          case "GE":
            result = valueFrom <= itemValue;
            break;

          case "LT":
            result = valueFrom > itemValue;
            break;

          case "LE":
            result = valueFrom >= itemValue;
            break;
        }
      }

      // These are the same pass and fail colors used by the other ColorRow overload.
      int color = result == true ? System.Drawing.ColorTranslator.ToWin32(System.Drawing.Color.FromArgb(0xC6, 0xFA, 0xA3)) : System.Drawing.ColorTranslator.ToWin32(System.Drawing.Color.FromArgb(0xF1, 0x96, 0x83));
      settings.SetRowBackColor(rowNo, color);
    }

    private static string GetUserDataSourceValue(Form form, string id)
    {
      var dataSources = form.DataSources;
      var userDataSources = dataSources.UserDataSources;
      var userDataSource = userDataSources.Item(id);
      try
      {
        // The value is read before the finally block runs, so releasing the data source does not
        // affect the returned string.
        return userDataSource.ValueEx;
      }
      finally
      {
        Memory.ReleaseComObject(userDataSource);
        Memory.ReleaseComObject(userDataSources);
        Memory.ReleaseComObject(dataSources);
      }
    }

    /// <summary>
    /// For codes c1..cn this builds ((U_WordCode = c1) OR (U_WordCode = c2) ... OR (U_WordCode =
    /// cn)). With two codes, the first item opens 2 brackets and closes 1, and the second opens 1
    /// and closes 2. An empty property code or an empty code list yields an empty Conditions
    /// collection.
    /// </summary>
    internal static Conditions GetTestResultsReferenceCodeConditions(Form form, string propertyCode)
    {
      if (string.IsNullOrEmpty(propertyCode))
        return new Conditions();
      List<string> testPropertyRefCodes = GetTestPropertyReferenceCodes(propertyCode);
      if (testPropertyRefCodes.Count == 0)
        return new Conditions();

      var conditions = new Conditions();
      for (var i = 0; i < testPropertyRefCodes.Count; i++)
      {
        var item = conditions.Add();

        item.BracketOpenNum = 1;
        if (i == 0)
          item.BracketOpenNum += 1;
        item.Alias = "U_WordCode";
        item.Operation = BoConditionOperation.co_EQUAL;
        item.CondVal = testPropertyRefCodes[i];
        item.BracketCloseNum = 1;
        if (i == testPropertyRefCodes.Count - 1)
        {
          item.BracketCloseNum += 1;
        }
        else
        {
          // Only items that have a successor get OR, so the last condition carries no
          // relationship.
          item.Relationship = BoConditionRelationship.cr_OR;
        }
      }

      return conditions;
    }
  }
}

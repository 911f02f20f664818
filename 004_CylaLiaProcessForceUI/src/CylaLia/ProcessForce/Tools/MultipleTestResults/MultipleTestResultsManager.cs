/*
 * Runs a form for entering several test results for one line of a quality control test, as part of
 * a partial class. Display reads the exchange data stored for the parent form, fills the "Data"
 * table and matrix from the stored results plus one empty default row, colours each row by pass or
 * fail, and draws percentage bars. Display also registers the manager in Instances.
 * DetermineDataToTransfer and SaveData then write the results back: they replace the parent
 * document's result lines for this test line and type, and can copy a majority reference code or
 * an average value into the matching property line. LoadData must run before GetData, because it
 * sets UserColumns. Every COM object fetched is released in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.Tools.MultipleTestResults
{
  partial class MultipleTestResultsManager
  {
    /// <summary>
    /// Open managers, keyed by the form's UniqueID and filled by SetInstance at the end of Display.
    /// The dictionary is static, so all instances share it, and a repeated form id replaces the
    /// older entry.
    /// </summary>
    internal static Dictionary<string, MultipleTestResultsManager> Instances = new Dictionary<string, MultipleTestResultsManager>(1);

    public SAPbouiCOM.Form Form { get; private set; }

    /// <summary>
    /// Data handed over from the quality control test form, set by Display before any helper runs.
    /// An empty ReferenceCode means value mode, where results are judged against the range and
    /// expression. A non-empty one means reference mode, where results are judged by matching that
    /// code.
    /// </summary>
    public QualityControlTestData ExchangeData { get; private set; }

    /// <summary>
    /// Data table column names for the user fields, set by LoadData. GetData iterates over this
    /// list, so it stays null until LoadData has run.
    /// </summary>
    public List<string> UserColumns { get; set; }

    /// <summary>
    /// Maps a matrix column UniqueID to the full user field name bound to it. LoadData fills it and
    /// uses it to settle clashes between 10-character column ids.
    /// </summary>
    public Dictionary<string, string> UserColumnBindingIds { get; set; } 

    public MultipleTestResultsManager()
    {
      Form = null;
      ExchangeData = null;
      UserColumns = null;
      UserColumnBindingIds = null;

    }

    /// <summary>
    /// Returns without opening a form when the id is empty or when no "RecMultiTR" resource is
    /// stored for it. Inside the frozen block the order matters: LoadData fills the table and
    /// UserColumns before ColorRows reads the rows, and SetStatistics needs the counts that
    /// ColorRows returns.
    /// </summary>
    public void Display(string formId)
    {
      if (string.IsNullOrEmpty(formId))
        return;

      QualityControlTestData data = FormDataHolder.GetResource(formId, "RecMultiTR");
      if (data == null)
        return;

      ExchangeData = data;

      // The form is created before the try block, so the finally block always has a loaded form to
      // unfreeze.
      Form = FormDispatcher.Dispatch("DORBEFEN_MulTsRes").LoadForm();

      try
      {
        // Freezing suppresses redraws while many items change, and the finally block unfreezes the
        // form even if a step throws.
        Form.Freeze(true);

        SetTitle();

        // The rows include the appended default row. It has no inspector code, so ColorRows gives
        // it the "no verdict" colour and leaves it out of every count.
        List<TestResultRow> data1 = LoadData();

        SetUserDataSources();

        HideColumn(Form);

        Statistics statistics = ColorRows(Form, data1);
        SetStatistics(Form, statistics);

        SetInstance();
        SetTransferCheckBox(Form);
      }
      finally
      {
        Form.Freeze(false);
      }
    }

    /// <summary>
    /// Shows only the checkbox that fits the mode: TransCbx when a reference code is set,
    /// AverageCbx otherwise.
    /// </summary>
    private void SetTransferCheckBox(SAPbouiCOM.Form form)
    {
      SAPbouiCOM.Items items = form.Items;

      SAPbouiCOM.Item transCbxItem = items.Item("TransCbx");
      SAPbouiCOM.Item averageCbxItem = items.Item("AverageCbx");

      try
      {
        if (!string.IsNullOrEmpty(ExchangeData.ReferenceCode))
        {
          transCbxItem.Visible = true;
          averageCbxItem.Visible = false;
        }
        else
        {
          transCbxItem.Visible = false;
          averageCbxItem.Visible = true;
        }
      }
      finally
      {
        Memory.ReleaseComObject(averageCbxItem);
        Memory.ReleaseComObject(transCbxItem);
        Memory.ReleaseComObject(items);
      }
    }

    /// <summary>
    /// Hides the columns that don't apply. Value mode hides the reference code and name columns,
    /// and reference mode hides the value column. Each column is fetched only in the branch that
    /// uses it and is released there.
    /// </summary>
    private void HideColumn(SAPbouiCOM.Form form)
    {
      SAPbouiCOM.Items items = form.Items;

      SAPbouiCOM.Item dataMtxItem = items.Item("DataMtx");
      SAPbouiCOM.Matrix dataMtx = dataMtxItem.Specific as SAPbouiCOM.Matrix;
      SAPbouiCOM.Columns columns = dataMtx.Columns;

      try
      {
        if (string.IsNullOrEmpty(ExchangeData.ReferenceCode))
        {
          SAPbouiCOM.Column refCodeColumn = columns.Item("RefCode");
          SAPbouiCOM.Column refNameColumn = columns.Item("RefName");

          try
          {
            refCodeColumn.Visible = false;
            refNameColumn.Visible = false;
          }
          finally
          {
            Memory.ReleaseComObject(refNameColumn);
            Memory.ReleaseComObject(refCodeColumn);
          }
        }
        else
        {
          SAPbouiCOM.Column valueColumn = columns.Item("Value");

          try
          {
            valueColumn.Visible = false;
          }
          finally
          {
            Memory.ReleaseComObject(valueColumn);
          }
        }
      }
      finally
      {
        Memory.ReleaseComObject(columns);
        Memory.ReleaseComObject(dataMtx);
        Memory.ReleaseComObject(dataMtxItem);
        Memory.ReleaseComObject(items);
      }
    }

    /// <summary>
    /// Draws two vertical bars whose pixel heights equal the whole pass and fail percentages, with
    /// the exact percentages as captions.
    /// </summary>
    private void SetStatistics(SAPbouiCOM.Form Form, Statistics statistics)
    {
      SAPbouiCOM.Items items = Form.Items;

      SAPbouiCOM.Item passImgItem = items.Item("PassImg");
      SAPbouiCOM.PictureBox passImg = passImgItem.Specific as SAPbouiCOM.PictureBox;

      SAPbouiCOM.Item failImgItem = items.Item("FailImg");
      SAPbouiCOM.PictureBox failImg = failImgItem.Specific as SAPbouiCOM.PictureBox;

      SAPbouiCOM.Item passInfImgItem = items.Item("PassInfImg");
      SAPbouiCOM.PictureBox passInfImg = passInfImgItem.Specific as SAPbouiCOM.PictureBox;

      SAPbouiCOM.Item failInfImgItem = items.Item("FailInfImg");
      SAPbouiCOM.PictureBox failInfImg = failInfImgItem.Specific as SAPbouiCOM.PictureBox;

      SAPbouiCOM.Item passPrcLblItem = items.Item("PassPrcLbl");
      SAPbouiCOM.StaticText passPrcLbl = passPrcLblItem.Specific as SAPbouiCOM.StaticText;

      SAPbouiCOM.Item failPrcLblItem = items.Item("FailPrcLbl");
      SAPbouiCOM.StaticText failPrcLbl = failPrcLblItem.Specific as SAPbouiCOM.StaticText;

      try
      {
        // The image paths are built from the process working directory, so the bitmaps must be
        // found under UI/Images relative to it.
        passImg.Picture = Path.Combine(Environment.CurrentDirectory, @"UI/Images/TestResultPass.bmp");
        failImg.Picture = Path.Combine(Environment.CurrentDirectory, @"UI/Images/TestResultFail.bmp");
        passInfImg.Picture = Path.Combine(Environment.CurrentDirectory, @"UI/Images/TestResultPassSmall.bmp");
        failInfImg.Picture = Path.Combine(Environment.CurrentDirectory, @"UI/Images/TestResultFailSmall.bmp");

        // Both bars share a baseline 16 pixels above the pass label's top. Setting Top to the
        // baseline minus the height makes each bar grow upward from that line.
        int bottom = passPrcLblItem.Top - 16;

        // With no counted rows there is nothing to divide by, so both bars shrink to 1 pixel and
        // both labels read zero.
        if (statistics.Total == 0)
        {
          passImgItem.Top = bottom;
          passImgItem.Height = 1;

          failImgItem.Top = bottom;
          failImgItem.Height = 1;

          passPrcLbl.Caption = "0.00 %";
          failPrcLbl.Caption = "0.00 %";
        }
        else
        {
          // Example: 3 passed and 1 failed out of 4 gives 75 and 25, so the bars are 75 and 25
          // pixels high and the captions read "75.00%" and "25.00%". Passed plus failed can be
          // less than Total, so the two values need not add up to 100.
          double passValue = (double)statistics.Passed / (double)statistics.Total * 100;
          double failValue = (double)statistics.Failed / (double)statistics.Total * 100;

          // The cast truncates toward zero, and a result of 0 is raised to 1 so the bar stays
          // visible. For example, 0.4 % becomes a 1-pixel bar.
          int passPrc = (int) passValue;
          int failPrc = (int) failValue;

          if (passPrc == 0) passPrc = 1;
          if (failPrc == 0) failPrc = 1;

          passImgItem.Top = bottom - passPrc;
          passImgItem.Height = passPrc;

          failImgItem.Top = bottom - failPrc;
          failImgItem.Height = failPrc;

          passPrcLbl.Caption = $"{passValue:N2}%";
          failPrcLbl.Caption = $"{failValue:N2}%";
        }
      }
      finally
      {
        Memory.ReleaseComObject(failPrcLbl);
        Memory.ReleaseComObject(failPrcLblItem);
        Memory.ReleaseComObject(passPrcLbl);
        Memory.ReleaseComObject(passPrcLblItem);
        Memory.ReleaseComObject(failInfImg);
        Memory.ReleaseComObject(failInfImgItem);
        Memory.ReleaseComObject(passInfImg);
        Memory.ReleaseComObject(passInfImgItem);
        Memory.ReleaseComObject(failImg);
        Memory.ReleaseComObject(failImgItem);
        Memory.ReleaseComObject(passImg);
        Memory.ReleaseComObject(passImgItem);
        Memory.ReleaseComObject(items);
      }
    }

    /// <summary>
    /// Registers this manager under the form's UniqueID, replacing any entry already stored for
    /// that id.
    /// </summary>
    private void SetInstance()
    {
      if (Instances.ContainsKey(Form.UniqueID))
        Instances[Form.UniqueID] = this;
      else
        Instances.Add(Form.UniqueID, this);
    }

    /// <summary>
    /// Copies the exchange data into the form's user data sources so the form carries the parent
    /// form id, line, type and criteria. The range values use the invariant culture, so their text
    /// does not depend on the user's locale.
    /// </summary>
    private void SetUserDataSources()
    {
      SAPbouiCOM.DataSource dataSource = Form.DataSources;
      SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;

      SAPbouiCOM.UserDataSource parentForm = userDataSources.Item("ParentForm");
      SAPbouiCOM.UserDataSource testLineNo = userDataSources.Item("TestLineNo");
      SAPbouiCOM.UserDataSource testType = userDataSources.Item("TestType");
      SAPbouiCOM.UserDataSource propCode = userDataSources.Item("PrpCode");
      SAPbouiCOM.UserDataSource expression = userDataSources.Item("Expression");
      SAPbouiCOM.UserDataSource valueFrom = userDataSources.Item("ValueFrom");
      SAPbouiCOM.UserDataSource valueTo = userDataSources.Item("ValueTo");
      SAPbouiCOM.UserDataSource refCode = userDataSources.Item("RefCode");
      SAPbouiCOM.UserDataSource insCode = userDataSources.Item("InsCode");

      try
      {
        parentForm.ValueEx = ExchangeData.QualityControlTestFormId;
        testLineNo.ValueEx = ExchangeData.TestLineNo.ToString();
        testType.ValueEx = ExchangeData.TestType;
        propCode.ValueEx = ExchangeData.PropertyCode;
        expression.ValueEx = QualityControlTest2.GetConditionTypeAbbrev(ExchangeData.Expression); 
        valueFrom.ValueEx = ExchangeData.RangeValueFrom.ToString(CultureInfo.InvariantCulture);
        valueTo.ValueEx = ExchangeData.RangeValueTo.ToString(CultureInfo.InvariantCulture);
        refCode.ValueEx = ExchangeData.ReferenceCode;
        insCode.ValueEx = ExchangeData.InspectorCode;
      }
      finally
      {
        Memory.ReleaseComObject(insCode);
        Memory.ReleaseComObject(refCode);
        Memory.ReleaseComObject(valueTo);
        Memory.ReleaseComObject(valueFrom);
        Memory.ReleaseComObject(expression);
        Memory.ReleaseComObject(propCode);
        Memory.ReleaseComObject(testType);
        Memory.ReleaseComObject(testLineNo);
        Memory.ReleaseComObject(parentForm);

        Memory.ReleaseComObject(userDataSources);
        Memory.ReleaseComObject(dataSource);
      }
    }

    /// <summary>
    /// Copies the rows from this form into the parent quality control test form and, when
    /// transferCode is not empty, writes it into the matching property line. If the parent form
    /// can't be found, the error is registered and displayed and nothing changes.
    /// </summary>
    public void SaveData(SAPbouiCOM.Form form, string transferCode)
    {
      SAPbouiCOM.Form parentForm = null;

      try
      {
        // Forms.Item throws when no open form has that id, which is why the lookup is wrapped in a
        // try block.
        parentForm = ConnectionHolder.Application.Forms.Item(ExchangeData.QualityControlTestFormId);
      }
      catch (Exception e)
      {
        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
        return;
      }

      if (parentForm != null)
      {
        parentForm.Freeze(true);
        try
        {
          // An empty document is filled from the parent form, edited, and then loaded back, so the
          // parent form is both the source and the target of every change.
          IQualityControlTest2 qualityControlTest = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTest) as IQualityControlTest2;

          qualityControlTest.LoadFromForm(parentForm);

          // Deleting from the end keeps the indexes still to be visited valid, while deleting
          // forward would skip the line after each removed one. Only lines with this test line
          // number and type are removed.
          for (int i = qualityControlTest.MultipleTestResults.Count - 1; i >= 0; i--)
          {
            qualityControlTest.MultipleTestResults.SetCurrentLine(i);

            if (qualityControlTest.MultipleTestResults.U_TestLineNo == ExchangeData.TestLineNo)
              if (qualityControlTest.MultipleTestResults.U_TestType == ExchangeData.TestType)
                qualityControlTest.MultipleTestResults.DelRowAtPos(i);
          }

          // GetData drops rows that have no usable date, time or inspector code, so only complete
          // rows are written.
          foreach (TestResultRow testResultRow in GetData(form))
          {
            // Each row is written into the last line of the collection, and Add is called
            // afterwards.
            qualityControlTest.MultipleTestResults.SetCurrentLine(qualityControlTest.MultipleTestResults.Count - 1);

            qualityControlTest.MultipleTestResults.U_TestLineNo = ExchangeData.TestLineNo;
            qualityControlTest.MultipleTestResults.U_TestType = ExchangeData.TestType;
            qualityControlTest.MultipleTestResults.U_TestedValue = testResultRow.TestedValue;
            qualityControlTest.MultipleTestResults.U_TestedRefCode = testResultRow.TestedReferenceCode;
            qualityControlTest.MultipleTestResults.U_Date = testResultRow.Date;
            qualityControlTest.MultipleTestResults.U_Time = testResultRow.Time;
            qualityControlTest.MultipleTestResults.U_InsCode = testResultRow.InspectorCode;

            // The keys are the user field names taken from UserColumns by GetData, and UDFItems
            // must know each of them.
            foreach (KeyValuePair<string, object> userColumn in testResultRow.UserColumns)
              qualityControlTest.MultipleTestResults.UDFItems.Item(userColumn.Key).Value = userColumn.Value;
            
            qualityControlTest.MultipleTestResults.Add();
          }

          // These hold the 1-based position of the matched property line, or 0 when no line
          // matched. They are used after LoadToForm to refresh that line's result status. If
          // several lines share the number, the last one wins.
          int testPropertyLineUpdated = 0;
          int itemPropertyLineUpdated = 0;

          // An empty transferCode, meaning the transfer box is not ticked, skips the whole block,
          // so only the result lines change.
          if (!string.IsNullOrEmpty(transferCode))
          {
            // Reference mode: transferCode is a reference code. Its name and table code are read
            // from @DORBEFEN_OWRD by word code, the same lookup GetReferenceName uses.
            if (!string.IsNullOrEmpty(ExchangeData.ReferenceCode))
            {
              if (ExchangeData.TestType == "I")
              {
                int itemPropertyCount = qualityControlTest.ItemProperties.Count;
                for (int i = 0; i < itemPropertyCount; i++)
                {
                  qualityControlTest.ItemProperties.SetCurrentLine(i);

                  if(qualityControlTest.ItemProperties.U_LineNum == ExchangeData.TestLineNo)
                  {
                    itemPropertyLineUpdated = i+1;

                    qualityControlTest.ItemProperties.U_TestedRefCode = transferCode;

                    qualityControlTest.ItemProperties.DS_WrdName = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "U_WordName", "U_WordCode", qualityControlTest.ItemProperties.U_TestedRefCode);
                    qualityControlTest.ItemProperties.DS_WrdTableCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", qualityControlTest.ItemProperties.U_TestedRefCode);
                  }
                }
              }
              else if (ExchangeData.TestType == "T")
              {
                int testPropertyCount = qualityControlTest.TestResults.Count;
                for (int i = 0; i < testPropertyCount; i++)
                {
                  qualityControlTest.TestResults.SetCurrentLine(i);

                  if (qualityControlTest.TestResults.U_LineNum == ExchangeData.TestLineNo)
                  {
                    testPropertyLineUpdated = i + 1;

                    qualityControlTest.TestResults.U_TestedRefCode = transferCode;

                    qualityControlTest.TestResults.DS_WrdName = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "U_WordName", "U_WordCode", qualityControlTest.TestResults.U_TestedRefCode);
                    qualityControlTest.TestResults.DS_WrdTableCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OWRD", "Code", "U_WordCode", qualityControlTest.TestResults.U_TestedRefCode);
                  }
                }
              }
            }
            else
            {
              if (ExchangeData.TestType == "I")
              {
                int itemPropertyCount = qualityControlTest.ItemProperties.Count; ;
                for (int i = 0; i < itemPropertyCount; i++)
                {
                  qualityControlTest.ItemProperties.SetCurrentLine(i);

                  if (qualityControlTest.ItemProperties.U_LineNum == ExchangeData.TestLineNo)
                  {
                    itemPropertyLineUpdated = i+1;

                    qualityControlTest.ItemProperties.U_TestedValue = Convert.ToDouble(transferCode, CultureInfo.InvariantCulture);
                  }
                }
              }
              else if (ExchangeData.TestType == "T")
              {
                int testPropertyCount = qualityControlTest.TestResults.Count; ;
                for (int i = 0; i < testPropertyCount; i++)
                {
                  qualityControlTest.TestResults.SetCurrentLine(i);

                  if (qualityControlTest.TestResults.U_LineNum == ExchangeData.TestLineNo)
                  {
                    testPropertyLineUpdated =  i+1;

                    qualityControlTest.TestResults.U_TestedValue = Convert.ToDouble(transferCode, CultureInfo.InvariantCulture);
                  }
                }
              }
            }
          }

          // The document is loaded back before the status calls, because those calls read the
          // parent form's lines.
          qualityControlTest.LoadToForm(parentForm);

          if (!string.IsNullOrEmpty(transferCode))
          {
            if (testPropertyLineUpdated > 0)
            {
              QualityControlTestTools.SetTestPropertiesLineResultStatus(parentForm, testPropertyLineUpdated);
            }

            if(itemPropertyLineUpdated > 0)
            {
              QualityControlTestTools.SetItemPropertiesLineResultStatus(parentForm, itemPropertyLineUpdated);
            }
          }

          // Update mode flags the parent form for saving. A form in add mode is left in add mode,
          // so the document is still added rather than updated.
          if (parentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
            parentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
        }
        finally
        {
          parentForm.Freeze(false);
        }
      }
    }

    /// <summary>
    /// Colours each matrix row and counts the results. Total counts rows with a date and an
    /// inspector code. Passed and Failed count only those rows that also got a verdict colour, so
    /// their sum can be less than Total. The list must be in matrix order, because the 1-based
    /// index addresses the rows.
    /// </summary>
    internal Statistics ColorRows(SAPbouiCOM.Form form, List<TestResultRow> data)
    {
      int total = 0, passed = 0, failed = 0;

      SAPbouiCOM.Items items = form.Items;

      SAPbouiCOM.Item matrixItem = items.Item("DataMtx");
      SAPbouiCOM.Matrix matrix = matrixItem.Specific as SAPbouiCOM.Matrix;
      SAPbouiCOM.CommonSetting cs = matrix.CommonSetting;

      bool hasReferenceCode = !string.IsNullOrEmpty(ExchangeData.ReferenceCode);

      try
      {
        var expression = ExchangeData.Expression;
        var valueFrom = ExchangeData.RangeValueFrom;
        var valueTo = ExchangeData.RangeValueTo;

        int index = 0;
        
        foreach (var row in data)
        {
          index++;
          bool error = false;

          var date = row.Date;
          var time = row.Time;
          var timeStr = time.ToString("HH:mm");
          var inspectorCode = row.InspectorCode;

          // Rows without a usable date or inspector code are marked as errors: they still get a
          // colour but are not counted.
          if (date != DateTime.MinValue && date != DateTime.MaxValue && !String.IsNullOrEmpty(timeStr) && !string.IsNullOrEmpty(inspectorCode))
            total++;
          else
            error = true;

          // Without an inspector code, or in reference mode without a tested reference code, a row
          // gets a third colour and no verdict.
          if (string.IsNullOrWhiteSpace(inspectorCode) || (hasReferenceCode && string.IsNullOrWhiteSpace(row.TestedReferenceCode)))
            cs.SetRowBackColor(index, 7403007);
          else
          {
            bool passStatus = false;
            if (hasReferenceCode)
            {
              // Reference mode passes only on an exact, case-sensitive string match with the
              // expected code.
              passStatus = row.TestedReferenceCode == ExchangeData.ReferenceCode;
            }
            else
            {
              // ValueFrom is the bound for every case, and only Between also uses valueTo,
              // including both ends. Example: GreaterThan with valueFrom 5 passes a value of 7
              // because 5 < 7, and fails a value of 5. An expression not listed leaves passStatus
              // false, so the row is coloured as failed.
              switch (expression)
              {
                case ConditionType.ctBetween:
                  passStatus = valueFrom <= row.TestedValue && row.TestedValue <= valueTo;
                  break;

                case ConditionType.ctEqual:
                  passStatus = valueFrom == row.TestedValue;
                  break;

                case ConditionType.ctNotEqual:
                  passStatus = !(valueFrom == row.TestedValue);
                  break;

                case ConditionType.ctGreaterThan:
                  passStatus = valueFrom < row.TestedValue;
                  break;

                case ConditionType.ctGreaterThanOrEqual:
                  passStatus = valueFrom <= row.TestedValue;
                  break;

                case ConditionType.ctLessThan:
                  passStatus = valueFrom > row.TestedValue;
                  break;

                case ConditionType.ctLessThanOrEqual:
                  passStatus = valueFrom >= row.TestedValue;
                  break;
              }
            }
            // The first colour marks a pass and the second a fail.
            int color = passStatus ? 0xA3FAC6 : 0x8396F1;
            cs.SetRowBackColor(index, color);

            if (!error)
            {
              if (passStatus)
                passed++;
              else
                failed++;
            }
          }
        }

        Statistics result = new Statistics {Total = total, Passed = passed, Failed = failed};
        return result;
      }
      finally
      {
        Memory.ReleaseComObject(cs);
        Memory.ReleaseComObject(matrix);
        Memory.ReleaseComObject(matrixItem);
        Memory.ReleaseComObject(items);
      }

    }

    /// <summary>
    /// Reads the current matrix content back as rows. FlushToDataSource runs first so that edits
    /// not yet saved in the matrix reach the data table. Rows with no usable date, empty time text
    /// or no inspector code are skipped. User field values are copied by the names in UserColumns,
    /// so LoadData must have run.
    /// </summary>
    private List<TestResultRow> GetData(SAPbouiCOM.Form form)
    {
      SAPbouiCOM.Items items = form.Items;

      SAPbouiCOM.Item item = items.Item("DataMtx");
      SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;

      SAPbouiCOM.DataSource datasource = Form.DataSources;

      SAPbouiCOM.DataTables datatables = datasource.DataTables;
      SAPbouiCOM.DataTable datatable = datatables.Item("Data");
      SAPbouiCOM.DataRows rows = datatable.Rows;

      try
      {
        matrix.FlushToDataSource();

        List<TestResultRow> result = new List<TestResultRow>(1);

        int total = rows.Count;

        for (int i = 0; i < total; i++)
        {
          int rowNo = datatable.GetValue("RowNo", i);
          // The value is parsed with the invariant culture, so a decimal point is always expected.
          double testedValue = Convert.ToDouble(datatable.GetValue("Value", i), CultureInfo.InvariantCulture);
          string testedRefCode = datatable.GetValue("RefCode", i);
          string testedRefName = datatable.GetValue("RefName", i);
          dynamic dateObj = datatable.GetValue("Date", i);

          // Rows with no usable date are skipped. This includes DateTime.MinValue, MaxValue and
          // the day 1899-12-30, which is checked through the value's invariant "yyyy-MM-dd"
          // form. Skipped rows are neither saved nor averaged, and the untouched default
          // row is dropped this way.
          if (!(dateObj == null || dateObj == DateTime.MinValue || dateObj == DateTime.MaxValue || dateObj.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) == "1899-12-30"))
          {
            // The Time column holds the "HH:mm" text written by LoadData, which GetTime turns back
            // into a moment on the row's date.
            dynamic testedTimeStr = datatable.GetValue("Time", i).ToString();
            if (!string.IsNullOrEmpty(testedTimeStr))
            {
              DateTime testedTime = GetTime(testedTimeStr, dateObj);
              string inspectorCode = datatable.GetValue("InsCode", i);

              // Rows without an inspector code are dropped, including the default row if the user
              // left it blank.
              if(!string.IsNullOrEmpty(inspectorCode))
              {
                TestResultRow testResultRow = new TestResultRow
                {
                  RowNo = rowNo,
                  TestedValue = testedValue,
                  TestedReferenceCode = testedRefCode,
                  TestedReferenceName = testedRefName,
                  Date = dateObj,
                  Time = testedTime,
                  InspectorCode = inspectorCode
                };

                foreach (string column in UserColumns)
                  testResultRow.UserColumns.Add(column, datatable.GetValue(column, i));
                
                result.Add(testResultRow);
              }
            }
          }
        }

        return result;
      }
      finally
      {
        Memory.ReleaseComObject(rows);
        Memory.ReleaseComObject(datatable);
        Memory.ReleaseComObject(datatables);
        Memory.ReleaseComObject(datasource);
        Memory.ReleaseComObject(matrix);
        Memory.ReleaseComObject(item);
        Memory.ReleaseComObject(items);
      }
    }

    /// <summary>
    /// Strips the colons and reads the rest as a number. For example, "14:35" becomes 1435. Empty
    /// text gives 0, which returns the date unchanged, and any text that is not a number makes
    /// Convert.ToInt32 throw a FormatException.
    /// </summary>
    private DateTime GetTime(string time, DateTime date)
    {
      int idx = 0;
      if (!String.IsNullOrEmpty(time))
      {
        idx = Convert.ToInt32(time.Replace(":", ""));
      }
      return GetTime(idx, date);
    }

    /// <summary>
    /// Reads the number as HHMM and adds it onto the date, so any time of day already in the date
    /// is kept. Below 100 it counts as minutes only: 45 adds 45 minutes. Otherwise 1435 adds 14
    /// hours and 35 minutes. Minutes past 59 carry over, so 1275 gives 13:15.
    /// </summary>
    internal static DateTime GetTime(int time, DateTime date)
    {
      if (time < 100)
      {
        return date.AddMinutes(time);
      }

      int hours = (int) Math.Floor((double) (time/100));
      int minutes = time%100;

      DateTime dateWithHours = date.AddHours(hours);
      return dateWithHours.AddMinutes(minutes);
    }

    /// <summary>
    /// Order matters here: the user fields are set up first, which sets UserColumns. Then the rows
    /// are read from the document and written into the "Data" table, the user columns are bound,
    /// and finally LoadFromDataSourceEx pushes the table into the matrix.
    /// </summary>
    private List<TestResultRow> LoadData()
    {
      UserColumns = UDFInitializator.InitializeDataTableUserFields(ExchangeData.Udo, Form, "Data", "DataMtx", "DORBEFEN_QCT9", 80);
      UserColumnBindingIds = new Dictionary<string, string>(1);

      List<TestResultRow> result = GetQualityControlTestData();

      SAPbouiCOM.Items items = Form.Items;

      SAPbouiCOM.Item item = items.Item("DataMtx");
      SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
      SAPbouiCOM.Columns columns = matrix.Columns;

      SAPbouiCOM.DataSource datasource = Form.DataSources;

      SAPbouiCOM.DataTables datatables = datasource.DataTables;
      SAPbouiCOM.DataTable datatable = datatables.Item("Data");
      SAPbouiCOM.DataRows rows = datatable.Rows;

      try
      {
        foreach (TestResultRow resultRow in result)
        {
          rows.Add();

          int count = rows.Count - 1;

          // RowNo is renumbered from the table position, starting at 1.
          datatable.SetValue("RowNo", count, count + 1);
          datatable.SetValue("Value", count, resultRow.TestedValue);
          datatable.SetValue("RefCode", count, resultRow.TestedReferenceCode);
          datatable.SetValue("RefName", count, resultRow.TestedReferenceName);
          datatable.SetValue("Date", count, resultRow.Date);
          // The time is written as "HH:mm", the form that GetData parses back through GetTime.
          datatable.SetValue("Time", count, resultRow.Time.ToString("HH:mm"));
          datatable.SetValue("InsCode", count, resultRow.InspectorCode);

          foreach (KeyValuePair<string, object> userColumn in resultRow.UserColumns)
            datatable.SetValue(userColumn.Key, count, userColumn.Value);
        }

        // result[0] always exists, because GetQualityControlTestData always appends the default
        // row. Every row carries the same user field keys, so the first row's keys stand for all
        // rows.
        foreach (KeyValuePair<string, object> userColumn in result[0].UserColumns)
        {
          SAPbouiCOM.Column column = null;

          //  There is also additional check since column name is 10 characters length
          if (userColumn.Key.Length > 10)
          {
            // Example: for the 12-character keys "U_AbcdefghX1" and "U_AbcdefghX2", the first
            // takes column "U_Abcdefgh" and the second, finding that id bound, takes "AbcdefghX2".
            string extendedColumnId = userColumn.Key.Substring(0, 10);

            //  Checks if not somebody already bound to extendedColumnId
            if (!UserColumnBindingIds.Keys.Contains(extendedColumnId))
              //  If not bound, just get the column the way it should be
              column = columns.Item(extendedColumnId);
            else
              //  If bound, get the last 10 letters of the column name
              column = columns.Item(userColumn.Key.Substring(userColumn.Key.Length - 10));
          } else
            column = columns.Item(userColumn.Key);

          // Dictionary.Add throws ArgumentException when the same column UniqueID is reached
          // twice.
          UserColumnBindingIds.Add(column.UniqueID, userColumn.Key);

          SAPbouiCOM.DataBind dataBind = column.DataBind;

          try
          {
            dataBind.Bind("Data", userColumn.Key);
          }
          finally
          {
            Memory.ReleaseComObject(dataBind);
            Memory.ReleaseComObject(column);
          }
        }

        // This runs after the binding, so the user columns show their values when the matrix
        // loads.
        matrix.LoadFromDataSourceEx(false);

        return result;
      }
      finally
      {
        Memory.ReleaseComObject(rows);
        Memory.ReleaseComObject(datatable);
        Memory.ReleaseComObject(datatables);
        Memory.ReleaseComObject(datasource);
        Memory.ReleaseComObject(matrix);
        Memory.ReleaseComObject(item);
        Memory.ReleaseComObject(items);
      }
    }

    /// <summary>
    /// Builds the rows for this test line and type from the document, numbered from 1, and always
    /// appends one default row. SaveData deletes lines with this same filter before writing the new
    /// ones.
    /// </summary>
    private List<TestResultRow> GetQualityControlTestData()
    {
      int i = 0;
      var result = new List<TestResultRow>(1);

      var qualityControlTestMultipleTestResults = ExchangeData.Udo.MultipleTestResults.Where(x => x.U_TestLineNo == ExchangeData.TestLineNo && x.U_TestType == ExchangeData.TestType);
      if (qualityControlTestMultipleTestResults != null)
      {
        foreach (var x in qualityControlTestMultipleTestResults)
        {
          i++;
          var testResultRow = new TestResultRow
          {
            RowNo = i,
            TestedValue = x.U_TestedValue,
            TestedReferenceCode = x.U_TestedRefCode,
            TestedReferenceName = GetReferenceName(x.U_TestedRefCode),
            Date = x.U_Date,
            Time = x.U_Time,
            InspectorCode = x.U_InsCode
          };

          // The field names come from the collection, but each value is read from the line itself.
          foreach(string col in ExchangeData.Udo.MultipleTestResults.UDFItems.getUDFNames())
          {
            CylaLia.ProcessForce.API.Core.IUDFItem item = x.UDFItems.Item(col);
            testResultRow.UserColumns.Add(item.Name, item.Value);
          }

          result.Add(testResultRow);
        }
      }

      // The default row's number follows the last stored row, so with 3 stored rows it gets 4.
      i++;

      //  Add default row
      var defaultTestResultRow = new TestResultRow
      {
        RowNo = i,
        TestedValue = 0.00,
        TestedReferenceCode = "",
        TestedReferenceName = "",
        Date = ConnectionHolder.GetCompanyDate(),
        Time = ConnectionHolder.GetCompanyDateTime(),
        InspectorCode = ""
      };

      // Its user field values come from the collection's own UDFItems rather than from a stored
      // line.
      foreach (string col in ExchangeData.Udo.MultipleTestResults.UDFItems.getUDFNames())
      {
        CylaLia.ProcessForce.API.Core.IUDFItem item = ExchangeData.Udo.MultipleTestResults.UDFItems.Item(col);
        defaultTestResultRow.UserColumns.Add(item.Name, item.Value);
      }

      result.Add(defaultTestResultRow);

      return result;
    }

    /// <summary>
    /// Returns the U_WordName of the word whose U_WordCode matches, or "" when no record matches.
    /// The result set is disposed by the using block.
    /// </summary>
    private string GetReferenceName(object testedReferenceCode)
    {
      var query = new QueryManager()
      {
        SimpleTableName = "@DORBEFEN_OWRD",
      };

      query.SetSimpleResultFields(new string[] {"U_WordName"});
      query.SetSimpleWhereFields(new string[] {"U_WordCode"});

      using (var result = query.ExecuteSimpleParameters("", new[] {testedReferenceCode}))
      {
        if (result.RecordCount == 0)
          return "";

        return result.Fields.Item("U_WordName").Value;
      }
    }

    /// <summary>
    /// The translation key depends on the test type and the mode. Reference mode shows the expected
    /// code, and value mode shows the expression text. For test types other than "T" and "I" the
    /// caption is left unchanged.
    /// </summary>
    private void SetTitle()
    {
      SAPbouiCOM.Items items = Form.Items;

      SAPbouiCOM.Item item = items.Item("TitleLbl");
      SAPbouiCOM.StaticText titleLabel = item.Specific as SAPbouiCOM.StaticText;

      try
      {
        if (ExchangeData.TestType == "T")
        {
          if (!string.IsNullOrEmpty(ExchangeData.ReferenceCode))
            titleLabel.Caption = Translation.GetTranslatedMessage("MultipleTestResultsTitleTestPropertyWithReferenceCode", ExchangeData.PropertyCode, ExchangeData.PropertyName, ExchangeData.ReferenceCode);
          else
            titleLabel.Caption = Translation.GetTranslatedMessage("MultipleTestResultsTitleTestProperty", ExchangeData.PropertyCode, ExchangeData.PropertyName, GetExpressionInformation());
        }
        else if (ExchangeData.TestType == "I")
        {
          if (!string.IsNullOrEmpty(ExchangeData.ReferenceCode))
            titleLabel.Caption = Translation.GetTranslatedMessage("MultipleTestResultsTitleItemPropertyWithReferenceCode", ExchangeData.PropertyCode, ExchangeData.PropertyName, ExchangeData.ReferenceCode);
          else
            titleLabel.Caption = Translation.GetTranslatedMessage("MultipleTestResultsTitleItemProperty", ExchangeData.PropertyCode, ExchangeData.PropertyName, GetExpressionInformation());
        }
      }
      finally
      {
        Memory.ReleaseComObject(titleLabel);
        Memory.ReleaseComObject(item);
        Memory.ReleaseComObject(items);
      }
    }

    private string GetExpressionInformation()
    {
      // The numbers use the invariant culture, like the user data sources. Only Between shows
      // valueTo, and any other expression value gives "".
      string valueFrom = ExchangeData.RangeValueFrom.ToString(CultureInfo.InvariantCulture);
      string valueTo = ExchangeData.RangeValueTo.ToString(CultureInfo.InvariantCulture);

      switch (ExchangeData.Expression)
      {
        case ConditionType.ctBetween:
          return (Translation.GetTranslatedMessage("MultipleTestResultsTitleExpressionBetween", valueFrom, valueTo, ExchangeData.UnitOfMeasure));
        case ConditionType.ctEqual:
          return (Translation.GetTranslatedMessage("MultipleTestResultsTitleExpressionEqual", valueFrom, ExchangeData.UnitOfMeasure));
        case ConditionType.ctNotEqual:
          return (Translation.GetTranslatedMessage("MultipleTestResultsTitleExpressionNotEqual", valueFrom, ExchangeData.UnitOfMeasure));
        case ConditionType.ctGreaterThan:
          return (Translation.GetTranslatedMessage("MultipleTestResultsTitleExpressionGreaterThan", valueFrom, ExchangeData.UnitOfMeasure));
        case ConditionType.ctGreaterThanOrEqual:
          return (Translation.GetTranslatedMessage("MultipleTestResultsTitleExpressionGreaterThanOrEqual", valueFrom, ExchangeData.UnitOfMeasure));
        case ConditionType.ctLessThan:
          return (Translation.GetTranslatedMessage("MultipleTestResultsTitleExpressionLessThan", valueFrom, ExchangeData.UnitOfMeasure));
        case ConditionType.ctLessThanOrEqual:
          return (Translation.GetTranslatedMessage("MultipleTestResultsTitleExpressionLessThanOrEqual", valueFrom, ExchangeData.UnitOfMeasure));
      }

      return "";
    }

    /// <summary>
    /// Judges a value from a two-letter expression code, using the same comparisons as the switch
    /// in ColorRows, with valueFrom as the bound. Example: "LT" with valueFrom 10 passes a value of
    /// 8 because 10 &gt; 8. An unknown code returns false.
    /// </summary>
    internal bool IsPassed(string expression, double valueFrom, double valueTo, double value)
    {
      if (expression == "BT")
        if (valueFrom <= value && value <= valueTo)
          return true;
        else
          return false;

      if (expression == "EQ")
        if (valueFrom == value)
          return true;
        else
          return false;

      if (expression == "NE")
        if (valueFrom != value)
          return true;
        else
          return false;

      if (expression == "GT")
        if (valueFrom < value)
          return true;
        else
          return false;

      if (expression == "GE")
        if (valueFrom <= value)
          return true;
        else
          return false;

      if (expression == "LT")
        if (valueFrom > value)
          return true;
        else
          return false;

      if (expression == "LE")
        if (valueFrom >= value)
          return true;
        else
          return false;

      return false;
    }

    /// <summary>
    /// Picks what SaveData should write: an empty string, a reference code, or an average in the
    /// invariant culture.
    /// </summary>
    internal string DetermineDataToTransfer(SAPbouiCOM.Form form, Statistics statistics)
    {
      SAPbouiCOM.DataSource datasource = form.DataSources;
      SAPbouiCOM.UserDataSources userDataSources = datasource.UserDataSources;
      // Value mode reads the "TransferV" source and reference mode reads "Transfer".
      SAPbouiCOM.UserDataSource transferDataSource = string.IsNullOrEmpty(ExchangeData.ReferenceCode) ? userDataSources.Item("TransferV"): userDataSources.Item("Transfer");

      string result;

      try
      {
        if(transferDataSource.ValueEx != "Y")
        {
          // When transfer is not ticked, both value tests and reference tests return "", so
          // SaveData leaves the matching property line untouched.
          result = "";
        }
        else if (!string.IsNullOrEmpty(ExchangeData.ReferenceCode))
        {
          // Example: 3 passes out of 4 is 75 %, above 50, so the expected code is returned. 2 out
          // of 4 is exactly 50 and falls through. A Total of 0 makes 0.0/0.0 NaN, every comparison
          // fails, and the result is "".
          if (((double) statistics.Passed/(double) statistics.Total*100) > 50)
          {
            result = ExchangeData.ReferenceCode;
          }
          else
          {
            if (((double) statistics.Failed/(double) statistics.Total*100) > 50)
            {
              // The rows are read again through GetData, and every code other than the expected
              // one is tallied, with empty codes tallied under the empty key.
              var data = GetData(form);

              Dictionary<string, int> allReferenceCodes = new Dictionary<string, int>(1);

              foreach (TestResultRow row in data)
              {
                if (row.TestedReferenceCode != ExchangeData.ReferenceCode)
                {
                  if (allReferenceCodes.ContainsKey(row.TestedReferenceCode))
                    allReferenceCodes[row.TestedReferenceCode] += 1;
                  else
                    allReferenceCodes.Add(row.TestedReferenceCode, 1);
                }
              }

              // On a tie, the first entry found by enumerating the dictionary wins. With no other
              // codes, FirstOrDefault gives a default pair whose Key is null, and SaveData treats
              // null like an empty code.
              int max = 0;
              foreach (var referenceCode in allReferenceCodes.Keys)
              {
                var number = allReferenceCodes[referenceCode];
                if (number > max)
                  max = number;
              }

              var element = allReferenceCodes.Where(x => x.Value == max).FirstOrDefault();
              result = element.Key;
            }
            else
            {
              result = "";
            }
          }
        }
        else
        {
          // The average covers every kept row, whether it passed or failed. Example: 1.5 and 2.5
          // give "2". With no rows the result is "0", which SaveData still writes as the value 0.
          var data = GetData(form);

          // if there is no results data 
          if (data.Count == 0)
          {
            result = "0";
          }
          else
          {
              double sum = 0;
              int count = 0;

              foreach (var result1 in data)
              {
                  sum += result1.TestedValue;
                  count++;
              }

              double averageValue = sum / count;

              result = averageValue.ToString(CultureInfo.InvariantCulture);
          }
        }
      }
      finally
      {
        Memory.ReleaseComObject(transferDataSource);
        Memory.ReleaseComObject(userDataSources);
        Memory.ReleaseComObject(datasource);
      }

      return result;
    }
  }
}

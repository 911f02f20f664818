/*
 * Recalculates the result status of one line in a quality control test's test-result or
 * item-property matrix, and builds choose-from-list conditions that limit reference codes to those
 * defined for a line's test property. Each status method rebuilds the test document from the form,
 * updates the chosen line, recolours that matrix row and writes the document back while the form
 * is frozen. The condition builder asks the query layer for the property's reference codes and
 * chains them with OR.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using Condition = SAPbouiCOM.Condition;
using Conditions = SAPbouiCOM.Conditions;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
  internal partial class QualityControlTestTools
  {

    internal static void SetTestPropertiesLineResultStatus(SAPbouiCOM.Form form, int rowNumber)
    {
      IQualityControlTest2 oQualityControlTest = null;
      try
      {
        // Freezing holds redraws while the form is read and rewritten; the finally block unfreezes
        // it even when loading or writing throws.
        form.Freeze(true);
        oQualityControlTest = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityControlTest) as IQualityControlTest2;
        oQualityControlTest.LoadFromForm(form);
        if (rowNumber >= 1 && rowNumber <= oQualityControlTest.TestResults.Count)
        {
          oQualityControlTest.TestResults.SetCurrentLine((rowNumber - 1));
          (oQualityControlTest.TestResults as QualityControlTest2TestResults).SetResultStatus();
          // The colour is taken from the already updated document before it is written back to the
          // form.
          FormTools.SetFontColorInMatrix(form, oQualityControlTest, FormTools.QCMatrixKind.TestResult, rowNumber);
          oQualityControlTest.LoadToForm(form);
        }
      }
      finally
      {
        form.Freeze(false);
      }
    }

    internal static void SetItemPropertiesLineResultStatus(SAPbouiCOM.Form form, int rowNumber)
    {
      IQualityControlTest2 oQualityControlTest = null;
      try
      {
        form.Freeze(true);
        oQualityControlTest = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityControlTest) as IQualityControlTest2;
        oQualityControlTest.LoadFromForm(form);
        // Bounded by the item-property count, not the test-result count, since this matrix has its
        // own lines.
        if (rowNumber >= 1 && rowNumber <= oQualityControlTest.ItemProperties.Count)
        {
          oQualityControlTest.ItemProperties.SetCurrentLine((rowNumber - 1));
          (oQualityControlTest.ItemProperties as QualityControlTest2ItemProperties).SetResultStatus();
          FormTools.SetFontColorInMatrix(form, oQualityControlTest, FormTools.QCMatrixKind.ItemProperty, rowNumber);
          oQualityControlTest.LoadToForm(form);
        }
      }
      finally
      {
        form.Freeze(false);
      }
    }

    /// <summary>
    /// Returns the 0-based position of the column whose UniqueID matches, or -1 if none does; every
    /// Column, including the matched one, and the Columns collection are released in finally
    /// blocks.
    /// </summary>
    private static int GetColumnIdx(Matrix mtx, string columnUid)
    {
      Columns columns = mtx.Columns;
      try
      {
        for (int idx = 0; idx < columns.Count; idx++)
        {
          Column column = columns.Item(idx);
          try
          {
            if (column.UniqueID == columnUid)
              return idx;
          }
          finally
          {
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column);
          }
        }
      }
      finally
      {
        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
      }
      return -1;
    }

    internal static SAPbouiCOM.Conditions GetTestPropertyReferenceCodeConditions(SAPbouiCOM.Form form, int rowNo)
    {
      try
      {
        IQualityControlTest2 qualityControlTest = (IQualityControlTest2)API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QualityControlTest);
        qualityControlTest.LoadFromForm(form);
        // rowNo reaches SetCurrentLine unchanged, so callers pass the 0-based line index rather
        // than the matrix row.
        qualityControlTest.TestResults.SetCurrentLine(rowNo);
        // A line without a property code gets an empty Conditions collection.
        if (string.IsNullOrEmpty(qualityControlTest.TestResults.U_PrpCode))
          return new Conditions();
        List<string> testPropertyReferenceCodes = QualityControlTestTools.GetTestPropertyReferenceCodes(qualityControlTest.TestResults.U_PrpCode);
        if (testPropertyReferenceCodes.Count == 0)
          return new Conditions();
        Conditions conditions1 = new Conditions();
        // For codes A, B, C the first condition opens two brackets and the last closes two, giving
        // ((U_WordCode=A) OR (U_WordCode=B) OR (U_WordCode=C)); only the last has no OR
        // relationship.
        for (int index = 0; index < testPropertyReferenceCodes.Count; ++index)
        {
          Condition condition1 = conditions1.Add();
          condition1.BracketOpenNum = 1;
          if (index == 0)
            ++condition1.BracketOpenNum;
          condition1.Alias = "U_WordCode";
          condition1.Operation = BoConditionOperation.co_EQUAL;
          condition1.CondVal = testPropertyReferenceCodes[index];
          condition1.BracketCloseNum = 1;
          if (index == testPropertyReferenceCodes.Count - 1)
            ++condition1.BracketCloseNum;
          else
            condition1.Relationship = BoConditionRelationship.cr_OR;
        }
        return conditions1;
      }
      catch (System.Exception ex)
      {
        // Any failure is rethrown with the original as the inner exception.
        throw new System.Exception("Creation of CFL conditions for Reference Codes has failed.", ex);
      }
    }

    internal static List<string> GetTestPropertyReferenceCodes(
      string prpCode)
    {
      CTRecordset queryResult = null;
      try
      {
        queryResult = new QualityControlBaseQueries().GetTestPropertyReferenceCodes("", prpCode);
        int recordCount = queryResult.RecordCount;
        if (recordCount == 0)
          return new List<string>();
        List<string> stringList = new List<string>();
        for (int index = 0; index < recordCount; ++index)
        {
          stringList.Add(queryResult.Fields.Item("U_WordCode").Value);
          // The cursor advances after each read, and the loop runs exactly RecordCount times.
          queryResult.MoveNext();
        }
        return stringList;
      }
      catch
      {
        // Query failures are swallowed and look to callers like a property with no reference
        // codes.
        return new List<string>();
      }
      finally
      {
        // The null-conditional covers a failure before the recordset was assigned.
        queryResult?.Dispose();
      }
    }
  }
}

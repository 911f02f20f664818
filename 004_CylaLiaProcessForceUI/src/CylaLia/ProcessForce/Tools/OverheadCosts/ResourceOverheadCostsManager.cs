/*
 * Lets a user view and edit the overhead costs of one resource costing document through a separate
 * matrix form, for a single resource time type, overhead type and subtype. Display builds the row
 * list from the overhead types in @DORBEFEN_OOHT and the matching rows already on the open parent
 * form, fills the "Data" table of the edit form, and stores the parent form id, costing code and
 * the three selection keys as user data sources on that form. UpdateResourceCostingForm later
 * works only from the edit form: it checks those stored keys against the parent form, reads the
 * matrix back, and adds or updates overhead rows on the parent document. It then writes the rows'
 * total into the matching cost line, loads the document back into the parent form and closes the
 * edit form. The converter pairs define the string codes shared by the stored keys, the data table
 * columns and the cost lines.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using Form = SAPbouiCOM.Form;
using UIUDOBean = CylaLia.ProcessForce.API.Core.UIUDOBean;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.Tools.OverheadCosts
{
  /// <summary>
  /// An instance serves only the Display side; the update side is static and rebuilds everything it
  /// needs from the edit form passed to it.
  /// </summary>
  internal class ResourceOverheadCostsManager
  {
    public string ResourceCostingFormId { get; private set; }
    public string ResourceCostingCode { get; private set; }
    public ResourceTimeType ResourceTimeType { get; private set; }
    public OverheadType Type { get; private set; }
    public OverheadSubtype Subtype { get; private set; }
    /// <summary>
    /// All overhead types of both kinds known to the system; ResourceCostingOverheadCosts holds the
    /// rows that will be shown, already narrowed to this instance's time type, type and subtype.
    /// </summary>
    public List<ResourceOverheadCostDefinition> OverheadCosts { get; private set; }
    public List<ResourceOverheadCostDefinition> ResourceCostingOverheadCosts { get; private set; }

    public ResourceOverheadCostsManager(string formId, ResourceOverheadCostsSelectionData data)
    {
      this.ResourceCostingFormId = formId;
      this.ResourceCostingCode = data.ResourceCostingCode;
      this.ResourceTimeType = data.ResourceTimeType;
      this.Type = data.Type;
      this.Subtype = data.Subtype;
      this.OverheadCosts = new List<ResourceOverheadCostDefinition>(1);
      this.ResourceCostingOverheadCosts = new List<ResourceOverheadCostDefinition>(1);
    }

    /// <summary>
    /// Rebuilds OverheadCosts from scratch, so calling it twice does not duplicate entries; rows
    /// whose U_Type is neither "F" nor "V" are skipped.
    /// </summary>
    private void InitializeOverheadCosts()
    {
      this.OverheadCosts.Clear();
      QueryManager query = new QueryManager();
      query.SimpleTableName = "@DORBEFEN_OOHT";
      query.SetSimpleResultFields(new string[3] { "Code", "Name", "U_Type" });
      using (CTRecordset rsCostTypes = query.ExecuteSimpleParameters(""))
      {
        int count = rsCostTypes.RecordCount;
        if (count == 0)
          return;

        for (int i = 0; i < count; i++)
        {
          dynamic type = rsCostTypes.Fields.Item("U_Type").Value;
          if (type == "F")
          {
            this.OverheadCosts.Add(new ResourceOverheadCostDefinition(rsCostTypes.Fields.Item("Code").Value, rsCostTypes.Fields.Item("Name").Value, OverheadType.Fixed));
          }
          else if (type == "V")
          {
            this.OverheadCosts.Add(new ResourceOverheadCostDefinition(rsCostTypes.Fields.Item("Code").Value, rsCostTypes.Fields.Item("Name").Value, OverheadType.Variable));
          }
          // MoveNext runs for every record, kept or skipped; without it the loop would read the
          // first record count times.
          rsCostTypes.MoveNext();
        }
      }
    }

    /// <summary>
    /// Loads the parent form into a document object and keeps only filled overhead rows that match
    /// all three selection keys, copying their stored values.
    /// </summary>
    private void InitializeResourceCostingOverheadCosts()
    {
      this.ResourceCostingOverheadCosts.Clear();
      Form resourceCostingForm = ConnectionHolder.Application.Forms.Item(this.ResourceCostingFormId);
      try
      {
        IResourceCosting document = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ResourceCosting) as IResourceCosting;
        document.LoadFromForm(resourceCostingForm);
        // The row count is read once, before the scan begins.
        for (int i = document.OverheadCosts.Count, j = 0; j < i; j++)
        {
          document.OverheadCosts.SetCurrentLine(j);
          if (document.OverheadCosts.DS_IsRowFilled && document.OverheadCosts.U_ResourceTimeType == this.ResourceTimeType && document.OverheadCosts.U_OverheadType == this.Type && document.OverheadCosts.U_OverheadSubtype == this.Subtype)
          {
            this.ResourceCostingOverheadCosts.Add(new ResourceOverheadCostDefinition(document.OverheadCosts.U_OverheadTypeCode, document.OverheadCosts.U_OverheadTypeName, document.OverheadCosts.U_OverheadType, document.OverheadCosts.U_OverheadSubtype, document.OverheadCosts.U_Value));
          }
        }
        // Leaves the document's current line on its last row after the scan.
        document.OverheadCosts.SetCurrentLine(document.OverheadCosts.Count - 1);
      }
      finally
      {
        // Only the form is released here; if the form lookup itself throws, it happens before the
        // try and nothing is released.
        Memory.ReleaseComObject(resourceCostingForm);
      }
    }

    /// <summary>
    /// Turns a one-letter type code into the enum; any other text, including an empty string,
    /// becomes Unknown, which Validate treats as invalid.
    /// </summary>
    private static OverheadType ConvertType(string type)
    {
      if (type == "F")
      {
        return OverheadType.Fixed;
      }
      else if (type == "V")
      {
        return OverheadType.Variable;
      }

      return OverheadType.Unknown;
    }

    /// <summary>
    /// Inverse of the string overload; Unknown becomes "U", which maps back to Unknown, so the
    /// round trip holds for all three values.
    /// </summary>
    private static string ConvertType(OverheadType type)
    {
      if (type == OverheadType.Fixed)
      {
        return "F";
      }
      else if (type == OverheadType.Variable)
      {
        return "V";
      }

      return "U";
    }

    /// <summary>
    /// Six subtype codes are recognised, for example "FO" gives FixedGoods, and
    /// ConvertSubtype(FixedGoods) gives "FO" again; anything else is Unknown.
    /// </summary>
    private static OverheadSubtype ConvertSubtype(string subtype)
    {
      if (subtype == "F")
      {
        return OverheadSubtype.FixedResult;
      }
      else if (subtype == "FO")
      {
        return OverheadSubtype.FixedGoods;
      }
      else if (subtype == "V")
      {
        return OverheadSubtype.VariableResult;
      }
      else if (subtype == "VO")
      {
        return OverheadSubtype.VariableGoods;
      }
      else if (subtype == "FP")
      {
        return OverheadSubtype.FixedPrct;
      }
      else if (subtype == "VP")
      {
        return OverheadSubtype.VariablePrct;
      }

      return OverheadSubtype.Unknown;
    }

    private static string ConvertSubtype(OverheadSubtype subtype)
    {
      if (subtype == OverheadSubtype.FixedResult)
      {
        return "F";
      }
      else if (subtype == OverheadSubtype.FixedGoods)
      {
        return "FO";
      }
      else if (subtype == OverheadSubtype.VariableResult)
      {
        return "V";
      }
      else if (subtype == OverheadSubtype.VariableGoods)
      {
        return "VO";
      }
      else if (subtype == OverheadSubtype.FixedPrct)
      {
        return "FP";
      }
      else if (subtype == OverheadSubtype.VariablePrct)
      {
        return "VP";
      }

      return "U";
    }

    /// <summary>
    /// Time type codes as stored in the edit form's "RscTime" field; ConvertTimeType(string)
    /// reverses them.
    /// </summary>
    private static string ConvertTimeType(ResourceTimeType type)
    {
      if (type == ResourceTimeType.Queue)
      {
        return "QUEUE";
      }
      if (type == ResourceTimeType.Setup)
      {
        return "SETUP";
      }
      if (type == ResourceTimeType.Run)
      {
        return "RUN";
      }
      if (type == ResourceTimeType.StockTooling)
      {
        return "STOCK";
      }

      return "UNKWN";
    }

    /// <summary>
    /// Two-letter form of the time type, compared against Costs.U_CostType when the totals are
    /// written; Unknown yields an empty string.
    /// </summary>
    private static string ConvertTimeTypeToCostsRepresentation(ResourceTimeType type)
    {
      if (type == ResourceTimeType.Queue)
      {
        return "QT";
      }
      if (type == ResourceTimeType.Setup)
      {
        return "ST";
      }
      if (type == ResourceTimeType.Run)
      {
        return "RT";
      }
      if (type == ResourceTimeType.StockTooling)
      {
        return "TT";
      }

      return "";
    }

    private static ResourceTimeType ConvertTimeType(string type)
    {
      if (type == "QUEUE")
      {
        return ResourceTimeType.Queue;
      }
      if (type == "SETUP")
      {
        return ResourceTimeType.Setup;
      }
      if (type == "RUN")
      {
        return ResourceTimeType.Run;
      }
      if (type == "STOCK")
      {
        return ResourceTimeType.StockTooling;
      }

      return ResourceTimeType.Unknown;
    }

    /// <summary>
    /// Public reverse of ConvertTimeTypeToCostsRepresentation; unrecognised codes give Unknown.
    /// </summary>
    public static ResourceTimeType ConvertCostsTimeTypeRepresentation(string type)
    {
      if (type == "QT")
      {
        return ResourceTimeType.Queue;
      }
      if (type == "ST")
      {
        return ResourceTimeType.Setup;
      }
      if (type == "RT")
      {
        return ResourceTimeType.Run;
      }
      if (type == "TT")
      {
        return ResourceTimeType.StockTooling;
      }

      return ResourceTimeType.Unknown;
    }

    /// <summary>
    /// Fills both lists and merges them so the edit form lists every system overhead type of
    /// this.Type exactly once. Example: types A(F), B(F) and C(V) exist, Type is Fixed and the
    /// document has A at 12; the result is A at 12 and B at 0.
    /// </summary>
    private void Initialize()
    {
      InitializeOverheadCosts();
      if (this.OverheadCosts.Count == 0)
      {
        // Fails before any form is opened when no overhead types of either kind exist.
        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_ThereAreNoOverheadTypesDefinedInSystemError"));
      }

      InitializeResourceCostingOverheadCosts();
      if (this.ResourceCostingOverheadCosts.Count == 0)
      {
        // The document has no matching rows yet, so each system type of the requested kind is
        // offered as a new zero-valued row.
        IEnumerable<ResourceOverheadCostDefinition> costs = this.OverheadCosts.Where(x => x.Type == this.Type);
        if (costs == null || costs.Count() == 0)
        {
          // An empty match is only an error for Fixed or Variable; for any other Type nothing is
          // thrown and no rows are added.
          if (this.Type == OverheadType.Fixed)
          {
            throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_ThereAreNoFixedOverheadTypesDefinedError"));
          }
          else if (this.Type == OverheadType.Variable)
          {
            throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_ThereAreNoVariableOverheadTypesDefinedError"));
          }
        }
        foreach (ResourceOverheadCostDefinition cost in costs)
        {
          // New rows take this.Subtype, because system types carry only Fixed or Variable and no
          // subtype.
          this.ResourceCostingOverheadCosts.Add(new ResourceOverheadCostDefinition(cost.Code, cost.Name, cost.Type, this.Subtype, 0));
        }
      }
      else
      {
        IEnumerable<ResourceOverheadCostDefinition> costs = this.OverheadCosts.Where(x => x.Type == this.Type);
        if (costs != null)
        {
          foreach (ResourceOverheadCostDefinition cost in costs)
          {
            // Matches on Code only; rows already on the document keep their stored values, and
            // only missing types are appended as zero-valued rows.
            ResourceOverheadCostDefinition rCost = this.ResourceCostingOverheadCosts.Where(x => x.Code == cost.Code).FirstOrDefault();
            if (rCost == null)
            {
              this.ResourceCostingOverheadCosts.Add(new ResourceOverheadCostDefinition(cost.Code, cost.Name, cost.Type, this.Subtype, 0));
            }
          }
        }
      }
    }

    /// <summary>
    /// Initialize runs first, so its exceptions reach the caller before the edit form is loaded.
    /// </summary>
    public void Display()
    {
      Initialize();
      Form form = FormDispatcher.Dispatch("RCTOvrCst").LoadForm();
      DataSource data = form.DataSources;
      DataTables dataTables = data.DataTables;
      DataTable dataTable = dataTables.Item("Data");
      DataRows rows = dataTable.Rows;
      UserDataSources userDataSources = data.UserDataSources;
      UserDataSource parentFormId = userDataSources.Item("ParentForm");
      UserDataSource resourceCostingId = userDataSources.Item("RscCostId");
      UserDataSource resourceTime = userDataSources.Item("RscTime");
      UserDataSource type = userDataSources.Item("Type");
      UserDataSource subtype = userDataSources.Item("Subtype");
      Items items = form.Items;
      Item item = items.Item("DataMtx");
      Matrix matrix = item.Specific as Matrix;
      try
      {
        // Freezing stops the form from redrawing on each data table write; the finally block
        // unfreezes it even when a write throws.
        form.Freeze(true);
        parentFormId.ValueEx = this.ResourceCostingFormId;
        resourceCostingId.ValueEx = this.ResourceCostingCode;
        resourceTime.ValueEx = ConvertTimeType(this.ResourceTimeType);
        type.ValueEx = ConvertType(this.Type);
        subtype.ValueEx = ConvertSubtype(this.Subtype);
        foreach (ResourceOverheadCostDefinition cost in this.ResourceCostingOverheadCosts)
        {
          rows.Add();
          // New rows are appended at the end, so the index is Count - 1; RowNo is one-based, so
          // the first row gets index 0 and RowNo 1.
          int i = rows.Count - 1;
          dataTable.SetValue("RowNo", i, i + 1);
          dataTable.SetValue("Code", i, cost.Code);
          dataTable.SetValue("Name", i, cost.Name);
          dataTable.SetValue("Type", i, ConvertType(cost.Type));
          // The subtype column always carries this instance's subtype, so every row round-trips
          // with the same subtype code.
          dataTable.SetValue("Subtype", i, ConvertSubtype(this.Subtype));
          dataTable.SetValue("Value", i, cost.Value);
        }
        // Copies the filled data table into the matrix; without it the rows exist only in the data
        // table.
        matrix.LoadFromDataSourceEx();
      }
      finally
      {
        // All UI COM objects taken above are released here in roughly reverse order of
        // acquisition.
        form.Freeze(false);
        Memory.ReleaseComObject(matrix);
        Memory.ReleaseComObject(item);
        Memory.ReleaseComObject(items);

        Memory.ReleaseComObject(subtype);
        Memory.ReleaseComObject(type);
        Memory.ReleaseComObject(resourceTime);
        Memory.ReleaseComObject(resourceCostingId);
        Memory.ReleaseComObject(parentFormId);
        Memory.ReleaseComObject(userDataSources);

        Memory.ReleaseComObject(rows);
        Memory.ReleaseComObject(dataTable);
        Memory.ReleaseComObject(dataTables);
        Memory.ReleaseComObject(data);
        Memory.ReleaseComObject(form);
      }
    }

    /// <summary>
    /// Checks in order that the form is the overhead edit form, the parent form id is set and that
    /// form is still open, and the stored code, type, subtype and time type are valid. It finally
    /// checks that the parent form still holds the same costing code. Each failure throws with a
    /// translated message.
    /// </summary>
    private static void Validate(Form form)
    {
      if (form.TypeEx != "DORBEFEN_RCTOverCst")
      {
        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_InvalidFormError"));
      }

      string resourceCostingFormId = GetParentFormId(form);
      if (string.IsNullOrEmpty(resourceCostingFormId))
      {
        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_InvalidResourceCostingFormError"));
      }
      try
      {
        // The lookup throws when no form with that id is open; the catch turns any such failure
        // into the closed-form message.
        Form _ = ConnectionHolder.Application.Forms.Item(resourceCostingFormId);
        Memory.ReleaseComObject(_);
      }
      catch
      {
        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_ResourceCostingFormIsClosedError"));
      }

      string code = GetResourceCostingCode(form);
      if (string.IsNullOrEmpty(code))
      {
        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_ResourceCostingCodeIsInvalidError"));
      }

      string type = GetType(form);
      if (string.IsNullOrEmpty(type) || ConvertType(type) == OverheadType.Unknown)
      {
        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_TypeIsInvalidError"));
      }
      string subtype = GetSubtype(form);
      if (String.IsNullOrEmpty(subtype) || ConvertSubtype(subtype) == OverheadSubtype.Unknown)
      {
        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_SubtypeIsInvalidError"));
      }

      if (GetResourceTimeType(form) == ResourceTimeType.Unknown)
      {
        throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_ResourceTimeTypeIsInvalidError"));
      }

      // Catches the case where the parent form is still open but now shows a different resource
      // costing record than the one the edit form was opened for.
      Form resourceCostingForm = ConnectionHolder.Application.Forms.Item(resourceCostingFormId);
      try
      {
        IResourceCosting document = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ResourceCosting) as IResourceCosting;
        document.LoadFromForm(resourceCostingForm);
        if (document.Code != code)
        {
          throw new Exception(Translation.GetTranslatedMessage("DORBEFEN_OverheadCosts_ResourceCostingDataOnTheFormIsDifferentError"));
        }
      }
      finally
      {
        Memory.ReleaseComObject(resourceCostingForm);
      }
    }

    /// <summary>
    /// Validation failures go to the status bar and leave both forms unchanged. An empty matrix
    /// also returns early and leaves the edit form open.
    /// </summary>
    public static void UpdateResourceCostingForm(Form form)
    {
      try
      {
        Validate(form);
      }
      catch (Exception ex)
      {
        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
        return;
      }
      List<ResourceOverheadCostDefinition> costs = GetOverheadCosts(form);
      if (costs.Count() == 0)
      {
        return;
      }

      Form resourceCostingForm = ConnectionHolder.Application.Forms.Item(GetParentFormId(form));
      try
      {
        IResourceCosting document = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ResourceCosting) as IResourceCosting;
        document.LoadFromForm(resourceCostingForm);
        ResourceTimeType resourceTimeType = GetResourceTimeType(form);
        // Positions on the last overhead line and appends one, so that new rows below are always
        // written into that trailing line before another Add follows.
        document.OverheadCosts.SetCurrentLine(document.OverheadCosts.Count - 1);
        document.OverheadCosts.Add();
        foreach (ResourceOverheadCostDefinition cost in costs)
        {
          // Looks for an existing row with the same time type, code, type and subtype; if none is
          // found, the cost is written as a new row.
          IResourceCostingOverheadCosts row = document.OverheadCosts.Where(x => x.U_ResourceTimeType == resourceTimeType && x.U_OverheadTypeCode == cost.Code && x.U_OverheadType == cost.Type && x.U_OverheadSubtype == cost.Subtype).FirstOrDefault();
          if (row == null || row.Count() == 0)
          {
            document.OverheadCosts.SetCurrentLine(document.OverheadCosts.Count - 1);
            document.OverheadCosts.U_ResourceTimeType = resourceTimeType;
            document.OverheadCosts.U_OverheadTypeCode = cost.Code;
            document.OverheadCosts.U_OverheadTypeName = cost.Name;
            document.OverheadCosts.U_OverheadType = cost.Type;
            document.OverheadCosts.U_OverheadSubtype = cost.Subtype;
            document.OverheadCosts.U_Value = cost.Value;
            document.OverheadCosts.Add();
          }
          else
          {
            // The LINQ lookup does not move the current line, so the rows are rescanned by index
            // to position on the first match before its value is overwritten.
            int count = document.OverheadCosts.Count;
            for (int i = 0; i < count; i++)
            {
              document.OverheadCosts.SetCurrentLine(i);
              if (document.OverheadCosts.U_ResourceTimeType == resourceTimeType && document.OverheadCosts.U_OverheadTypeCode == cost.Code && document.OverheadCosts.U_OverheadType == cost.Type && document.OverheadCosts.U_OverheadSubtype == cost.Subtype)
              {
                document.OverheadCosts.U_Value = cost.Value;
                break;
              }
            }
          }
        }
        // The edit form's subtype decides which overhead total field on the cost line receives the
        // sum.
        OverheadSubtype totalsSubtype = ConvertSubtype(GetSubtype(form));
        int costsCount = document.Costs.Count;
        for (int i = 0; i < costsCount; i++)
        {
          document.Costs.SetCurrentLine(i);
          // Only the first cost line whose cost type matches the time type is updated. Example:
          // for Run, FixedResult and rows of 10.5 and 4.5, the "RT" line gets U_FixOH = 15.
          if (document.Costs.U_CostType == ConvertTimeTypeToCostsRepresentation(resourceTimeType))
          {
            if (totalsSubtype == OverheadSubtype.FixedResult)
            {
              document.Costs.U_FixOH = GetTotal(costs);
            }
            else if (totalsSubtype == OverheadSubtype.FixedGoods)
            {
              document.Costs.U_FixOHOther = GetTotal(costs);
            }
            else if (totalsSubtype == OverheadSubtype.VariableResult)
            {
              document.Costs.U_VarOH = GetTotal(costs);
            }
            else if (totalsSubtype == OverheadSubtype.VariableGoods)
            {
              document.Costs.U_VarOHOther = GetTotal(costs);
            }
            else if (totalsSubtype == OverheadSubtype.FixedPrct)
            {
              document.Costs.U_FixOHPrct = GetTotal(costs);
            }
            else if (totalsSubtype == OverheadSubtype.VariablePrct)
            {
              document.Costs.U_VarOHPrct = GetTotal(costs);
            }

            break;
          }
        }

        // The parent form is frozen while the document is loaded back into it. Outside add mode it
        // is switched to update mode, so the changes still have to be saved there. The edit form
        // is closed only after these steps succeed.
        resourceCostingForm.Freeze(true);
        document.LoadToForm(resourceCostingForm);
        if (resourceCostingForm.Mode != BoFormMode.fm_ADD_MODE)
        {
          resourceCostingForm.Mode = BoFormMode.fm_UPDATE_MODE;
        }
        form.Close();
      }
      finally
      {
        // Unfreezes the parent form even when loading throws.
        resourceCostingForm.Freeze(false);
        Memory.ReleaseComObject(resourceCostingForm);
      }
    }

    /// <summary>
    /// Sums every row's Value, zero-valued rows included.
    /// </summary>
    private static double GetTotal(List<ResourceOverheadCostDefinition> costs)
    {
      return costs.Sum(x => x.Value);
    }

    /// <summary>
    /// This getter and the ones below read the user data source fields that Display wrote; each
    /// releases its COM objects before returning.
    /// </summary>
    private static string GetParentFormId(Form form)
    {
      DataSource dataSource = form.DataSources;
      UserDataSources userDataSources = dataSource.UserDataSources;
      UserDataSource userDataSource = userDataSources.Item("ParentForm");
      try
      {
        return userDataSource.ValueEx;
      }
      finally
      {
        Memory.ReleaseComObject(userDataSource);
        Memory.ReleaseComObject(userDataSources);
        Memory.ReleaseComObject(dataSource);
      }
    }

    private static string GetResourceCostingCode(Form form)
    {
      DataSource dataSource = form.DataSources;
      UserDataSources userDataSources = dataSource.UserDataSources;
      UserDataSource userDataSource = userDataSources.Item("RscCostId");
      try
      {
        return userDataSource.ValueEx;
      }
      finally
      {
        Memory.ReleaseComObject(userDataSource);
        Memory.ReleaseComObject(userDataSources);
        Memory.ReleaseComObject(dataSource);
      }
    }

    /// <summary>
    /// Unrecognised text in "RscTime" comes back as Unknown instead of throwing.
    /// </summary>
    private static ResourceTimeType GetResourceTimeType(Form form)
    {
      DataSource dataSource = form.DataSources;
      UserDataSources userDataSources = dataSource.UserDataSources;
      UserDataSource userDataSource = userDataSources.Item("RscTime");
      try
      {
        return ConvertTimeType(userDataSource.ValueEx);
      }
      finally
      {
        Memory.ReleaseComObject(userDataSource);
        Memory.ReleaseComObject(userDataSources);
        Memory.ReleaseComObject(dataSource);
      }
    }

    private static string GetType(Form form)
    {
      DataSource dataSource = form.DataSources;
      UserDataSources userDataSources = dataSource.UserDataSources;
      UserDataSource userDataSource = userDataSources.Item("Type");
      try
      {
        return userDataSource.ValueEx;
      }
      finally
      {
        Memory.ReleaseComObject(userDataSource);
        Memory.ReleaseComObject(userDataSources);
        Memory.ReleaseComObject(dataSource);
      }
    }

    private static string GetSubtype(Form form)
    {
      DataSource dataSource = form.DataSources;
      UserDataSources userDataSources = dataSource.UserDataSources;
      UserDataSource userDataSource = userDataSources.Item("Subtype");
      try
      {
        return userDataSource.ValueEx;
      }
      finally
      {
        Memory.ReleaseComObject(userDataSource);
        Memory.ReleaseComObject(userDataSources);
        Memory.ReleaseComObject(dataSource);
      }
    }

    /// <summary>
    /// Reads the edit form's rows back into definitions, parsing codes and numbers with the
    /// converters above.
    /// </summary>
    private static List<ResourceOverheadCostDefinition> GetOverheadCosts(Form form)
    {
      DataSource dataSource = form.DataSources;
      DataTables dataTables = dataSource.DataTables;
      DataTable dataTable = dataTables.Item("Data");
      DataRows rows = dataTable.Rows;
      Items items = form.Items;
      Item item = items.Item("DataMtx");
      Matrix matrix = item.Specific as Matrix;
      try
      {
        // Pushes the user's matrix edits into the data table first; without this, the values
        // written by Display would be read.
        matrix.FlushToDataSource();
        List<ResourceOverheadCostDefinition> list = new List<ResourceOverheadCostDefinition>(1);
        int count = rows.Count;
        for (int i = 0; i < count; i++)
        {
          dynamic code = dataTable.GetValue("Code", i).ToString();
          dynamic name = dataTable.GetValue("Name", i).ToString();
          dynamic type = ConvertType(dataTable.GetValue("Type", i).ToString());
          dynamic subtype = ConvertSubtype(dataTable.GetValue("Subtype", i).ToString());
          // The value cell is read as text and parsed with DoubleConverter.
          dynamic value = DoubleConverter.Converter.Convert(dataTable.GetValue("Value", i).ToString());
          list.Add(new ResourceOverheadCostDefinition(code, name, type, subtype, value));
        }

        return list;

      }
      finally
      {
        Memory.ReleaseComObject(matrix);
        Memory.ReleaseComObject(item);
        Memory.ReleaseComObject(items);
        Memory.ReleaseComObject(rows);
        Memory.ReleaseComObject(dataTable);
        Memory.ReleaseComObject(dataTables);
        Memory.ReleaseComObject(dataSource);
      }
    }
  }
}

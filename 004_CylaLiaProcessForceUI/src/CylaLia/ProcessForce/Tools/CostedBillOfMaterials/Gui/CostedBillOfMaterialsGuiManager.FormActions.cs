/*
 * Handles user actions on the costed bill of materials form: expanding or collapsing tree rows,
 * and saving the costing. Expand-all, collapse-all and single-row collapse store the form in the
 * shared Form property and change the expansion state held by DataManager. They then run the same
 * refresh chain: reload data for the form's routing code, refill the matrix, recolor and resize
 * it, and reapply column settings. Save reads its inputs from the form's user data sources and
 * hands them to a data saver.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Settings;
using SAPbouiCOM;
using System;
using System.Globalization;
using Form = SAPbouiCOM.Form;
namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
  internal partial class CostedBillOfMaterialsGuiManager
  {
    public void CollapseAll(SAPbouiCOM.Form form)
    {

      // LoadColumnSettings is later called with no argument, so it reads this.Form; Form must be
      // set before the refresh.
      this.Form = form;
      DataManager.CollapseAll(DataManager.Data);
      // The refresh steps run in a fixed order: data is reloaded first, then the matrix is filled,
      // then colors and column settings are applied to it.
      LoadData(switchRouting: true, GetRoutingCode(Form));
      LoadDataToMatrix();
      ColorAndResizeMatrixNew(true);
      LoadColumnSettings();
    }
    public void Save(SAPbouiCOM.Form form)
    {
      
          SAPbouiCOM.DataSources dataSources = form.DataSources;
          UserDataSources userDataSources = dataSources.UserDataSources;
          UserDataSource uDRoutState = userDataSources.Item("RtgCode");
          UserDataSource uDCostingCat = userDataSources.Item("CstCatCode");
          UserDataSource uDUseReal = userDataSources.Item("UseReal");
          UserDataSource uDUseFGBS = userDataSources.Item("UseFGBS");
          UserDataSource uDUseOCPC = userDataSources.Item("UseOCPC");
          UserDataSource uDUseOSCC = userDataSources.Item("UseOSCC");
          UserDataSource uDCalcType = userDataSources.Item("CalcType");
          UserDataSource uDBatch = userDataSources.Item("BatchSize");
          try


          {
            var _batchSize = 1.0;
            try
            {
              // The invariant culture makes a dot the decimal separator whatever the user's
              // locale. Text that cannot be converted ends Save without saving, and the finally
              // block still releases the COM objects.
              _batchSize = Convert.ToDouble(uDBatch.ValueEx, CultureInfo.InvariantCulture);
            }
            catch
            {
              return;
            }
            // A zero or negative size becomes 1, so "0" and "-3" both give 1, while "2.5" stays
            // 2.5.
            if (_batchSize <= 0) _batchSize = 1;
            // Each flag becomes YesNoType.Yes only when its value is exactly "Y"; any other value
            // gives No.
            var def = new CostedBillOfMaterialsDataSaver("", DataManager,
                                                        uDCostingCat.ValueEx,
                                                        _batchSize,
                                                        ((uDUseReal.ValueEx == "Y") ? API.Enumerators.YesNoType.Yes : API.Enumerators.YesNoType.No),
                                                        ((uDUseFGBS.ValueEx == "Y") ? API.Enumerators.YesNoType.Yes : API.Enumerators.YesNoType.No),
                                                        ((uDUseOCPC.ValueEx == "Y") ? API.Enumerators.YesNoType.Yes : API.Enumerators.YesNoType.No),
                                                        ((uDUseOSCC.ValueEx == "Y") ? API.Enumerators.YesNoType.Yes : API.Enumerators.YesNoType.No));
            def.SaveData(default(UdoType), true, uDRoutState.ValueEx);
          }
          finally
          {
            // Releases each COM wrapper fetched above, in reverse order, on both the normal path
            // and the early return.
            Memory.ReleaseComObject(uDBatch);
            Memory.ReleaseComObject(uDCalcType);
            Memory.ReleaseComObject(uDUseOSCC);
            Memory.ReleaseComObject(uDUseOCPC);
            Memory.ReleaseComObject(uDUseFGBS);
            Memory.ReleaseComObject(uDUseReal);
            Memory.ReleaseComObject(uDCostingCat);
            Memory.ReleaseComObject(uDRoutState);
            Memory.ReleaseComObject(userDataSources);
            Memory.ReleaseComObject(dataSources);
          }
        
        
    }
    public void ExpandAll(SAPbouiCOM.Form form)
    {
      
          this.Form = form;
          DataManager.ExpandAll(DataManager.Data);
          LoadData(switchRouting: true, GetRoutingCode(Form));
          LoadDataToMatrix();
          ColorAndResizeMatrixNew(true);
          LoadColumnSettings();
     
    }
    public void Collapse(SAPbouiCOM.Form form, int rowNo)
    {
      
          this.Form = form;
          // The refresh runs only when CollapseOrExpandRow returns true; otherwise the matrix is
          // left as it is.
          if(CollapseOrExpandRow(rowNo))
          {
            LoadData(switchRouting: true, GetRoutingCode(Form));
            LoadDataToMatrix();
            ColorAndResizeMatrixNew(true);
            LoadColumnSettings();
          }
       
    }
    internal void LoadColumnSettings(SAPbouiCOM.Form currentForm = null)
    {
      
          var manager = new CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Settings.ColumnSettingsManager();
          // With no form given, the form stored by the last action is used.
          var form = currentForm == null ? this.Form : currentForm;
          manager.UpdateColumns(form);
     
    }
  }
}

/*
 * Handles item events on the MES inspection point form: a link press opens the assigned main item,
 * the categories choose-from-list is filtered by the class on the form, and class or category
 * picks are written back to the form. Each handler builds a temporary inspection point document
 * with UdoFactoryClass, loads it from the form's current values, and changes fields through it
 * rather than on form items directly. Every handler releases the COM objects it takes from the
 * event in a finally block. HandleEvent limits all of this to one form type.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
  using CylaLia.Core.DI.Database;
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;
  using CylaLia.ProcessForce.API.Core.Factory;
  using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
  using CylaLia.ProcessForce.API.UI;
  using System;

  /// <summary>
  /// EventHandler for document <see cref="IMESInspectionPoint"/>.
  /// </summary>
  [EnableEvent("DORBEFEN_MESInspPoint")]
  internal class MESInspectionPointEventHandler : ApplicationItemEvent
  {
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="MESInspectionPointEventHandler"/> class.
    /// </summary>
    public MESInspectionPointEventHandler() : base()
    {
    }

    #endregion Public Constructors

    #region Public Methods

    /// <inheritdoc/>
    public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {
      // The form is released in the outer finally, so it is freed on every path, including the
      // early return below.
      var form = itemEvent.CurrentForm;
      try
      {
        switch (itemEvent.ItemUID)
        {
          case "MICodeLnk":
            // The document starts empty and is filled from the form, so it reflects unsaved edits
            // on screen, not stored data.
            var document = (IMESInspectionPoint)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MESInspectionPoint);

            (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            document.GetAssignedMI();

            // With no main item code there is nothing to open; returning still runs the finally
            // block.
            if (String.IsNullOrEmpty(document.DS_MICode))
            {
              return;
            }
            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", document.DS_MICode, CylaLia.ProcessForce.API.Core.ObjectTypes.oUDO_Document, false);
            break;
        }
      }
      finally
      {
        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
      }
    }

    /// <inheritdoc/>
    public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
    {
      var form = itemEvent.CurrentForm;
      var chooseFrormListEvent = itemEvent.CFL_Event;
      try
      {
        switch (chooseFrormListEvent.ChooseFromListUID)
        {
          case "CFLCategories":
            var chooseFromListCollection = form.ChooseFromLists;
            var chooseFromList = chooseFromListCollection.Item(chooseFrormListEvent.ChooseFromListUID);

            // The category conditions are built from the class currently on the form, so the list
            // offers only categories that fit that class.
            var document = (IMESInspectionPoint)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MESInspectionPoint);
            (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
            try
            {
              chooseFromList.SetConditions(Custom.PlantMaintenance.PlantMaintenanceTools.GetCategoryChooseFromListConditions(document.U_Class, "MP"));
            }
            finally
            {
              // The inner finally frees the list objects even if SetConditions throws; the outer
              // finally then frees the event and the form.
              CylaLia.Core.DI.Tools.Memory.ReleaseComObject(chooseFromList);
              CylaLia.Core.DI.Tools.Memory.ReleaseComObject(chooseFromListCollection);
            }

            break;
        }
      }
      finally
      {
        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(chooseFrormListEvent);
        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
      }
    }

    /// <inheritdoc/>
    public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
    {
      var form = itemEvent.CurrentForm;
      var chooseFromListEvent = itemEvent.CFL_Event;
      // SelectedObjects is read before the try so the finally can release it; it is null when
      // nothing was chosen, which each case checks.
      var dataTable = chooseFromListEvent.SelectedObjects;
      try
      {
        switch (chooseFromListEvent.ChooseFromListUID)
        {
          case "CFLClasses":
            if (dataTable == null) { return; }

            var cflClassDocument = (IMESInspectionPoint)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MESInspectionPoint);
            (cflClassDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

            // Only the first selected row, index 0, is used; further rows are ignored.
            var valueCode = dataTable.GetValue("Code", 0).ToString();
            if (String.IsNullOrEmpty(valueCode))
            {
              return;
            }
            cflClassDocument.U_Class = valueCode;
            // The category is cleared because categories are filtered by class, so one chosen
            // under the previous class may not belong to the new one.
            cflClassDocument.U_Category = "";

            (cflClassDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            // Switching OK mode to update mode marks the form as changed so the new values can be
            // saved; other modes, such as add, are left as they are.
            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
              form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
            }
            break;

          case "CFLCategories":
            if (dataTable == null) { return; }

            var cflCategoryDocument = (IMESInspectionPoint)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MESInspectionPoint);
            (cflCategoryDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

            var valueCategoryCode = dataTable.GetValue("Code", 0).ToString();
            if (String.IsNullOrEmpty(valueCategoryCode))
            {
              return;
            }
            // The class is taken from the chosen category's row, so the class on the form always
            // matches the category just picked.
            var valueClassCode = dataTable.GetValue("U_ClassCode", 0).ToString();
            cflCategoryDocument.U_Class = valueClassCode;
            cflCategoryDocument.U_Category = valueCategoryCode;

            (cflCategoryDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
              form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
            }
            break;
        }
      }
      finally
      {
        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTable);
        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(chooseFromListEvent);
        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
      }
    }

    /// <inheritdoc/>
    public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
    {
      var form = itemEvent.CurrentForm;
      // No validation logic runs here; the handler only releases the form it took from the event.
      CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
    }

    /// <inheritdoc/>
    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
      // Returns true only for forms of this type, the same type named in the EnableEvent
      // attribute.
      return itemEvent.FormTypeEx == "DORBEFEN_MESInspPoint";
    }

    #endregion Public Methods
  }
}

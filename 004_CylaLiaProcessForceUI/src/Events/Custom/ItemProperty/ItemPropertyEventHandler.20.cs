/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_ItemPrp". It opens master data
 * from link buttons and matrix links, filters and applies choose-from-list selections of words,
 * rebuilds the group and subgroup combo boxes, and keeps a rectangle sized around the word matrix.
 * Most handlers do the same round trip: create an item property document through the factory, fill
 * it from the form with LoadFromForm, change its fields, then write it back with LoadToForm. The
 * "Before" handlers call SetBubbleEvent(false) to cancel the default behaviour. The handler's own
 * state is the list of validated controls and the resize info, both set in the constructor.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemProperty;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
  [EnableEvent("DORBEFEN_ItemPrp")]
  internal class ItemPropertyEventHandler : ApplicationItemEvent
  {
    /// <summary>
    /// Item UIDs whose validation, when the value changed, triggers the form refresh in
    /// OnValidateAfter.
    /// </summary>
    private List<string> controlsToValidate;

    public ItemPropertyEventHandler()
    {
      controlsToValidate = new List<string>();
      controlsToValidate.Add("prpCodTbx");
      controlsToValidate.Add("iprWrdMtx");
      // Resize info is read from an XML layout path built on the current working directory.
      InitializeFormResizeInfo();
    }

    public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {
      // Both the group link and the subgroup link open the group master data form, keyed by
      // U_GrpCode rather than by the subgroup line.
      if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
      {
        Form itemPropForm = itemEvent.CurrentForm;

        IItemProperty itemPropertyBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
        (itemPropertyBean as UIUDOBean).LoadFromForm(itemPropForm);

        // With no group set, the event keeps bubbling and the default link behaviour runs.
        if (!string.IsNullOrEmpty(itemPropertyBean.U_GrpCode))
        {
          FormOpener.OpenMasterDataForm("DORBEFEN_30", itemPropertyBean.U_GrpCode, true);
          SetBubbleEvent(false);
        }
      }
    }

    public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {
      //UDOs' words    
      if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
      {
        try
        {
          Form itemPropForm = itemEvent.CurrentForm;

          IItemProperty itemPropertyBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
          (itemPropertyBean as UIUDOBean).LoadFromForm(itemPropForm);

          itemPropertyBean.Words.SetCurrentLine(itemEvent.Row - 1);

          // The matrix holds the word's U_WordCode, but the master data form is opened by Code, so
          // the code is looked up first; an unknown word yields an empty string and no form opens.
          var wordCode = GetWordCode(itemPropertyBean.Words.U_WordCode);
          if (!string.IsNullOrEmpty(wordCode))
          {
            FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
          }
        }
        catch (Exception ex)
        {
          throw ex;
        }
        finally
        {
          // Runs in finally, so the default link action is cancelled even when no code is found or
          // an exception is rethrown.
          SetBubbleEvent(false);
        }
      }
    }

    public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
      Form itemPropertyForm = itemEvent.CurrentForm;
      try
      {
        // The "Load" user data source acts as a countdown: while it is positive, each matrix load
        // decrements it and is cancelled, so a value of 2 cancels the next two loads. A missing or
        // non-numeric value throws and is ignored, letting the load proceed.
        var loadValue = Convert.ToInt32(itemPropertyForm.DataSources.UserDataSources.Item("Load").Value);
        if (loadValue > 0)
        {
          itemPropertyForm.DataSources.UserDataSources.Item("Load").Value = (loadValue - 1).ToString();
          SetBubbleEvent(false);
        }
      }
      catch (Exception)
      {
        //ignore
      }
    }

    public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
    {
      Form itemPropertyForm = itemEvent.CurrentForm;
      if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
      {
        // Conditions are reapplied every time before the list opens, limiting the offered words to
        // those with U_ItemProp equal to "Y".
        itemPropertyForm.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
      }
    }

    public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
    {
      if (itemEvent.ItemUID == "grpCodCmb")
      {
        Form itemPropertyForm = itemEvent.CurrentForm;

        try
        {
          // Freezing stops redraws while the combos are rebuilt; the finally block unfreezes even
          // when an exception is rethrown.
          itemPropertyForm.Freeze(true);
          var grpComboBox = itemPropertyForm.Items.Item("grpCodCmb").Specific as ComboBox;
          var subGrpComboBox = itemPropertyForm.Items.Item("subLNoCmb").Specific as ComboBox;

          if (!string.IsNullOrEmpty(grpComboBox.Selected.Value))
          {
            // The subgroup choices are rebuilt for the selected group, then U_SubGrpLineNo is
            // reset to 0 so a subgroup of the previous group is not kept.
            ItemPropertyTools.SetSubgroupValidValues(grpComboBox.Selected.Value, subGrpComboBox);
            IItemProperty itemPropertyBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
            (itemPropertyBean as UIUDOBean).LoadFromForm(itemPropertyForm);
            itemPropertyBean.U_SubGrpLineNo = 0;
            (itemPropertyBean as UIUDOBean).LoadToForm(itemPropertyForm);
          }
        }
        catch (Exception ex)
        {
          throw ex;
        }
        finally
        {
          itemPropertyForm.Freeze(false);
        }
      }
    }

    public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
    {
      // The form is refreshed by loading the bean from the form and writing it straight back;
      // failures are reported on the status bar instead of being rethrown.
      if (itemEvent.ItemChanged && (controlsToValidate.Contains(itemEvent.ItemUID)))
      {
        Form itemPropForm = itemEvent.CurrentForm;
        IItemProperty itemPropertyBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;

        try
        {
          itemPropForm.Freeze(true);
          (itemPropertyBean as UIUDOBean).LoadFromForm(itemPropForm);
          (itemPropertyBean as UIUDOBean).LoadToForm(itemPropForm);
        }
        catch (Exception ex)
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", ex.Message);
        }
        finally
        {
          itemPropForm.Freeze(false);
        }
      }
    }

    public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
    {
      Form itemPropertyForm = itemEvent.CurrentForm;
      Items itemPropertyItems = itemPropertyForm.Items;

      SAPbouiCOM.Item itemPropertyWordMatrixRectangle = itemPropertyItems.Item("iprWrdRct");
      SAPbouiCOM.Item itemPropertyWordMatrix = itemPropertyItems.Item("iprWrdMtx");

      try
      {
        //Height and Width Settings for matrix rectangle
        itemPropertyWordMatrixRectangle.Height = itemPropertyWordMatrix.Height + 10;
        // Keeps a 10-unit margin around the matrix in both directions.
        itemPropertyWordMatrixRectangle.Width = itemPropertyWordMatrix.Width + 10;
      }
      finally
      {
        // The COM objects are released in finally, in reverse order of acquisition, including the
        // form taken from the event.
        Memory.ReleaseComObject(itemPropertyWordMatrix);
        Memory.ReleaseComObject(itemPropertyWordMatrixRectangle);
        Memory.ReleaseComObject(itemPropertyItems);
        Memory.ReleaseComObject(itemPropertyForm);
      }
    }

    public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
    {
      var cflEvent = itemEvent.CFL_Event;
      var itemPropertyForm = itemEvent.CurrentForm;
      // Nothing is changed when the list returns no selected objects.
      if (cflEvent.SelectedObjects != null)
      {
        var itemPropertyBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
        (itemPropertyBean as UIUDOBean).LoadFromForm(itemPropertyForm);

        if (cflEvent.ChooseFromListUID == "CFL_WordCode")
        {
          for (int row = 0; row < cflEvent.SelectedObjects.Rows.Count; row++)
          {
            var wordCode = (string) cflEvent.SelectedObjects.GetValue("U_WordCode", row);
            if (row == 0)
            {
              itemPropertyBean.Words.SetCurrentLine(cflEvent.Row - 1 + row);
            }
            else
            {
              itemPropertyBean.Words.Add();
            }
            itemPropertyBean.Words.U_WordCode = wordCode;
          }
          (itemPropertyBean as UIUDOBean).LoadToForm(itemPropertyForm);
          // A record being added stays in add mode; any other mode switches to update so the
          // change can be saved.
          if (itemPropertyForm.Mode != BoFormMode.fm_ADD_MODE)
          {
            itemPropertyForm.Mode = BoFormMode.fm_UPDATE_MODE;
          }
        }
      }
    }

    public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
    {
      // For menu UID "1282", the group combo gets its valid values reloaded and the subgroup combo
      // is emptied; the item count check skips forms that have no items yet.
      if (menuEvent.MenuUID == "1282")
      {
        Form itemPropertyForm = menuEvent.CurrentForm;

        try
        {
          if (itemPropertyForm.Items.Count > 0)
          {
            var grpComboBox = itemPropertyForm.Items.Item("grpCodCmb").Specific as ComboBox;
            var subGrpComboBox = itemPropertyForm.Items.Item("subLNoCmb").Specific as ComboBox;

            if (grpComboBox != null && subGrpComboBox != null)
            {
              ItemPropertyTools.SetGroupValidValues(grpComboBox);

              // Values are removed from the last index down to 0 so that the indices still to be
              // removed stay valid.
              for (int i = subGrpComboBox.ValidValues.Count; i > 0; i--)
              {
                subGrpComboBox.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
              }
            }
          }
        }
        catch (Exception ex)
        {
          throw ex;
        }
      }

      // For menu UID "1281", both combos are emptied the same way.
      if (menuEvent.MenuUID == "1281")
      {
        Form itemPropertyForm = menuEvent.CurrentForm;

        try
        {
          var grpComboBox = itemPropertyForm.Items.Item("grpCodCmb").Specific as ComboBox;
          var subGrpComboBox = itemPropertyForm.Items.Item("subLNoCmb").Specific as ComboBox;

          if (grpComboBox != null && subGrpComboBox != null)
          {
            for (int i = grpComboBox.ValidValues.Count; i > 0; i--)
            {
              grpComboBox.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
            }

            for (int i = subGrpComboBox.ValidValues.Count; i > 0; i--)
            {
              subGrpComboBox.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
            }
          }
        }
        catch (Exception ex)
        {
          throw ex;
        }
      }
    }

    public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
      // Returns true only for events raised by forms of type "DORBEFEN_ItemPrp".
      return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
    }

    public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
    {
      BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
    }

    public void InitializeFormResizeInfo()
    {
      formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemProperty\DORBEFEN_ItemPropertyForm.xml");
    }

    private string GetWordCode(string wordCode)
    {
      // An empty or null word code returns an empty string without querying the database.
      if (string.IsNullOrEmpty(wordCode))
      {
        return string.Empty;
      }

      var dbManager = new CylaLia.Core.DI.Database.QueryManager();

      dbManager.SimpleTableName = "@DORBEFEN_OWRD";
      dbManager.SetSimpleResultFields(new []{"Code"});
      dbManager.SetSimpleWhereFields(new []{"U_WordCode"});
      // Selects Code from @DORBEFEN_OWRD where U_WordCode equals the given value and returns the
      // first row's Code, or an empty string when no row matches.
      using (var recordSet = dbManager.ExecuteSimpleParameters("", new object[] {wordCode}))
      {
        if (recordSet.RecordCount == 0)
        {
          return string.Empty;
        }
        return recordSet.Fields.Item("Code").Value;
      }
    }

    private SAPbouiCOM.Conditions SetCflConditions()
    {
      try
      {
        SAPbouiCOM.Conditions cfLcond = new SAPbouiCOM.Conditions();
        SAPbouiCOM.Condition cflCond = cfLcond.Add();

        // A single bracketed condition, so it is the only filter applied to the list.
        cflCond.BracketOpenNum = 1;
        cflCond.Alias = "U_ItemProp";
        cflCond.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
        cflCond.CondVal = "Y";
        cflCond.BracketCloseNum = 1;
        return cfLcond;
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }
  }
}

/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_ItemPrp", which have a group
 * combo, a subgroup combo and a word matrix. Most handlers follow one pattern: create an
 * IItemProperty UDO through the factory, copy the form's current values into it with LoadFromForm,
 * read or change it, then write it back with LoadToForm. Link presses open related master data
 * forms and clear the bubble flag so the default link action does not also run. The two menu codes
 * refill or empty the combos' valid values, and resizing keeps the rectangle around the matrix
 * slightly larger than the matrix.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{
  using CylaLia.Core.DI.Database;
  using CylaLia.Core.DI.Tools;
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;
  using CylaLia.Core.UI.Tools;
  using CylaLia.ProcessForce.API.Core;
  using CylaLia.ProcessForce.API.Documents.ItemProperty;
  using CylaLia.ProcessForce.API.UI;
  using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
  using System;
  using System.Collections.Generic;
  using System.Runtime.InteropServices;

  [EnableEvent("DORBEFEN_ItemPrp")]
  internal class ItemPropertyEventHandler : ApplicationItemEvent
  {
    public ItemPropertyEventHandler()
      : base()
    {
      // Only changes in these two controls trigger the form refresh in OnValidateAfter.
      this.controlsToValidate = new List<string>();
      this.controlsToValidate.Add("prpCodTbx");
      this.controlsToValidate.Add("iprWrdMtx");
      // Resize info is read from the form's XML definition, located relative to the process's
      // current directory.
      this.InitializeFormResizeInfo();
    }

    public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {
      // Both links open the group taken from the form's data, not from the clicked control's own
      // value.
      if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
      {
        var form = itemEvent.CurrentForm;
        var itemPropertyUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
        (itemPropertyUDO as UIUDOBean).LoadFromForm(form);
        // With an empty group code nothing is opened and the default link handling still runs.
        if (!string.IsNullOrEmpty(itemPropertyUDO.U_GrpCode))
        {
          FormOpener.OpenMasterDataForm("DORBEFEN_30", itemPropertyUDO.U_GrpCode, true);
          this.SetBubbleEvent(false);
        }
      }
    }

    public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {
      if (itemEvent.ItemUID == "iprWrdMtx")
      {
        if (itemEvent.ColUID == "wrdCodCol")
        {
          try
          {
            var form = itemEvent.CurrentForm;
            var itemPropertyUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemProperty) as IItemProperty;
            (itemPropertyUDO as UIUDOBean).LoadFromForm(form);
            // Matrix rows in the event are 1-based and Words lines are 0-based, so clicking row 3
            // selects line index 2.
            itemPropertyUDO.Words.SetCurrentLine(itemEvent.Row - 1);
            // The value in the matrix is a word code, which is looked up to get the record's Code
            // key. The form opens only when a matching record exists.
            var wordCode = GetWordCode(itemPropertyUDO.Words.U_WordCode);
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
            // Because this is in finally, the default link action is suppressed even when loading
            // or the lookup throws.
            this.SetBubbleEvent(false);
          }
        }
      }
    }

    public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
      var form = itemEvent.CurrentForm;
      try
      {
        // The "Load" user data source works as a skip counter. While it is positive, each matrix
        // load decrements it and is cancelled, so a value of 2 suppresses the next two loads. A
        // missing or non-numeric value lands in the empty catch, and the load then proceeds.
        int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
        if (load > 0)
        {
          form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
          this.SetBubbleEvent(false);
        }
      }
      catch (Exception)
      {
      }
    }

    public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
    {
      var form = itemEvent.CurrentForm;

      if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
      {
        // The filter is reapplied every time this list opens, so the list always shows only
        // item-property words.
        form.ChooseFromLists.Item("CFL_WordCode").SetConditions(this.SetCflConditions());
      }
    }

    public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
    {
      if (itemEvent.ItemUID == "grpCodCmb")
      {
        var form = itemEvent.CurrentForm;
        try
        {
          // Freezing stops repaints while both combos and the UDO change. The finally block always
          // unfreezes the form.
          form.Freeze(true);
          var grpLabel = form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
          var subGLabel = form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;

          if (!string.IsNullOrEmpty(grpLabel.Selected.Value))
          {
            // The subgroup choices are refilled for the newly chosen group.
            ItemPropertyTools.SetSubgroupValidValues(grpLabel.Selected.Value, subGLabel);
            IItemProperty itemPropertyUDO =
            API.Core.Factory.UdoFactoryClass.CreateDocument(
              string.Empty,
              ObjectTypes.ItemProperty
              ) as IItemProperty;

            (itemPropertyUDO as UIUDOBean).LoadFromForm(form);
            // The subgroup line is reset to 0 so that a subgroup from the previous group does not
            // stay selected.
            itemPropertyUDO.U_SubGrpLineNo = 0;
            (itemPropertyUDO as UIUDOBean).LoadToForm(form);
          }

        }
        catch(Exception ex)
        {
          throw ex;
        }
        finally
        {
          form.Freeze(false);
        }
      }
    }

    public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
    {
      // ItemChanged limits the refresh to real edits, not to focus simply leaving the control.
      if (itemEvent.ItemChanged && this.controlsToValidate.Contains(itemEvent.ItemUID))
      {
        var form = itemEvent.CurrentForm;
        IItemProperty itemPropertyUDO =
        API.Core.Factory.UdoFactoryClass.CreateDocument(
          string.Empty,
          ObjectTypes.ItemProperty
          ) as IItemProperty;
        try
        {
          // The LoadFromForm/LoadToForm round trip redraws the form from the UDO's state. Errors
          // go to the status bar instead of being rethrown.
          form.Freeze(true);
          (itemPropertyUDO as UIUDOBean).LoadFromForm(form);
          (itemPropertyUDO as UIUDOBean).LoadToForm(form);

        }
        catch (Exception ex)
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", ex.Message);
        }
        finally
        {
          form.Freeze(false);
        }
      }
    }

    public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
    {
      var form = itemEvent.CurrentForm;
      var items = form.Items;
      var reacticForm = items.Item("iprWrdRct");
      var matrix = items.Item("iprWrdMtx");

      try
      {
        // The rectangle is 10 units larger than the matrix in each dimension, so a 400 by 200
        // matrix gives a 410 by 210 rectangle.
        reacticForm.Height = matrix.Height + 10;
        reacticForm.Width = matrix.Width + 10;
      }
      finally
      {
        // The COM references are released in reverse order of acquisition, and this includes the
        // form obtained from the event.
        Memory.ReleaseComObject(matrix);
        Memory.ReleaseComObject(reacticForm);
        Memory.ReleaseComObject(items);
        Memory.ReleaseComObject(form);
      }
    }

    public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
    {
      var cflEvent = itemEvent.CFL_Event;
      var form = itemEvent.CurrentForm;
      // SelectedObjects is null when the list is closed without a choice, and in that case nothing
      // changes.
      if (cflEvent.SelectedObjects != null)
      {
        IItemProperty itemPropertyUDO = API.Core.Factory.UdoFactoryClass.CreateDocument(
              string.Empty,
              ObjectTypes.ItemProperty
              ) as IItemProperty;

        (itemPropertyUDO as UIUDOBean).LoadFromForm(form);

        if (cflEvent.ChooseFromListUID == "CFL_WordCode")
        {
          // The first selected row overwrites the matrix line that opened the list, and each
          // further row is appended as a new line. For example, choosing three words from row 2
          // sets line index 1 and then adds two lines.
          for (int index = 0; index < cflEvent.SelectedObjects.Rows.Count; index++)
          {
            string selectedValue = cflEvent.SelectedObjects.GetValue("U_WordCode", index);

            if (index == 0)
            {
              itemPropertyUDO.Words.SetCurrentLine(cflEvent.Row - 1 + index);
            }
            else
            {
              itemPropertyUDO.Words.Add();
            }
            itemPropertyUDO.Words.U_WordCode = selectedValue;
          }

          (itemPropertyUDO as UIUDOBean).LoadToForm(form);
          // Add mode is kept as it is. Any other mode is switched to update so that the changed
          // words can be saved.
          if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
          {
            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
          }
        }
      }
    }

    public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
    {
      if (menuEvent.MenuUID == "1282")
      {
        var form = menuEvent.CurrentForm;
        try
        {
          // The combos are accessed only when the form has items.
          if (form.Items.Count > 0)
          {
            var grpLabel = form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
            var subLabel = form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
            if (grpLabel != null && subLabel != null)
            {
              // The group choices are rebuilt, while the subgroup list is left empty until a group
              // is selected in OnComboSelectAfter.
              ItemPropertyTools.SetGroupValidValues(grpLabel);
              // Values are removed from the last index down to index 0, so the indexes still to be
              // removed do not shift.
              for (int index = subLabel.ValidValues.Count; index > 0; index--)
              {
                subLabel.ValidValues.Remove(index - 1, SAPbouiCOM.BoSearchKey.psk_Index);
              }
            }
          }
        }
        catch (Exception ex)
        {
          throw ex;
        }
      }
      else if (menuEvent.MenuUID == "1281")
      {
        var form = menuEvent.CurrentForm;
        try
        {
          // This menu code empties both combos and does not refill either one.
          var grpLabel = form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
          var subLabel = form.Items.Item("subLNoCmb").Specific as SAPbouiCOM.ComboBox;
          if (grpLabel != null && subLabel != null)
          {
            for (int index = grpLabel.ValidValues.Count; index > 0; index--)
            {
              grpLabel.ValidValues.Remove(index -1, SAPbouiCOM.BoSearchKey.psk_Index);
            }

            for (int index = subLabel.ValidValues.Count; index > 0; index--)
            {
              subLabel.ValidValues.Remove(index - 1, SAPbouiCOM.BoSearchKey.psk_Index);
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
      // This restricts the handler to events coming from this form type.
      return itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
    }

    public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
    {
      // Activation is passed to BusinessPartnerRelationsForm, together with the event.
      BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
    }

    public void InitializeFormResizeInfo()
    {
      this.formresizer = new FormResizeInfo(
      Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemProperty\DORBEFEN_ItemPropertyForm.xml");
    }

    private string GetWordCode(string wordCode)
    {
      // An empty input returns empty without running a query.
      if (string.IsNullOrEmpty(wordCode))
      {
        return string.Empty;
      }

      var qm = new QueryManager();
      // The query selects Code from @DORBEFEN_OWRD where U_WordCode equals the given value. The
      // first row's Code is returned, or empty when there are no rows.
      qm.SimpleTableName = "@DORBEFEN_OWRD";
      qm.SetSimpleResultFields("Code");
      qm.SetSimpleWhereFields("U_WordCode");

      using (var recordSet = qm.ExecuteSimpleParameters(string.Empty, wordCode))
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
        // The Conditions collection is created as a COM object from its class identifier.
        SAPbouiCOM.Conditions conditions = (SAPbouiCOM.Conditions)Activator.CreateInstance(
          Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B"))
          );

        // A single bracketed condition limits the choose list to records whose U_ItemProp is "Y".
        SAPbouiCOM.Condition condition = conditions.Add();
        condition.BracketOpenNum = 1;
        condition.Alias = "U_ItemProp";
        condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
        condition.CondVal = "Y";
        condition.BracketCloseNum = 1;

        return conditions;
      }
      catch (Exception e)
      {
        throw e;
      }
    }
  }
}

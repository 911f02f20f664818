/*
 * Sets up the business partner relations form and gives parent forms static helpers that work
 * together through a "|"-joined menu id. InitContextMenu adds an entry whose id carries the form
 * type, an optional matrix and an optional row. GetRowNumberMenuEvent reads that row back from the
 * clicked entry, and DisposeContextMenu removes the entry, so both calls must get the same
 * arguments. OnParentFormActivate brings the child form named in the parent's "ChildFrmID" data
 * source to the front.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.UDO;
using CylaLia.ProcessForce.API.Cache.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using MenuItem = SAPbouiCOM.MenuItem;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
  [LoadForm("DORBEFEN_BPRel", "UI\\Forms\\Custom\\BusinessPartnerRelations\\DORBEFEN_BusinessPartnersRelationForm.xml", new[] { "DORBEFEN_BusinessPartnerRel" }, RequiredLicenceType.ResourcePlanning, RequiredLicenceType.Scheduling)]
  public class BusinessPartnerRelationsForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
  {
    #region Override CoreFormInitializer
    public BusinessPartnerRelationsForm(SAPbouiCOM.Application appl) : base(appl) { }

    public override void InitializeForm(SAPbouiCOM.Form form)
    {
      try
      {
        UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);

        //Regular Default Behavior
        form.Visible = false;
        // The form is left hidden and frozen when this method returns.
        form.Freeze(true);
      }
      catch (Exception e)
      {
        // Errors are shown and registered but not rethrown, so the caller goes on with a form that
        // may be only partly set up.
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", e.Message);
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
      }
    }

    public static string GetParentFormId(SAPbouiCOM.Form form)
    {
      return form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
    }

    // This overload folds the matrix into the form type, e.g. form type "F", matrix "M" and row 3
    // give the id "DORBEFEN_BusinessPartnerRel|F|M|3".
    public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
    {
      try
      {
        InitContextMenu(formTypeEx + "|" + matrix, creationManager, row);
      }
      catch (Exception ex)
      {
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
    }

    public static void InitContextMenu(string formTypeEx, ContextMenuManagerCreation menuItem, int? row = null)
    {
      try
      {
        // A null row adds nothing after the last "|", so the id ends with the separator, e.g.
        // "DORBEFEN_BusinessPartnerRel|F|".
        menuItem.AddNewMenu("DORBEFEN_BusinessPartnerRel" + "|" + formTypeEx + "|" + row, "DORBEFEN_BusinessPartnerRelations", ContextMenuManagerCreation.MenuType.AfterSeparator);
      }
      catch (Exception ex)
      {
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
    }

    // Builds the same "formTypeEx|matrix" prefix as the matrix overload of InitContextMenu, so the
    // ids match when the arguments match.
    public static void DisposeContextMenu(string formTypeEx, string matrix, MenuItem menuItem, int? row = null)
    {
      try
      {
        DisposeContextMenu(formTypeEx + "|" + matrix, menuItem, row);
      }
      catch (Exception ex)
      {
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
    }

    public static void DisposeContextMenu(string formTypeEx, MenuItem menuItem, int? row = null)
    {
      try
      {
        // The id is "DORBEFEN_BusinessPartnerRel|<formTypeEx>|<row>" and must match the one built in
        // InitContextMenu, or the entry is never found and stays on the menu.
        string fullEntryValue = "DORBEFEN_BusinessPartnerRel" + "|" + formTypeEx + "|" + row;
        if (menuItem.SubMenus.Exists(fullEntryValue))
          menuItem.SubMenus.RemoveEx(fullEntryValue);
      }
      catch (Exception ex)
      {
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
    }

    // Takes the text after the last "|" of the menu id, e.g. "DORBEFEN_BusinessPartnerRel|F|M|3"
    // gives 3. An entry added with a null row ends in an empty part, so TryParse fails and the
    // result is 0, the same as row 0.
    public static int GetRowNumberMenuEvent(CylaLia.Core.UI.Events.PMenuEvent menuEvent)
    {
      int result = 0;

      var some = menuEvent.MenuUID.Split('|');

      int.TryParse(some.Last(), out result);

      return result;
    }

    // Catches every error and simply returns, such as a missing "ChildFrmID" data source or a
    // child form id that no longer matches an open form.
    public static void OnParentFormActivate(PItemEvent itemEvent)
    {
      DataSource formDataSources = null;
      UserDataSources formUserDataSources = null;
      UserDataSource userDataSource = null;

      try
      {
        formDataSources = itemEvent.CurrentForm.DataSources;
        formUserDataSources = formDataSources.UserDataSources;

        try
        {
          userDataSource = formUserDataSources.Item("ChildFrmID");
          string formUID = userDataSource.Value.Trim();

          // An empty id means no child form is recorded, so nothing is selected.
          if (string.IsNullOrWhiteSpace(formUID))
            return;

          ConnectionHolder.Application.Forms.Item(formUID).Select();
        }
        catch
        {
          return;
        }
      }
      finally
      {
        // Runs on every exit path, so the COM objects fetched so far are released.
        Memory.ReleaseComObject(formDataSources, formUserDataSources, userDataSource);
      }
    }
    #endregion

    internal class ChooseFromLists
    {
      public ChooseFromLists() { }
    }
  }
}

/*
 * Registers a form loaded from an XML layout and provides static helpers that other forms use to
 * open it from a matrix context menu and keep it linked to a parent form. Context menu entries are
 * added and removed under a UID built from a fixed prefix, the form type and matrix, and an
 * optional row number. GetRowNumberMenuEvent reads that row back from the last segment of the
 * clicked menu's UID. The matrix overloads join form type and matrix with a pipe and delegate to
 * the single-key overloads, so add and dispose must get the same arguments for the UIDs to match.
 * Parent and child forms find each other through user data sources that hold form UIDs.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.MatrixWrapper;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Logging.ExtremeLoggingAttribute;
using CylaLia.ProcessForce.Core.Tools;
using CylaLia.ProcessForce.Database.AxService.ObjectFinders;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using IForm = CylaLia.Core.UI.Forms.IForm;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
  /// <summary>
  /// The attribute ties this form type to its XML layout and to the licence types under which it is
  /// loaded.
  /// </summary>
  [LoadForm("DORBEFEN_BPRel", @"UI\Forms\Custom\BusinessPartnerRelations\DORBEFEN_BusinessPartnersRelationForm.xml", new[] { "DORBEFEN_BusinessPartnerRel" }, CylaLia.Core.Authorization.LicenceType.Cee, CylaLia.Core.Authorization.LicenceType.ProcessForce)]
  public class BusinessPartnerRelationsForm : AbstractFormInitializer
  {
    public BusinessPartnerRelationsForm(SAPbouiCOM.Application appl) : base(appl)
    {
    }

    [ExtremeLogging]
    public override void InitializeForm(SAPbouiCOM.Form form)
    {
      try
      {
        // Makes the grid show combo box descriptions; the form is then left hidden and frozen, and
        // any failure is shown on the status bar and registered.
        UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
        form.Visible = false;
        form.Freeze(true);
      }
      catch (Exception e)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", e.Message);
        ExceptionHandler.RegisterError(e.Message, true, e);
      }
    }


    [ExtremeLogging]
    public static string GetParentFormId(SAPbouiCOM.Form form)
    {
      try
      {
        // Returns the parent form UID stored in the "ParentUID" user data source, trimmed;
        // exceptions reach the caller.
        return form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
      }
      catch (Exception e)
      {
        throw;
      }
    }

    [ExtremeLogging]
    public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
    {
      try
      {
        // For example, form type "FT" and matrix "M1" give the key "FT|M1".
        InitContextMenu(string.Format("{0}|{1}", formTypeEx, matrix), creationManager, row);
      }
      catch (Exception e)
      {
        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
      }
    }
    [ExtremeLogging]
    public static void InitContextMenu(string formTypeEx, ContextMenuManagerCreation menuItem, int? row = null)
    {
      try
      {
        // Menu UID is "DORBEFEN_BusinessPartnerRel|<formTypeEx>|<row>"; a null row gives an empty
        // last segment, e.g. "DORBEFEN_BusinessPartnerRel|FT|M1|".
        menuItem.AddNewMenu(string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row), "DORBEFEN_BusinessPartnerRelations", ContextMenuManagerCreation.MenuType.String);
      }
      catch (Exception e)
      {
        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
      }
    }

    [ExtremeLogging]
    public static void DisposeContextMenu(string formTypeEx, string matrix, SAPbouiCOM.MenuItem menuItem, int? row = null)
    {
      try
      {
        DisposeContextMenu(string.Format("{0}|{1}", formTypeEx, matrix), menuItem, row);
      }
      catch (Exception e)
      {
        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
      }
    }
    [ExtremeLogging]
    public static void DisposeContextMenu(string formTypeEx, SAPbouiCOM.MenuItem menuItem, int? row = null)
    {
      try
      {
        // Builds the same UID as InitContextMenu for the same arguments; if they differ, Exists
        // fails and nothing is removed.
        string formUID = string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row);
        if (menuItem.SubMenus.Exists(formUID))
          menuItem.SubMenus.RemoveEx(formUID);
      }
      catch (Exception e)
      {
        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
      }
    }
    [ExtremeLogging]
    public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
    {

      try
      {
        // For example, "DORBEFEN_BusinessPartnerRel|FT|M1|3" gives 3, while a null row leaves an
        // empty last segment, TryParse fails and 0 is returned.
        string[] tmpArr = menuEvent.MenuUID.Split('|');
        int row = 0;
        int.TryParse(tmpArr.Last(), out row);
        return row;
      }
      catch (Exception e)
      {
        throw;
      }

    }

    // When a parent form is activated, brings its child form to the front by the UID stored in
    // "ChildFrmID"; an empty UID leaves focus unchanged.
    [ExtremeLogging]
    public static void OnParentFormActivate(PItemEvent itemEvent)
    {
      try
      {
        var dataSources = itemEvent.CurrentForm.DataSources;
        var userDataSources = dataSources.UserDataSources;
        SAPbouiCOM.UserDataSource childUID = null;
        try
        {
            childUID = userDataSources.Item("ChildFrmID");
            string UID = childUID.Value.Trim();
            if (String.IsNullOrWhiteSpace(UID))
                return;
            ConnectionHolder.Application.Forms.Item(UID).Select();                
        }
        catch { }
        finally
        {
            // Releases the COM wrappers on every path, including the early return; childUID is
            // still null if the lookup threw before assigning it.
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources, userDataSources, childUID);
        }
      }
      catch (Exception e)
      {
        throw;
      }

    }

    internal class ChooseFromLists
    {
    }
  }
}

/*
 * Handles data events for a costs comparison form. Before an add, update or delete, it builds a
 * fresh costs comparison document from the form and cancels the action through
 * SetBubbleEvent(false, ...) when validation fails or an exception is thrown. After a load, it
 * rebuilds the document, writes it back and locks two cells of the matrix. The update pair shares
 * state: the before handler stores the form and document in TemporaryForm and TemporaryData, and
 * the after handler uses and releases that form, so it depends on the before handler having run
 * first. A form user data source named Load is set to 0 before each load and to 1 after an update.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using SAPbouiCOM;

#nullable disable
namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison;

[EnableEvent("DORBEFEN_CostsComp")]
public partial class CostsComparisonDataEventHandler : ApplicationDataEvent
{
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      // A new document is created on every add attempt, so no values are carried over from an
      // earlier event.
      this.TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
      Form currentForm = businessObjectInfo.CurrentForm;
      try
      {
        currentForm.Freeze(true);
        (this.TemporaryData as UIUDOBean).LoadFromForm(currentForm);
        // Returning false from LoadToFormBeforeAdd cancels the add, and the document's
        // ErrorDescription becomes the message shown.
        if (!(this.TemporaryData as UIUDOBean).LoadToFormBeforeAdd(currentForm))
          this.SetBubbleEvent(false, this.TemporaryData.ErrorDescription);
      }
      catch (Exception ex)
      {
        // Any exception also cancels the add, so a half-validated document is never saved.
        this.SetBubbleEvent(false, ex.Message);
        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
      finally
      {
        // Runs on success, on cancellation and on exceptions, so the form is never left frozen.
        currentForm.Freeze(false);
        Memory.ReleaseComObject(currentForm);
      }
    }

    /// <summary>
    /// Runs after a successful add and clears BatchSize and BomCode so the next entry starts empty.
    /// </summary>
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form currentForm = businessObjectInfo.CurrentForm;
      DataSource dataSources = currentForm.DataSources;
      UserDataSources userDataSources = dataSources.UserDataSources;
      UserDataSource dataSource1 = userDataSources.Item("BatchSize");
      UserDataSource dataSource2 = userDataSources.Item("BomCode");
      try
      {
        // Any failure while clearing is swallowed, so this after-event cannot fail once the record
        // has been added.
        dataSource1.ValueEx = "";
        dataSource2.ValueEx = "";
      }
      catch
      {
      }
      finally
      {
        // Released in reverse order of acquisition, child objects before the form that owns them.
        Memory.ReleaseComObject(dataSource2);
        Memory.ReleaseComObject(dataSource1);
        Memory.ReleaseComObject(userDataSources);
        Memory.ReleaseComObject(dataSources);
        Memory.ReleaseComObject(currentForm);
      }
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      this.TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
      // Kept in a field, not released here unless the update is cancelled, because the
      // update-after handler reads and releases it.
      this.TemporaryForm = businessObjectInfo.CurrentForm;
      bool cancelled = false;
      try
      {
        this.TemporaryForm.Freeze(true);
        (this.TemporaryData as UIUDOBean).LoadFromForm(this.TemporaryForm);
        // On success the method returns without setting cancelled, so the finally block unfreezes
        // the form but keeps TemporaryForm alive for the after handler.
        if ((this.TemporaryData as UIUDOBean).LoadToFormBeforeUpdate(this.TemporaryForm))
          return;
        cancelled = true;
        this.SetBubbleEvent(false, this.TemporaryData.ErrorDescription);
      }
      catch (Exception ex)
      {
        cancelled = true;
        this.SetBubbleEvent(false, ex.Message);
        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
      finally
      {
        this.TemporaryForm.Freeze(false);
        if (cancelled)
          Memory.ReleaseComObject(this.TemporaryForm);
      }
    }

    /// <summary>
    /// Uses TemporaryForm instead of businessObjectInfo.CurrentForm, so it needs the object stored
    /// by the update-before handler.
    /// </summary>
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      DataSource dataSources = this.TemporaryForm.DataSources;
      UserDataSources userDataSources = dataSources.UserDataSources;
      try
      {
        // An exception from Add is swallowed, so the later Item("Load") lookup can still succeed
        // when the source already exists, for example after the load-before handler has created
        // it.
        try
        {
          ((IUserDataSources) userDataSources).Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
        }
        catch
        {
        }
        // The form is unfrozen on both paths. A failure is recorded with RegisterError, not
        // RegisterErrorAndDisplay, so the completed update is not reported to the user as an
        // error.
        try
        {
          (this.TemporaryData as UIUDOBean).LoadToForm(this.TemporaryForm);
          this.TemporaryForm.Freeze(false);
        }
        catch (Exception ex)
        {
          this.TemporaryForm.Freeze(false);
          ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        // If Item throws here, the outer finally still releases the data sources and
        // TemporaryForm.
        UserDataSource dataSource = userDataSources.Item("Load");
        try
        {
          dataSource.ValueEx = "1";
        }
        catch
        {
        }
        finally
        {
          Memory.ReleaseComObject(dataSource);
        }
      }
      finally
      {
        Memory.ReleaseComObject(userDataSources);
        Memory.ReleaseComObject(dataSources);
        // This ends the lifetime of the form stored by the update-before handler.
        Memory.ReleaseComObject(this.TemporaryForm);
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      this.TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
      Form currentForm = businessObjectInfo.CurrentForm;
      try
      {
        currentForm.Freeze(true);
        (this.TemporaryData as UIUDOBean).LoadFromForm(currentForm);
        // CanDelete decides whether the delete may go ahead; when it fails, the delete is
        // cancelled with the document's error text.
        if (!this.TemporaryData.CanDelete())
        {
          this.SetBubbleEvent(false, this.TemporaryData.ErrorDescription);
        }
        else
        {
          // BatchSize and BomCode are cleared only once the delete is allowed to proceed.
          DataSource dataSources = currentForm.DataSources;
          UserDataSources userDataSources = dataSources.UserDataSources;
          UserDataSource dataSource1 = userDataSources.Item("BatchSize");
          UserDataSource dataSource2 = userDataSources.Item("BomCode");
          try
          {
            try
            {
              dataSource1.ValueEx = "";
              dataSource2.ValueEx = "";
            }
            catch
            {
            }
          }
          finally
          {
            Memory.ReleaseComObject(dataSource2);
            Memory.ReleaseComObject(dataSource1);
            Memory.ReleaseComObject(userDataSources);
            Memory.ReleaseComObject(dataSources);
          }
        }
      }
      catch (Exception ex)
      {
        this.SetBubbleEvent(false, ex.Message);
        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
      finally
      {
        currentForm.Freeze(false);
        Memory.ReleaseComObject(currentForm);
      }
    }

    /// <summary>
    /// Nothing is done after a delete.
    /// </summary>
    public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form currentForm = businessObjectInfo.CurrentForm;
      DataSource dataSources = currentForm.DataSources;
      UserDataSources userDataSources = dataSources.UserDataSources;
      try
      {
        try
        {
          // Item throws when Load does not exist yet, and the catch branch then creates it.
          UserDataSource dataSource = userDataSources.Item("Load");
          try
          {
            dataSource.ValueEx = "0";
          }
          finally
          {
            Memory.ReleaseComObject(dataSource);
          }
        }
        catch
        {
          // The source is created with size 5, while the update-after handler adds it with size 1.
          // Whichever call runs first sets the size.
          UserDataSource dataSource = ((IUserDataSources) userDataSources).Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
          try
          {
            try
            {
              dataSource.ValueEx = "0";
            }
            catch
            {
            }
          }
          finally
          {
            Memory.ReleaseComObject(dataSource);
          }
        }
      }
      finally
      {
        Memory.ReleaseComObject(userDataSources);
        Memory.ReleaseComObject(dataSources);
        Memory.ReleaseComObject(currentForm);
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Reads the loaded form into a new document and writes it back, so values the document
      // computes reach the form before the matrix is adjusted.
      this.TemporaryData = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
      Form currentForm = businessObjectInfo.CurrentForm;
      try
      {
        currentForm.Freeze(true);
        (this.TemporaryData as UIUDOBean).LoadFromForm(currentForm);
        (this.TemporaryData as UIUDOBean).LoadToForm(currentForm);
        CostsComparisonDataEventHandler.SetBatchSizeMatrix(currentForm, this.TemporaryData);
      }
      catch (Exception ex)
      {
        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
      }
      finally
      {
        // Because this is in finally, it runs even when loading fails. If the form is left in
        // update mode, it is put back to OK mode so the values written during loading do not mark
        // it as changed.
        if (currentForm.Mode == BoFormMode.fm_UPDATE_MODE)
          currentForm.Mode = BoFormMode.fm_OK_MODE;
        currentForm.Freeze(false);
        Memory.ReleaseComObject(currentForm);
      }
    }

    /// <summary>
    /// Only events for this form type are handled. The string is the same one given in the
    /// EnableEvent attribute.
    /// </summary>
    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";

    public static void SetBatchSizeMatrix(Form form, ICostsComparison udo)
    {
      Items items = form.Items;
      Item obj1 = items.Item("DORBEFEN_CMP1");
      Matrix specific = obj1.Specific as Matrix;
      CommonSetting commonSetting = specific.CommonSetting;
      try
      {
        // Every child line is checked: with Count 3 lines 0 to 2 are visited, and with Count 0
        // nothing is locked.
        int lastLine = ((IUDOChildBean) udo.ExampleBatchSizes).Count - 1;
        for (int line = 0; line <= lastLine; ++line)
        {
          ((IUDOChildBean) udo.ExampleBatchSizes).SetCurrentLine(line);
          if (udo.ExampleBatchSizes.U_IsDefault == "Y")
          {
            commonSetting.SetCellEditable(line + 1, 3, false);
            commonSetting.SetCellEditable(line + 1, 4, false);
            // Stops at the first default line, so if several lines are marked "Y", only the first
            // is locked. If none is marked, nothing changes.
            break;
          }
        }
      }
      finally
      {
        // Released from the innermost object outward: setting, matrix, item, then item collection.
        Memory.ReleaseComObject(commonSetting);
        Memory.ReleaseComObject(specific);
        Memory.ReleaseComObject(obj1);
        Memory.ReleaseComObject(items);
      }
    }
}

/*
 * Handles the data events of the costs comparison form, and HandleEvent limits it to form type
 * "DORBEFEN_CostsComp". Before an add, update or delete it builds a new costs comparison document
 * from the form's contents, asks that document to check or prepare the change, and cancels the
 * event with the document's ErrorDescription when the check fails or throws. An update spans two
 * calls: the Before handler stores the form and document in TemporaryForm and TemporaryData, and
 * the After handler reloads the form from that document and then releases the form. Loads reset a
 * "Load" user data source to "0" beforehand, then rebuild the document and lock the default
 * batch-size row afterward. COM objects are released in finally blocks so they are freed on every
 * path.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
  using CylaLia.Core.DI.Tools;
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;
  using CylaLia.Core.UI.Matrix;
  using CylaLia.ProcessForce.API.Core;
  using CylaLia.ProcessForce.API.Core.Factory;
  using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
  using CylaLia.ProcessForce.API.Items;
  using CylaLia.ProcessForce.API.Items.WarehouseCalculator;
  using CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison.Columns;
  using SAPbouiCOM;
  using System;

  /// <summary>
  /// The same form type string is what HandleEvent compares against.
  /// </summary>
  [EnableEvent("DORBEFEN_CostsComp")]
  public class CostsComparisonDataEventHandler : ApplicationDataEvent
  {
    #region DataEvents

    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // A new document is created for each add, so no data left in TemporaryData by an earlier
        // event is carried into this one.
        TemporaryData = (UdoFactoryClass.CreateDocument("", ObjectTypes.otCostsComparison) as ICostsComparison);
        var Form = businessObjectInfo.CurrentForm;
        try
        {
          // The form is frozen while the document reads from and writes back to it; the finally
          // block unfreezes it even when loading throws.
          Form.Freeze(true);
                ((UIUDOBean)TemporaryData).LoadFromForm(Form);
                // When LoadToFormBeforeAdd returns false, SetBubbleEvent(false, ...) cancels the
                // add and passes the document's ErrorDescription as the message.
                if (!((UIUDOBean)TemporaryData).LoadToFormBeforeAdd(Form))
                  SetBubbleEvent(false, ((IUDOBean)TemporaryData).ErrorDescription);
        }
        catch (Exception ex)
        {
          // An exception also cancels the add, so a partly prepared form is not saved; the error
          // is then registered and displayed.
          this.SetBubbleEvent(false, ex.Message);
          CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
        }
        finally
        {
          Form.Freeze(false);
          Memory.ReleaseComObject(Form);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        var Form = businessObjectInfo.CurrentForm;
        var formDataSources = Form.DataSources;
        var userDataSources = formDataSources.UserDataSources;
        var ubatchSize = userDataSources.Item("BatchSize");
        var ubomCode = userDataSources.Item("BomCode");
        try
        {
          // After a successful add, the BatchSize and BomCode user data sources are cleared. A
          // failure while clearing is swallowed so that the releases in finally still run.
          ubatchSize.ValueEx = "";
          ubomCode.ValueEx = "";
        }
        catch
        {
        }
        finally
        {
          Memory.ReleaseComObject(ubomCode);
          Memory.ReleaseComObject(ubatchSize);
          Memory.ReleaseComObject(userDataSources);
          Memory.ReleaseComObject(formDataSources);
          Memory.ReleaseComObject(Form);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        TemporaryData = (UdoFactoryClass.CreateDocument("", ObjectTypes.otCostsComparison) as ICostsComparison);
        // Unlike add and delete, the form is kept in TemporaryForm, because OnFormDataUpdateAfter
        // uses it and is the one that releases it.
        TemporaryForm = businessObjectInfo.CurrentForm;
        var cancelled = false;
        try
        {
          TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryData).LoadFromForm(TemporaryForm);
                if (!((UIUDOBean)TemporaryData).LoadToFormBeforeUpdate(TemporaryForm))
                {
                  cancelled = true;
                  SetBubbleEvent(false, ((IUDOBean)TemporaryData).ErrorDescription);
                }
        }
        catch (Exception ex)
        {
          cancelled = true;
          this.SetBubbleEvent(false, ex.Message);
          CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
        }
        finally
        {
          TemporaryForm.Freeze(false);
          // The form is released here only when the update was cancelled. On success it stays
          // alive for OnFormDataUpdateAfter, which would otherwise be left with a released object.
          if (cancelled)
            Memory.ReleaseComObject(TemporaryForm);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Depends on TemporaryForm and TemporaryData having been set by OnFormDataUpdateBefore
        // during the same update.
        var formDatasources = TemporaryForm.DataSources;
        var userDatasources = formDatasources.UserDataSources;
        try
        {
          try
          {
            // Ensures a "Load" user data source exists. Any failure from Add, such as the source
            // already being there, is ignored, and the returned object is released at once.
            Memory.ReleaseComObject(userDatasources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1));
          }
          catch
          {
          }
          try
          {
            ((UIUDOBean)TemporaryData).LoadToForm(TemporaryForm);
            TemporaryForm.Freeze(false);
          }
          catch (Exception ex)
          {
            TemporaryForm.Freeze(false);
            // An error while reloading the form is only registered and is not displayed. The
            // update has already been saved at this point, so nothing is cancelled.
            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
          }
          var loadDataSource = userDatasources.Item("Load");
          try
          {
            // "Load" is set to "1" once the form has been reloaded after an update;
            // OnFormDataLoadBefore sets it back to "0".
            loadDataSource.ValueEx = "1";
          }
          catch
          {
          }
          finally
          {
            Memory.ReleaseComObject(loadDataSource);
          }
        }
        finally
        {
          Memory.ReleaseComObject(userDatasources);
          Memory.ReleaseComObject(formDatasources);
          Memory.ReleaseComObject(TemporaryForm);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        TemporaryData = (UdoFactoryClass.CreateDocument("", ObjectTypes.otCostsComparison) as ICostsComparison);

        var Form = businessObjectInfo.CurrentForm;
        try
        {
          Form.Freeze(true);
                ((UIUDOBean)TemporaryData).LoadFromForm(Form);
                // The delete goes ahead only when CanDelete returns true; otherwise it is
                // cancelled with the document's ErrorDescription.
                if (!((IUDOBean)TemporaryData).CanDelete())
                  SetBubbleEvent(false, ((IUDOBean)TemporaryData).ErrorDescription);
                else
                {
                  // For a permitted delete, BatchSize and BomCode are cleared as after an add. The
                  // form itself is released by the outer finally block, not here.
                  var formDataSources = Form.DataSources;
                  var userDataSources = formDataSources.UserDataSources;
                  var ubatchSize = userDataSources.Item("BatchSize");
                  var ubomCode = userDataSources.Item("BomCode");
                  try
                  {
                    ubatchSize.ValueEx = "";
                    ubomCode.ValueEx = "";
                  }
                  catch
                  {
                  }
                  finally
                  {
                    Memory.ReleaseComObject(ubomCode);
                    Memory.ReleaseComObject(ubatchSize);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(formDataSources);
                  }
                }
        }
        catch (Exception ex)
        {
          this.SetBubbleEvent(false, ex.Message);
          CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
        }
        finally
        {
          Form.Freeze(false);
          Memory.ReleaseComObject(Form);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        var Form = businessObjectInfo.CurrentForm;
        var dataSources = Form.DataSources;
        var userDataSources = dataSources.UserDataSources;
        try
        {
          // Item("Load") throws when the source does not exist yet. The catch then adds it with
          // size 5, so in both cases "Load" holds "0" before the load starts.
          var LoadUDS = userDataSources.Item("Load");
          try
          {
            LoadUDS.ValueEx = "0";
          }
          finally
          {
            Memory.ReleaseComObject(LoadUDS);
          }
        }
        catch
        {
          var LoadUDS = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
          try
          {
            try
            {
              LoadUDS.ValueEx = "0";
            }
            catch
            {
            }
          }
          finally
          {
            Memory.ReleaseComObject(LoadUDS);
          }
        }
        finally
        {
          Memory.ReleaseComObject(userDataSources);
          Memory.ReleaseComObject(dataSources);
          Memory.ReleaseComObject(Form);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // The document reads the newly loaded record from the form and writes it back with
        // LoadToForm; only after that is the batch-size matrix adjusted.
        TemporaryData = (UdoFactoryClass.CreateDocument("", ObjectTypes.otCostsComparison) as ICostsComparison);
        var Form = businessObjectInfo.CurrentForm;
        try
        {
          Form.Freeze(true);
                ((UIUDOBean)TemporaryData).LoadFromForm(Form);
                ((UIUDOBean)TemporaryData).LoadToForm(Form);
          SetBatchSizeMatrix(Form, TemporaryData);
        }
        catch (Exception ex)
        {
          CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
        }
        finally
        {
          // If writing back left the form in update mode, it is set back to OK mode so the record
          // just loaded does not appear edited.
          if (Form.Mode == BoFormMode.fm_UPDATE_MODE)
          {
            Form.Mode = BoFormMode.fm_OK_MODE;
          }
          Form.Freeze(false);
          Memory.ReleaseComObject(Form);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
    }

    #endregion DataEvents

    /// <summary>
    /// Makes columns 3 and 4 read-only in matrix "DORBEFEN_CMP1", on the row of the first
    /// ExampleBatchSizes line whose U_IsDefault is "Y".
    /// </summary>
    public static void SetBatchSizeMatrix(SAPbouiCOM.Form form, API.Documents.Costing.CostsComparison.ICostsComparison udo)
    {
      try
      {
        var Items = form.Items;
        var Item = Items.Item("DORBEFEN_CMP1");
        SAPbouiCOM.Matrix matrix = Item.Specific as SAPbouiCOM.Matrix;
        var cf = matrix.CommonSetting;
        try
        {
          for (int i = ((IUDOChildBean)udo.ExampleBatchSizes).Count - 1, j = 0; j <= i; j++)
          {
            ((IUDOChildBean)udo.ExampleBatchSizes).SetCurrentLine(j);
            if (udo.ExampleBatchSizes.U_IsDefault == "Y")
            {
              cf.SetCellEditable(j + 1, 3, false);
              cf.SetCellEditable(j + 1, 4, false);
              break;
            }
          }
        }
        finally
        {
          Memory.ReleaseComObject(cf);
          Memory.ReleaseComObject(matrix);
          Memory.ReleaseComObject(Item);
          Memory.ReleaseComObject(Items);
        }
      }
      catch (Exception ex)
      {
        throw;
      }
    }
  }
}

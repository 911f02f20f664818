/*
 * Handles data events of the "DORBEFEN_MainItem" form by copying form contents into a maintainable
 * item document around add, update, delete and load. Each "before" handler puts the current form
 * and a newly created document into the inherited TemporaryForm and TemporaryUdo fields, freezes
 * the form and loads the document from it. The matching "after" handler reuses those same
 * instances, then unfreezes and releases the form. Each before/after pair must therefore run in
 * order on this instance, with no other before handler overwriting the shared fields in between.
 * Load-after uses only local variables.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using PFApiDI = CylaLia.ProcessForce.API.DI;
using PFApiDocuments = CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.DI.Tools;
using System;
using PostSharp.Patterns.Diagnostics;
using SboApplication = CylaLia.Core.UI.Events.EventDispatcher;
using Dialogs = CylaLia.ProcessForce.UI.Attributes.Dialogs;
using CylaLia.Core.UI;
using CylaLia.Core.DI;
using CylaLia.Core.Internationalization.ErrorsAndMessages;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
  [EnableEvent("DORBEFEN_MainItem")]
  internal class MaintainableItemDataEventHandler : ApplicationDataEvent
  {
    public MaintainableItemDataEventHandler() : base() {}

		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Kept in shared fields so OnFormDataAddAfter can finish the work on the same form
				// and document and release the form.
				TemporaryForm = businessObjectInfo.CurrentForm;
				TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintainableItem) as PFApiDocuments.PlantMaintenance.MaintainableItem.IMaintainableItem;
				try
				{
					// The form stays frozen after a successful load; OnFormDataAddAfter unfreezes
					// it in its finally block.
					TemporaryForm.Freeze(true);
					(TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
					(TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
				}
				catch (Exception ex)
				{
					// On failure the add is cancelled through SetBubbleEvent(false, message), and
					// the unfreeze and release that the after handler would do happen here.
					TemporaryForm.Freeze(false);
					Memory.ReleaseComObject(TemporaryForm);
					SetBubbleEvent(false, ex.Message);
				}
			}
			catch (Exception)
			{
				// Only exceptions thrown outside the inner try, such as from creating the
				// document, reach this point; they are rethrown with their stack intact.
				throw;
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				try
				{
					(TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
					// Unlike update-after, null is passed here instead of the document.
					MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
				}
				catch (Exception ex)
				{
					// Errors are shown and logged but not rethrown, and the finally block still
					// unfreezes and releases the form captured in add-before.
					ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
				}
				finally
				{
					TemporaryForm.Freeze(false);
					Memory.ReleaseComObject(TemporaryForm);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				TemporaryForm = businessObjectInfo.CurrentForm;
				TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintainableItem) as PFApiDocuments.PlantMaintenance.MaintainableItem.IMaintainableItem;
				try
				{
					// Same freeze-and-load sequence as add-before; the form stays frozen until
					// OnFormDataUpdateAfter.
					TemporaryForm.Freeze(true);
					(TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
					(TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
				}
				catch (Exception ex)
				{
					TemporaryForm.Freeze(false);
					Memory.ReleaseComObject(TemporaryForm);
					SetBubbleEvent(false, ex.Message);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				try
				{
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                    // Control access is refreshed from the document only after LoadToForm has
                    // written it back to the form.
                    MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);

                    var dataSources = TemporaryForm.DataSources;
                    var uds = dataSources.UserDataSources;
                    try
                    {
                        // Item is tried first, and any exception is taken to mean "Load" is
                        // absent, so it is then added as a short number of size 7 and set.
                        try
                        {
                            var load = uds.Item("Load");
                            try { load.ValueEx = "7"; }
                            finally { Memory.ReleaseComObject(load); }
                        }
                        catch
                        {
                            var load = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 7);
                            try { load.ValueEx = "7"; }
                            finally { Memory.ReleaseComObject(load); }
                        }
                    }
                    finally
                    {
                        // The data source collections are released even when Add or the value
                        // assignment throws.
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                catch (Exception ex)
				{
					ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
				}
				finally
				{
					TemporaryForm.Freeze(false);
					Memory.ReleaseComObject(TemporaryForm);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintainableItem) as PFApiDocuments.PlantMaintenance.MaintainableItem.IMaintainableItem;
				// True only when the delete is being stopped; the form is then released here,
				// otherwise it stays held for OnFormDataDeleteAfter.
				bool cancelled = false;
				try
				{
					TemporaryForm.Freeze(true);
					(TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        // Cancels the delete with a translated message that includes the item's
                        // code.
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                }
				catch (Exception ex)
				{
					cancelled = true;
					SetBubbleEvent(false, ex.Message);
				}
				finally
				{
					// Unlike add and update, the form is always unfrozen here, whether or not the
					// delete goes ahead.
					TemporaryForm.Freeze(false);
					if (cancelled)
						Memory.ReleaseComObject(TemporaryForm);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				try
				{
					(TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
					MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
				}
				catch (Exception ex)
				{
					ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
				}
				finally
				{
					TemporaryForm.Freeze(false);
					Memory.ReleaseComObject(TemporaryForm);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Local variables keep a load from overwriting the shared fields of a pending add, update
        // or delete.
        Form form = businessObjectInfo.CurrentForm;
        PFApiDocuments.PlantMaintenance.MaintainableItem.IMaintainableItem oUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintainableItem) as PFApiDocuments.PlantMaintenance.MaintainableItem.IMaintainableItem;
        try
        {
          form.Freeze(true);

          // Meter units are set up before the document reads the form.
          MaintainableItemForm.InitializeMeterUnits(form);
          (oUdo as UIUDOBean).LoadFromForm(form);
          // Revisions are loaded only for a non-empty item code; null or "" skips them.
          if (!string.IsNullOrEmpty(oUdo.U_ItemCode))
          {
            MaintainableItemUITools.LoadItemRevisions(form, oUdo.U_ItemCode);
          }

          (oUdo as UIUDOBean).LoadToFormAfterLoad(form);

          // Every mode except view is set to OK mode after the load.
          if (form.Mode != BoFormMode.fm_VIEW_MODE)
            form.Mode = BoFormMode.fm_OK_MODE;

          MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, oUdo);
          MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, oUdo);
        }
        catch (Exception ex)
        {
          ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
        }
        finally
        {
          form.Freeze(false);
          Memory.ReleaseComObject(form);
        }
      }
      catch (Exception)
      {
        throw;
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Exact, case-sensitive match; events from any other form type are not handled here.
      return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
    }
	}
}

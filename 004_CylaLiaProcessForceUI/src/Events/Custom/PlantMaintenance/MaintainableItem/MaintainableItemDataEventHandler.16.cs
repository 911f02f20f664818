/*
 * Keeps the maintainable item form and its document object in step through the add, update, delete
 * and load data events. Each Before handler freezes the form, stores it and a new document object
 * in the shared TemporaryForm and TemporaryUdo fields, and loads the document from the form. The
 * matching After handler then finishes the document's work, resets control access, and unfreezes
 * and releases the form. A Before handler must therefore run before its After partner. Load works
 * on local variables only, and HandleEvent limits the events to one form type.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
	[EnableEvent(frmType: "DORBEFEN_MainItem")]
	partial class MaintainableItemDataEventHandler : ApplicationDataEvent
	{
		public MaintainableItemDataEventHandler() : base()
		{
		}

		/// <summary>
		/// On success the form is left frozen and unreleased, because OnFormDataAddAfter unfreezes
		/// and releases it. On failure the form is unfrozen, the message goes to SetBubbleEvent
		/// with false, and the form is released here.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				TemporaryForm = businessObjectInfo.CurrentForm;
				TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
				try
				{
					TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
				}
				catch (Exception ex)
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, ex.Message);
					Memory.ReleaseComObject(TemporaryForm);
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		/// <summary>
		/// Depends on TemporaryUdo and TemporaryForm set by OnFormDataAddBefore. ActionSuccess is
		/// passed on so the document can react to either outcome. Errors are shown rather than
		/// rethrown, and the finally unfreezes and releases the form in every case.
		/// </summary>
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				try
				{
					(TemporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
					// Null is passed here, where the update and load handlers pass the document.
					MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm,null);
				}
				catch (Exception error)
				{
					ExceptionHandler.RegisterErrorAndDisplay(error.Message, true, error);
				}
				finally
				{
					TemporaryForm.Freeze(false);
					Memory.ReleaseComObject(TemporaryForm);
				}
			}
			catch (Exception ex)
			{
				throw;
			}

		}

		/// <summary>
		/// Follows the same handoff as add: on success the frozen form is kept for
		/// OnFormDataUpdateAfter, and on failure it is unfrozen and released here.
		/// </summary>
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, ex.Message);
					Memory.ReleaseComObject(TemporaryForm);
				}

			}
			catch (Exception ex)
			{
				throw;
			}
		}

		/// <summary>
		/// After the update, the form is refilled from the document before meter matrix and
		/// assigned-object access are recalculated from that document.
		/// </summary>
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				try
                {
                    (TemporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                    MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);
                    // The data source collections are COM objects of their own, so the finally
                    // below releases them.
                    var DS = TemporaryForm.DataSources;
                    var uDS_DS = DS.UserDataSources;
                    try
                    {
                        // Any exception while fetching the "Load" user data source or setting it
                        // sends control to the catch. The catch adds the source as a short number
                        // with 7 as the third argument, then sets the same value "7".
                        try
                        {
                            var uDS_Load = uDS_DS.Item("Load");
                            try
                            {
                                uDS_Load.ValueEx = "7";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(uDS_Load);
                            }
                        }
                        catch
                        {
                            var uDS_Load = uDS_DS.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 7);
                            try
                            {
                                uDS_Load.ValueEx = "7";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(uDS_Load);
                            }
                        }
                    }
                    finally
                    {
                        // Released in reverse order of fetching: the user data sources first, then
                        // the collection that holds them.
                        Memory.ReleaseComObject(uDS_DS);
                        Memory.ReleaseComObject(DS);
                    }
                }
				catch (Exception error)
				{
					ExceptionHandler.RegisterErrorAndDisplay(error.Message, true, error);
				}
                finally
                {
                    // Ends the freeze begun in OnFormDataUpdateBefore.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		/// <summary>
		/// Unlike add and update, LoadFromForm is called without the second argument here.
		/// </summary>
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Unlike add and update, delete unfreezes in its own finally; TemporaryForm is
				// released here when the delete is cancelled, otherwise in OnFormDataDeleteAfter.
				TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                    // A document that refuses deletion cancels the event with a translated message
                    // that includes its Code.
                    if (!TemporaryUdo.CanDelete())
                    {
						this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", this.TemporaryUdo.Code));
                        cancelled = true;
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false,ex.Message);
                    cancelled = true;
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        Memory.ReleaseComObject(TemporaryForm);
                }
			}
			catch (Exception ex)
			{
				throw;
			}

		}

		/// <summary>
		/// Freeze(false) is called again although OnFormDataDeleteBefore already unfroze the form.
		/// This handler also releases TemporaryForm, which the Before step kept when the delete
		/// went ahead.
		/// </summary>
		public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				try
				{
					(TemporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
					MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm,null);
				}
				catch (Exception error)
				{
					ExceptionHandler.RegisterErrorAndDisplay(error.Message, true, error);
				}
				finally
				{
					TemporaryForm.Freeze(false);
					Memory.ReleaseComObject(TemporaryForm);
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		/// <summary>
		/// Uses a local form and document instead of the shared fields, so it cannot overwrite
		/// state held between a Before handler and its After handler.
		/// </summary>
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
				API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
                try
                {
                    form.Freeze(true);
					// Meter units are set up before the form is read into the document.
					UI.Forms.Custom.PlantMaintenance.MaintainableItem.MaintainableItemForm.InitializeMeterUnits(form);
					(udo as API.Core.UIUDOBean).LoadFromForm(form);
					// Item revisions load only when the document has a non-empty item code, and
					// before LoadToFormAfterLoad.
					if (!string.IsNullOrEmpty(udo.U_ItemCode))
						MaintainableItemUITools.LoadItemRevisions(form, udo.U_ItemCode);
					(udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                    // Any mode other than view is set to OK. For example, a form that ends up in
                    // update mode while loading is returned to OK mode, and a view-mode form stays
                    // as it is.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, udo);
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, udo);
				}
                catch (Exception error)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(error.Message, true, error);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
			}
			catch (Exception ex)
			{
				throw;
			}
		}

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
			try
			{
				// Only events from forms of type "DORBEFEN_MainItem" are handled.
				return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
			}
			catch (Exception e)
			{

				throw;
			}
        }
	}
}

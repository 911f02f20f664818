/*
 * Handles form data events for the DORBEFEN_Trade form by running each add, update and delete
 * through a Trade document created by the UDO factory. Each Before handler freezes the form, fills
 * the document from it and stores both in the inherited TemporaryForm and TemporaryUdo fields. The
 * matching After handler reads those fields, reports the outcome to the document, then unfreezes
 * and releases the form, so an After call relies on its Before call having run first. A failing
 * Before step cancels the action through SetBubbleEvent with the exception message. Loading uses a
 * local document instead of the shared fields.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
	using CylaLia.Core.DI.Tools;
	using CylaLia.Core.Exceptions;
	using CylaLia.Core.IO;
	using CylaLia.Core.UI.Attributes;
	using CylaLia.Core.UI.Events;
	using CylaLia.ProcessForce.API.Core;
	using CylaLia.ProcessForce.API.Core.Factory;
	using System;
	using CylaLia.Core.Translations;
	using System.Windows.Forms;
	using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;

	[EnableEvent("DORBEFEN_Trade")]
	class TradeDataEventHandler : ApplicationDataEvent
	{
		public TradeDataEventHandler() : base()
		{ }
		/// <summary>
		/// Passes true as the second LoadFromForm argument, then lets the document prepare the form
		/// before the add is committed; the form stays frozen until OnFormDataAddAfter unfreezes
		/// it.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				TemporaryForm = businessObjectInfo.CurrentForm;
				TemporaryUdo = (ITrade) UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
				try
				{
					TemporaryForm.Freeze(true);
					(TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
					(TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
				}
				catch (Exception e)
				{
					// On failure the add is cancelled with the error text, the form is unfrozen
					// and released here, and the return keeps the exception from propagating.
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, e.Message);
					Memory.ReleaseComObject(TemporaryForm);
					return;
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}
		/// <summary>
		/// Hands the add result to the document stored by OnFormDataAddBefore. Errors from AfterAdd
		/// are displayed rather than thrown, and the finally block unfreezes and releases the form
		/// in either case.
		/// </summary>
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				try
				{
					(TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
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
			catch (Exception ex)
			{
				throw;
			}
		}
		/// <summary>
		/// Same sequence as the add path, except the document prepares the form with
		/// LoadToFormBeforeUpdate.
		/// </summary>
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				TemporaryForm = businessObjectInfo.CurrentForm;
				TemporaryUdo = (ITrade) UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
				try
				{
					TemporaryForm.Freeze(true);
					(TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
					(TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
				}
				catch (Exception e)
				{
					TemporaryForm.Freeze(false);
					SetBubbleEvent(false, e.Message);
					Memory.ReleaseComObject(TemporaryForm);
					return;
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
				try
				{
					(TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
					// A failed update skips reloading the form and setting the Load value, but the
					// outer finally block still unfreezes and releases the form.
					if (!businessObjectInfo.ActionSuccess)
						return;
					(TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
					var ds = TemporaryForm.DataSources;
					var userDS = ds.UserDataSources;
					try
					{
						try
						{
							// If looking up "Load" fails, the catch below adds it as a
							// short-number source of size 5 and writes the same value.
							var dbs = userDS.Item("Load");
							try
							{
								// The "Load" user data source holds the form's load state; value 2
								// is written after a successful update.
								dbs.ValueEx = "2";
							}
							finally
							{
								Memory.ReleaseComObject(dbs);
							}
						}
						catch
						{
							var dbs = userDS.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
							try
							{
								dbs.ValueEx = "2";
							}
							finally
							{
								Memory.ReleaseComObject(dbs);
							}
						}
					}
					finally
					{
						// These are released only after the item obtained from them has been
						// released.
						Memory.ReleaseComObject(userDS);
						Memory.ReleaseComObject(ds);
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
			catch (Exception ex)
			{
				throw;
			}
		}
		/// <summary>
		/// Loads the document without the extra flag used on add and update. The delete is
		/// cancelled with a translated message containing the entry's Code when CanDelete returns
		/// false.
		/// </summary>
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				TemporaryForm = businessObjectInfo.CurrentForm;
				TemporaryUdo = (ITrade) UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
				try
				{
					TemporaryForm.Freeze(true);
					(TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
					if (!TemporaryUdo.CanDelete())
						SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
				}
				catch (Exception e)
				{
					SetBubbleEvent(false, e.Message); return;
				}
				finally
				{
					TemporaryForm.Freeze(false);
					// The form is released here only when the delete was cancelled, by CanDelete
					// or by an exception. Otherwise OnFormDataDeleteAfter still needs
					// TemporaryForm and releases it itself.
					if (!GetBubbleEvent())
						Memory.ReleaseComObject(TemporaryForm);
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}
		/// <summary>
		/// Reports the delete outcome to the document, then unfreezes and releases the form stored
		/// before the delete.
		/// </summary>
		public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				try
				{
					(TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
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
			catch (Exception ex)
			{
				throw;
			}
		}
		/// <summary>
		/// Uses a local form and document rather than the shared fields, so nothing is kept for a
		/// later handler.
		/// </summary>
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var form = businessObjectInfo.CurrentForm;
				ITrade tradeDoc = (ITrade) UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
				try
				{
					form.Freeze(true);
					(tradeDoc as UIUDOBean).LoadFromForm(form);
					(tradeDoc as UIUDOBean).LoadToFormAfterLoad(form);
					// View mode is kept as it is; any other mode is set to OK after the document
					// has filled the form.
					if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
						form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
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
			catch (Exception ex)
			{
				throw;
			}
		}
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Accepts the event only when the form type matches exactly.
				return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
			}
			catch (Exception er)
			{
				throw;
			}
		}
	}
}

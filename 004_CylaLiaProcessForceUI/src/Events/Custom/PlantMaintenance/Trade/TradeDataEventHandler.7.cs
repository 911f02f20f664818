/*
 * Runs the Trade document logic around SAP Business One data events on forms of type
 * "DORBEFEN_Trade". Each add, update and delete Before handler stores the current form in
 * TemporaryForm and a new Trade document, filled from that form, in TemporaryUdo, then freezes the
 * form. The matching After handler reads both members back, passes ActionSuccess to the document,
 * unfreezes the form and releases its COM reference. So a Before call must come first for its
 * After call to work. The load handler uses its own local form and document instead.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
	using CylaLia.Core.DI.Tools;
	using CylaLia.Core.Exceptions;
	using CylaLia.Core.Translations;
	using CylaLia.Core.UI.Attributes;
	using CylaLia.Core.UI.Events;
	using CylaLia.ProcessForce.API.Core.Factory;
	using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
	using CylaLia.ProcessForce.UI.Events;
	using SAPbouiCOM;

	[EnableEvent("DORBEFEN_Trade")]

	internal partial class TradeDataEventHandler : ApplicationDataEvent
	{
		#region Constructors

		public TradeDataEventHandler()
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// If loading into or back from the document throws, the add is cancelled with the
		/// exception text. Otherwise the form stays frozen and unreleased for OnFormDataAddAfter.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				TemporaryForm = businessObjectInfo.CurrentForm;
				TemporaryUdo = (ITrade)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Trade);

				try
				{
					TemporaryForm.Freeze(true);
					(TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
					(TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
				}
				catch (System.Exception ex)
				{
					TemporaryForm.Freeze(false);
					this.SetBubbleEvent(false, ex.Message);
					Memory.ReleaseComObject(TemporaryForm);
				}
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Uses the form and document set in OnFormDataAddBefore; the finally block undoes the
		/// freeze made there.
		/// </summary>
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(TemporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
			}
			catch (System.Exception e)
			{
				ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				Memory.ReleaseComObject(TemporaryForm);
			}
		}

		/// <summary>
		/// Same flow as the add handler, except the document prepares the form through its
		/// before-update step.
		/// </summary>
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				TemporaryForm = businessObjectInfo.CurrentForm;
				TemporaryUdo = (ITrade)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Trade);

				try
				{
					TemporaryForm.Freeze(true);
					(TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
					(TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
				}
				catch (System.Exception ex)
				{
					TemporaryForm.Freeze(false);
					this.SetBubbleEvent(false, ex.Message);
					Memory.ReleaseComObject(TemporaryForm);
				}
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(TemporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
				// After a failed update, AfterUpdate has still run, but reloading and setting the
				// flag are skipped; the finally block still unfreezes and releases the form.
				if (!businessObjectInfo.ActionSuccess)
					return;
				(TemporaryUdo as API.Core.UIUDOBean).LoadToForm(TemporaryForm);
				SAPbouiCOM.DataSource dataSource = TemporaryForm.DataSources;
				SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
				try
				{
					// Item("Load") throws when the form has no such user data source. The catch
					// then adds one as a short number of size 5, so either path ends with the
					// value "2".
					try
					{
						SAPbouiCOM.UserDataSource userData = userDataSources.Item("Load");
						try
						{
							userData.ValueEx = "2";
						}
						finally
						{
							Memory.ReleaseComObject(userData);
						}
					}
					catch
					{
						SAPbouiCOM.UserDataSource addedUserData = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
						try
						{
							addedUserData.ValueEx = "2";
						}
						finally
						{
							Memory.ReleaseComObject(addedUserData);
						}
					}
				}
				finally
				{
					// Releases the COM collections fetched above, whichever path ran.
					Memory.ReleaseComObject(userDataSources);
					Memory.ReleaseComObject(dataSource);
				}
			}
			catch (System.Exception e)
			{
				ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				Memory.ReleaseComObject(TemporaryForm);
			}
		}

		/// <summary>
		/// Unlike add and update, this loads the document from the form without the extra true
		/// argument and only checks whether the entry may be deleted.
		/// </summary>
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				TemporaryForm = businessObjectInfo.CurrentForm;
				TemporaryUdo = (ITrade)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Trade);

				try
				{
					TemporaryForm.Freeze(true);
					(TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm);

					// A refusal cancels the delete with a translated message that carries the
					// document's Code.
					if (!TemporaryUdo.CanDelete())
					{
						this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
					}
				}
				catch (System.Exception e)
				{
					this.SetBubbleEvent(false, e.Message);
				}
				finally
				{
					TemporaryForm.Freeze(false);
					// The form is released here only when the delete is cancelled. Otherwise
					// OnFormDataDeleteAfter still needs it and releases it there.
					if (!this.GetBubbleEvent())
						Memory.ReleaseComObject(TemporaryForm);
				}
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(TemporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
			}
			catch (System.Exception e)
			{
				ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				Memory.ReleaseComObject(TemporaryForm);
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				Form form = businessObjectInfo.CurrentForm;
				var atTrade = (ITrade)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Trade);

				try
				{
					form.Freeze(true);
					(atTrade as API.Core.UIUDOBean).LoadFromForm(form);
					(atTrade as API.Core.UIUDOBean).LoadToFormAfterLoad(form);

					// After loading, any mode other than view is switched to OK mode.
					if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
					{
						form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
					}
				}
				catch (System.Exception e)
				{
					ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
				}
				finally
				{
					form.Freeze(false);
					Memory.ReleaseComObject(form);
				}
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Limits this handler to forms whose FormTypeEx matches the name in the EnableEvent
			// attribute.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
		}

		#endregion
	}
}

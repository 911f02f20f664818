/*
 * Handles the data events of the meter reading form. Before an add, update or delete, it builds a
 * meter reading document from the form's data and prepares or checks it; on failure it stops the
 * event with a message. After each action, it passes the success flag to that same document and
 * releases the form. Loading a record builds a separate document, refreshes the form controls from
 * it and sets the form mode. HandleEvent limits all of this to one form type.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
	/// <summary>
	/// Event handler class.
	/// </summary>
	[EnableEvent("DORBEFEN_MeterRead")]
	internal class MeterReadingDataEventHandler : ApplicationDataEvent
	{
		/// <summary>
		/// Registered through EnableEvent for form type DORBEFEN_MeterRead. The Before handlers store
		/// the form and document in TemporaryForm and TemporaryUdo, and the matching After handlers
		/// read them back, so each After call depends on its Before call having run first.
		/// </summary>
		public MeterReadingDataEventHandler()
		{
		}
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			base.OnFormDataAddBefore(ref businessObjectInfo);
			try
			{
				// The form is kept in the shared field so OnFormDataAddAfter can unfreeze and
				// release it later.
				TemporaryForm = businessObjectInfo.CurrentForm;

				TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

				try
				{
					// On success the form stays frozen after this method returns, and only
					// OnFormDataAddAfter's finally block lifts the freeze.
					this.TemporaryForm.Freeze(true);
					(this.TemporaryUdo as UIUDOBean).LoadFromForm(this.TemporaryForm, true);
					(this.TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(this.TemporaryForm);
				}
				catch (Exception ex)
				{
					// On failure the form is unfrozen and released at once, and
					// SetBubbleEvent(false, ...) cancels the add with the exception text.
					this.TemporaryForm.Freeze(false);
					Memory.ReleaseComObject(TemporaryForm);

					SetBubbleEvent(false, ex.Message);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			base.OnFormDataAddAfter(ref businessObjectInfo);

			// AfterAdd receives ActionSuccess, so the document is told whether the add went
			// through; errors are displayed and logged rather than rethrown.
			try
			{
				(this.TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
			}
			catch (Exception ex)
			{
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				// Runs whether or not AfterAdd throws, so the freeze set in OnFormDataAddBefore is
				// lifted here.
				TemporaryForm.Freeze(false);
				Memory.ReleaseComObject(TemporaryForm);
			}
		}
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			base.OnFormDataUpdateBefore(ref businessObjectInfo);

			try
			{
				TemporaryForm = businessObjectInfo.CurrentForm;

				// A new document is created for every update, replacing whatever the shared field
				// held from an earlier event.
				TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

				try
				{
					this.TemporaryForm.Freeze(true);
					(this.TemporaryUdo as UIUDOBean).LoadFromForm(this.TemporaryForm, true);
					(this.TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(this.TemporaryForm);
				}
				catch (Exception ex)
				{
					this.TemporaryForm.Freeze(false);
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
			base.OnFormDataUpdateAfter(ref businessObjectInfo);

			// After AfterUpdate, the document is written back into the form before the "Load" user
			// data source is set.
			try
			{
				(this.TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

				(this.TemporaryUdo as UIUDOBean).LoadToForm(this.TemporaryForm);

				{
					Form Form = TemporaryForm;

					{
						DataSources PublicDataSources = Form.DataSources;
						UserDataSources UserDataSourcesCollection = PublicDataSources.UserDataSources;
						try
						{
							try
							{
								// Item throws when the form has no user data source named "Load";
								// the catch then adds one as a short number of size 5 and assigns
								// the same value.
								UserDataSource MeterReadingDataSource = UserDataSourcesCollection.Item("Load");
								try
								{
									MeterReadingDataSource.ValueEx = "3";
								}
								finally
								{
									Memory.ReleaseComObject(MeterReadingDataSource);
								}
							}
							catch
							{
								UserDataSource MeterReadingDataSource = UserDataSourcesCollection.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
								try
								{
									MeterReadingDataSource.ValueEx = "3";
								}
								finally
								{
									Memory.ReleaseComObject(MeterReadingDataSource);
								}
							}
						}
						finally
						{
							// Released in finally, so both COM wrappers are freed whether the
							// lookup, the add or the assignment fails.
							Memory.ReleaseComObject(UserDataSourcesCollection);
							Memory.ReleaseComObject(PublicDataSources);
						}
					}
				}


			}
			catch (Exception ex)
			{
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				Memory.ReleaseComObject(TemporaryForm);
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			base.OnFormDataDeleteBefore(ref businessObjectInfo);

			try
			{
				this.TemporaryForm = businessObjectInfo.CurrentForm;
				this.TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

				bool cancelled = false;
				try
				{
					this.TemporaryForm.Freeze(true);
					(this.TemporaryUdo as UIUDOBean).LoadFromForm(this.TemporaryForm);

					// When CanDelete refuses, the document's ErrorDescription becomes the message
					// shown as the delete is cancelled.
					if (!this.TemporaryUdo.CanDelete())
					{
						cancelled = true;
						SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
					}
				}
				catch (Exception ex)
				{
					cancelled = true;
					SetBubbleEvent(false, ex.Message);
				}
				finally
				{
					this.TemporaryForm.Freeze(false);
					// Unlike add and update, the form is unfrozen here in every case, but it is
					// released only when the delete is cancelled. Otherwise it stays in
					// TemporaryForm for OnFormDataDeleteAfter, which releases it.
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
			base.OnFormDataDeleteAfter(ref businessObjectInfo);

			try
			{
				(this.TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
			}
			catch (Exception ex)
			{
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
			}
			finally
			{
				TemporaryForm.Freeze(false);
				Memory.ReleaseComObject(TemporaryForm);
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			base.OnFormDataLoadAfter(ref businessObjectInfo);

			try
			{
				// Loading uses local variables instead of the shared fields, so it leaves any
				// pending Before/After pair untouched.
				Form form = businessObjectInfo.CurrentForm;

				IMeterReading meterReading = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

				try
				{
					form.Freeze(true);
					(meterReading as UIUDOBean).LoadFromForm(form);
					(meterReading as UIUDOBean).LoadToFormAfterLoad(form);
					// Sets the form's controls from the loaded document's values.
					CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, meterReading);
					// A form in view mode keeps that mode; any other mode is set to OK mode once
					// loading has finished.
					if (form.Mode != BoFormMode.fm_VIEW_MODE)
						form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
				}
				catch (Exception ex)
				{
					CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
				}
				finally
				{
					// The form is unfrozen and released even when loading fails, since it is not
					// needed by any later handler.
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
			// Returns true only for an exact, case-sensitive match of the form type string.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
		}
	}
}

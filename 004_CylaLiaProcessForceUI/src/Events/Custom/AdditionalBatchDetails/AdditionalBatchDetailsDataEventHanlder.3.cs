/*
 * Validates and refreshes the additional batch details form of type "DORBEFEN_AdtBtch" as records
 * are added, updated, deleted or loaded. Each handler first builds a U_AdditionalBatchDetails
 * document from the form through the factory. Before-events run that document's checks and cancel
 * the action with its error message through SetBubbleEvent(false, ...). After-events push data
 * back onto the form and reload its related tables. The form is frozen while each handler runs and
 * unfrozen in finally. The shared udo field is set in OnFormDataUpdateBefore and read in
 * OnFormDataUpdateAfter, so update-after depends on update-before having run first.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using System;
using SAPbouiCOM;
using Business = CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
	[EnableEvent("DORBEFEN_AdtBtch")]
	public partial class AdditionalBatchDetailsDataEventHanlder : ApplicationDataEvent
	{
		public AdditionalBatchDetailsDataEventHanlder()
		{
		}
		/// <summary>
		/// Adds proceed only when LoadToFormBeforeAdd returns true. Any exception cancels the add
		/// and shows its message. This method uses a local udo, which hides the shared field.
		/// </summary>
		[Log]
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;

			try
			{
				form.Freeze(true);
				Business.IAdditionalBatchDetails udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.U_AdditionalBatchDetails) as Business.IAdditionalBatchDetails;

				(udo as API.Core.UIUDOBean).LoadFromForm(form);

				if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
				{
					SetBubbleEvent(false, udo.ErrorDescription);
				}
				else
				{
					SetBubbleEvent(true);
				}
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				form.Freeze(false);
			}

		}
		[Log]
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;

			try
			{
				form.Freeze(true);
				// Assigns the shared field rather than a local, because OnFormDataUpdateAfter
				// reuses this same document object.
				udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.U_AdditionalBatchDetails) as Business.IAdditionalBatchDetails;

				(udo as API.Core.UIUDOBean).LoadFromForm(form, true);

				if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
				{
					SetBubbleEvent(false, udo.ErrorDescription);
				}
				else
				{
					SetBubbleEvent(true);
				}
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				form.Freeze(false);
			}

		}
		/// <summary>
		/// Has no catch, so an exception from AfterUpdate or LoadToForm reaches the caller after
		/// the form is unfrozen.
		/// </summary>
		[Log]
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
			string ItemCode = null;
			string DistNumber = null;
			try
			{
				form.Freeze(true);

				(udo as API.Core.UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
				(udo as API.Core.UIUDOBean).LoadToForm(form);
				// Values are copied out inside the try so LoadReturnsData can run after the form
				// has been unfrozen.
				ItemCode = udo.U_ItemCode;
				DistNumber = udo.U_DistNumber;
				try
				{
					// If reading the "Load" user data source throws, the catch creates it as a
					// short number of size 5 and then sets it.
					form.DataSources.UserDataSources.Item("Load").Value = "1";
				}
				catch
				{
					form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
					form.DataSources.UserDataSources.Item("Load").Value = "1";

				}
			}
			finally
			{
				form.Freeze(false);
			}
			Business.AdditionalBatchDetails.LoadReturnsData(form, ItemCode, DistNumber);
		}
		[Log]
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			Business.IAdditionalBatchDetails udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.U_AdditionalBatchDetails) as Business.IAdditionalBatchDetails;

			try
			{
				form.Freeze(true);

				(udo as API.Core.UIUDOBean).LoadFromForm(form);
				// When CanDelete passes, SetBubbleEvent is not called here, so the bubble state is
				// left as it was.
				if (!udo.CanDelete())
				{
					SetBubbleEvent(false, udo.ErrorDescription);
				}
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				form.Freeze(false);
			}

		}
		[Log]
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				Business.IAdditionalBatchDetails udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.U_AdditionalBatchDetails) as Business.IAdditionalBatchDetails;

				(udo as API.Core.UIUDOBean).LoadFromForm(form);
				(udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);

				// All four loads use the item code and distribution number taken from the record
				// just read from the form.
				Business.AdditionalBatchDetails.LoadQualityControlReport(form.DataSources.DataTables, udo.U_ItemCode, udo.U_DistNumber);
				Business.AdditionalBatchDetails.LoadComplaintsData(form, udo.U_ItemCode, udo.U_DistNumber);
				Business.AdditionalBatchDetails.LoadReturnsData(form, udo.U_ItemCode, udo.U_DistNumber);
				Business.AdditionalBatchDetails.LoadInventoryData(form, udo.U_ItemCode, udo.U_DistNumber);
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				form.Freeze(false);
			}
		}
		[Log]
		public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
		{
			// Restricts this handler to forms whose type is "DORBEFEN_AdtBtch".
			return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_AdtBtch");
		}
	}
}

/*
 * Handles data events of one SAP Business One form type through an orderless production template
 * document object. Before an add or update, it reads the form into a new document and lets that
 * document validate and write back, cancelling the event with its error text on failure. After an
 * update, it reuses the before-step instance to finish the update and refresh the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionTemplate
{

	[EnableEvent("DORBEFEN_OlProdTepl")]

    class OrderlessProductionTemplateDataEventHandler : ApplicationDataEvent
    {
		/// <summary>
		/// Set in the add-before and update-before handlers and read in OnFormDataUpdateAfter, so
		/// the update-before step must run first for that handler to see the same instance.
		/// </summary>
		IOrderlessProductionTemplate bomUDO;
		
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProductionTemplate) as IOrderlessProductionTemplate;
				Form form = businessObjectInfo.CurrentForm;
				try
				{
					form.Freeze(true);
					bomUDO.LoadFromForm(form, true);
					// A false return cancels the add and passes the document's error text to
					// SetBubbleEvent.
					if (!bomUDO.LoadToFormBeforeAdd(form))
					{
						SetBubbleEvent(false, bomUDO.ErrorDescription);
					}
				}
				catch (Exception e)
				{
					// An exception while reading or writing the form also cancels the event
					// instead of propagating.
					SetBubbleEvent(false, e.Message);
				}
				finally { form.Freeze(false); }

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
				bomUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProductionTemplate) as IOrderlessProductionTemplate;
				Form form = businessObjectInfo.CurrentForm;
				try
				{
					form.Freeze(true);
					bomUDO.LoadFromForm(form, true);
					if (!bomUDO.LoadToFormBeforeUpdate(form))
					{
						string errorMsg = bomUDO.ErrorDescription;						
						SetBubbleEvent(false, errorMsg);
						// Unlike the add path, the failure is also registered with the exception
						// handler.
						CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(errorMsg, true);
					}
				}
				catch (Exception e)
				{
					SetBubbleEvent(false, e.Message);
				}
				finally { form.Freeze(false); }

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
				Form form = businessObjectInfo.CurrentForm;
				try
				{
					form.Freeze(true);

					IOrderlessProductionTemplate currentBom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProductionTemplate) as IOrderlessProductionTemplate;
					// Uses a local, cleaned instance, so bomUDO is not replaced on load.
					currentBom.Clean();

					currentBom.LoadFromForm(form);


					currentBom.LoadToFormAfterLoad(form);
				}
				finally
				{
					form.Freeze(false);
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
				 // A failure here is displayed but does not stop the form refresh below.
				 try 
				{ bomUDO.AfterUpdate(businessObjectInfo.ActionSuccess); } 
				 catch (Exception ex) 
				{
				  CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
				}

				Form form = businessObjectInfo.CurrentForm;
				form.Freeze(true);
				try
				{

					if (businessObjectInfo.ActionSuccess)
					{
						bomUDO.LoadToForm(form);
						form.Mode = BoFormMode.fm_OK_MODE;


						// If the Item lookup throws, the "Load" source is created as a short
						// number of size 5 and then set to 1.
						try { form.DataSources.UserDataSources.Item("Load").Value = "1"; }
						catch { form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5); form.DataSources.UserDataSources.Item("Load").Value = "1"; }

					}
				}
				finally
				{
					form.Freeze(false);
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Only forms whose FormTypeEx is exactly "DORBEFEN_OlProdTepl" reach the handlers
			// above.
			var handle = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProdTepl");

			return handle;
		}


	}
}

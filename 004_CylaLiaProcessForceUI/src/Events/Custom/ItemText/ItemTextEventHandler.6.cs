/*
 * Drives the item text form (form type "DORBEFEN_IText"): it opens the linked group record, fills
 * or clears the group code from a choose-from-list or edit field, throttles matrix loads and
 * rescales the form. The handlers that change data follow one pattern: they build an IItemText
 * through UdoFactoryClass, read the form into it, change a field and write it back, freezing the
 * form so the update draws once. The resize state is shared. OnFormLoadAfter builds
 * rectangleResizer and raises isFormResizedForInitialization, and OnFormResizeAfter uses the
 * resizer on later resizes and clears the flag.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.Authorizations;
using CylaLia.ProcessForce.Reconciliation;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.Reconciliation.UI.Data;
using CylaLia.ProcessForce.API.UI;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
	[EnableEvent("DORBEFEN_IText")]
	class ItemTextEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// The flag starts true, so a resize that arrives before OnFormLoadAfter does not scale the
		/// form with a resizer that has not been built yet.
		/// </summary>
		public ItemTextEventHandler() : base()
		{
			this.isFormResizedForInitialization = true;
			ItemsToValidate = new System.Collections.Generic.List<string>();
		}
		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)	{
			// A link on the group code opens the group master data form instead of the default
			// link action. Bubbling is cancelled on both paths, including when no group code is
			// set.
			if (itemEvent.ItemUID == "grpCodLnk")
			{

				var form = itemEvent.CurrentForm;

				IItemText itemText =  UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText; 
				((itemText as UIUDOBean)).LoadFromForm(form);

				if (string.IsNullOrEmpty(itemText.U_GrpCode))
				{
					SetBubbleEvent(false);
					return;
				}

				FormOpener.OpenMasterDataForm("DORBEFEN_40", itemText.U_GrpCode, false);
				SetBubbleEvent(false);
			}

		}

		/// <summary>
		/// The "Load" user data source works as a countdown that cancels matrix loads. For example,
		/// with "2" the next load is cancelled and the value becomes "1", the load after that is
		/// cancelled and it becomes "0", and later loads go ahead.
		/// </summary>
		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				Form form = ConnectionHolder.Application.Forms.ActiveForm;
				try 
				{
					int val = Convert.ToInt32((form.DataSources.UserDataSources.Item("Load").Value));
					if(val>0)
					{
						SetBubbleEvent(false);
						form.DataSources.UserDataSources.Item("Load").Value = (val-1).ToString();
					}
				}
				catch {}
			}
			catch (Exception ex){
				throw;
			}
			finally{		
			}
		}
		public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent){
			
			try
			{
				SwitchPanel(ref itemEvent); 
				return;
			}
			catch (Exception ex)
			{

				throw;
			}

		}
		public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent){
			try { return;
			}
			catch (Exception ex)
			{
				throw;
			}
			finally
			{			
			}


		}
		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent){
			try
			{
			 
				// For items in ItemsToValidate, a changed value is put through the document and
				// back, so the form shows the document's view of its own fields.
				if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
				{
					Form form = itemEvent.CurrentForm;
					try
					{
						form.Freeze(true);
						IItemText itemText =  UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText; 
						((itemText as UIUDOBean)).LoadFromForm(form);
						((itemText as UIUDOBean)).LoadToForm(form);
					}
					catch (Exception ex)
					{
						ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
					}
					finally
					{				
						form.Freeze(false);
					}
					return;
				}

				// When the group code edit field is emptied, the displayed group name and the
				// document's U_GrpCode are both cleared, so the name does not stay behind without
				// a code.
				if (itemEvent.ItemUID == "grpCodCmb")
				{
					Form form = itemEvent.CurrentForm;
					if (string.IsNullOrEmpty((itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific as SAPbouiCOM.EditText).Value))
					{
						itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
						try
						{
							form.Freeze(true);
							IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
							((itemText as UIUDOBean)).LoadFromForm(form);


							itemText.U_GrpCode = "";
							((itemText as UIUDOBean)).LoadToForm(form);

						}

						catch (Exception ex)
						{
							ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
						}
						finally
						{
							form.Freeze(false);
						}
						return;
					}

				}
			}
			catch (Exception ex)
			{
				throw;
			}	
		}

		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
					try
				{
					
					// Wczytanie wymiarów formularza z formularza xml
					int sizeX = RectangleResizer.GetDefaultHeight(
						Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml",
						"DORBEFEN_IText_"
					);

					// The value from GetDefaultHeight is the first RectangleResizer argument and
					// the value from GetDefaultWidth is the second. If either is 0, or the XML
					// read throws, the resizer falls back to 330 and 520.
					int sizeY = RectangleResizer.GetDefaultWidth(
						Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml",
						"DORBEFEN_IText_"
					);

					if (sizeX == 0 || sizeY == 0) {
						this.rectangleResizer = new RectangleResizer(330, 520);						
					}
					else{
						this.rectangleResizer = new RectangleResizer(sizeX, sizeY);						
					}
				}
				catch (Exception ex)
				{
					this.rectangleResizer = new RectangleResizer(330, 520);					
				}
				
				
				isFormResizedForInitialization = true;

				
				return;
			}
			catch (Exception ex)
			{

				throw;
			}
			finally{

			}
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent){
			try
			{

				// Only after-events rescale "Rect", and the first resize after the form loads is
				// skipped. The flag is cleared on every call, so each later resize rescales.
				if (!itemEvent.BeforeAction && !isFormResizedForInitialization) {
					Form form = itemEvent.CurrentForm;
					rectangleResizer.Resize(form, new string[] {
						"Rect"
					});
				}
				isFormResizedForInitialization = false;
				return;
			}
			catch (Exception ex)
			{

				throw;
			}
			finally
			{

			}
		}

		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent){
			try
			{
				ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
				// SelectedObjects is null when nothing was chosen, so the form is left untouched.
				if (cfl_Event.SelectedObjects == null)
				{
					return;
				}
				Form form = itemEvent.CurrentForm;
				form.Freeze(true);
				try
				{

					if (cfl_Event.ChooseFromListUID == "CFL_1")
					{
						var itext = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
						var uixtend = itext as UIUDOBean;
						uixtend.LoadFromForm(form);
						// Only the first selected row (index 0) is used: its "Code" fills
						// U_GrpCode and its "U_GrpName" fills the GroupName display field.
						itext.U_GrpCode = (cfl_Event.SelectedObjects.GetValue("Code", 0));
						(uixtend).LoadToForm(form);
						form.DataSources.UserDataSources.Item("GroupName").ValueEx = (cfl_Event.SelectedObjects.GetValue("U_GrpName", 0));
						// Writing through the data sources does not mark the form as changed, so
						// OK mode is switched to update mode to let the new group be saved.
						if (form.Mode == BoFormMode.fm_OK_MODE)
						{
							form.Mode = BoFormMode.fm_UPDATE_MODE;
						}
					}

				}
				finally
				{
					form.Freeze(false);
				}
				return;
			}
			catch (Exception ex)
			{
				throw;
			}
			finally
			{

			}
		}

		private void SwitchPanel(ref PItemEvent itemEvent)
		{
			return;
		}

		public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
		{
			try
			{
				try
				{
					// GroupName is not bound to the document, so it is cleared whenever the form
					// status changes. A missing data source is ignored.
					menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";

				}
				catch { }
				return;
			}
			catch (Exception ex)
			{

				throw;
			}
			finally
			{

			}

		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			try{
			// Restricts this handler to forms whose FormTypeEx is "DORBEFEN_IText".
			return itemEvent.FormTypeEx == "DORBEFEN_IText";
			}
			catch (Exception ex)
			{

				throw;
			}
		}

		public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				return;
			}
			catch (Exception ex)
			{

				throw;
			}
			finally{
			}
		}
	}
}

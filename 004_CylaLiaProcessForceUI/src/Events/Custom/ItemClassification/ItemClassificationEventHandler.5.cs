/*
 * Handles SAP Business One UI events for the item classification form. It opens the linked group's
 * master data form from a link button and pages matrix loads through a "Load" user data source.
 * After watched field changes or a choose-from-list pick, it re-syncs the form through an item
 * classification document object. Form load builds a rectangle resizer with default dimensions. A
 * flag shared by the constructor, form load and resize handlers makes the first resize after each
 * of them skip repositioning.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.BaseSystemClasses;
using CylaLia.ProcessForce.UI.Events.Custom.ItemClassification;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Gantt.DataTypes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
	[EnableEvent("DORBEFEN_ItemClass")]
	class ItemClassificationEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
	{
		public ItemClassificationEventHandler()
		{
			// Starts true so that the first resize event after construction does not reposition
			// "ClassRect"; OnFormResizeAfter clears it.
			this.isFormResizedForInitialization = true;
			this.ItemsToValidate = new List<string>();
		}

		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// SetBubbleEvent(false) in the finally block cancels default press handling in
				// every case: after opening the form, on an empty group code, or after an error is
				// displayed.
				if (itemEvent.ItemUID == "grpCodLnk")
				{
					try
					{ 
						Form frmItemClassification = itemEvent.CurrentForm;
						// The document object is filled from the form to read U_GrpCode; an empty
						// code, or no matching group table code, ends without opening any form.
						IItemClassification ItemClassificationObj = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as IItemClassification;
						((UIUDOBean)ItemClassificationObj).LoadFromForm(frmItemClassification);
						if (string.IsNullOrEmpty(ItemClassificationObj.U_GrpCode))
							return;
						string code = GetGroupCode(ItemClassificationObj.U_GrpCode);
						if (string.IsNullOrEmpty(code))
							return;

						FormOpener.OpenMasterDataForm("DORBEFEN_31",
							code, ObjectTypes.ItemClassificationGroup, false);
					}
					catch (Exception e)
					{
						ExceptionHandler.RegisterErrorAndDisplay(e.Message, true,e);
					}
					finally
					{
						SetBubbleEvent(false);
					}
				}
			}
			catch (Exception e)
			{
				throw;
			}
		}

		private string GetGroupCode(string grpCode)
		{
			// Looks up the group table code for the given group code, passing an empty string as
			// the first argument.
			return ItemDetails.GetItemClassificationGroupTableCode("", grpCode);
		}

		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				Form frmItemClassification = ConnectionHolder.Application.Forms.ActiveForm;
				try
				{
					// "Load" counts matrix loads to suppress: a value of 2 cancels this load and
					// stores 1, the next load is cancelled and stores 0, then loads proceed. A
					// missing or non-numeric value throws, is swallowed, and the load goes ahead.
					var page = Convert.ToInt32(frmItemClassification.DataSources.UserDataSources.Item("Load").Value);
					if (page > 0)
					{
						SetBubbleEvent(false);
						frmItemClassification.DataSources.UserDataSources.Item("Load").Value = (page - 1).ToString();
					}
				}
				catch
				{
				}
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{

				SwitchPanel(ref itemEvent);
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Only changed items listed in ItemsToValidate trigger the round trip, which reads
				// the form into the document object and writes it back. Freezing suppresses redraw
				// meanwhile, and the finally block always unfreezes, even after an error goes to
				// the status bar.
				if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
				{
					var frmItemClassification = itemEvent.CurrentForm;

					try
					{
						frmItemClassification.Freeze(true);
						IItemClassification ItemClassificationObj = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as IItemClassification;
						((UIUDOBean)ItemClassificationObj).LoadFromForm(frmItemClassification);
						((UIUDOBean)ItemClassificationObj).LoadToForm(frmItemClassification);
					}
					catch (Exception ex)
					{
						ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
					}
					finally
					{
						frmItemClassification.Freeze(false);
					}
				}
			}
			catch (Exception e)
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
					// Default size comes from the form XML under the current directory. A zero
					// height or width, or any exception, falls back to 330 by 520.
					var defaultHeight =
						RectangleResizer.GetDefaultHeight(
							Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassification\\" +
							"DORBEFEN_ItemClassificationForm" + ".xml", "DORBEFEN_ItemClass_");
					var defaultWidth =
						RectangleResizer.GetDefaultWidth(
							Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassification\\" +
							"DORBEFEN_ItemClassificationForm" + ".xml", "DORBEFEN_ItemClass_");

				if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }

					else
            {
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                } 
				}
				catch (Exception e)
				{
					rectangleResizer = new RectangleResizer(330, 520);
				}
				// Set after the resizer is built so that the resize event following the load is
				// skipped.
				isFormResizedForInitialization = true;
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Repositions only on after-action events that aren't the initial one. The flag is
				// cleared on every call, so only one event is skipped.
				if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
				{
					Form frmItemClassification = itemEvent.CurrentForm;
					rectangleResizer.Resize(frmItemClassification, "ClassRect");
				}

				isFormResizedForInitialization = false;
			}
			catch (Exception e)
			{
				throw;
			}
		}

		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				ChooseFromListEvent oCFLEvent = itemEvent.CFL_Event;
				// Only CFL_1 with a selection copies the first selected row's U_GrpCode into the
				// document, then writes all values back to the form.
				if (oCFLEvent.SelectedObjects != null)
				{
					if (oCFLEvent.ChooseFromListUID == "CFL_1")
					{
						Form frmItemClassification = itemEvent.CurrentForm;
						IItemClassification ItemClassificationObj = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as IItemClassification;
						((UIUDOBean)ItemClassificationObj).LoadFromForm(frmItemClassification);
						ItemClassificationObj.U_GrpCode = oCFLEvent.SelectedObjects.GetValue("U_GrpCode", 0);
						((UIUDOBean)ItemClassificationObj).LoadToForm(frmItemClassification);
					}
				}
			}
			catch (Exception e)
			{
				throw;
			}
		}

		private void SwitchPanel(ref PItemEvent itemEvent)
		{
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			try
			{
				// Claims only events from forms whose type is DORBEFEN_ItemClass.
				return itemEvent.FormTypeEx == "DORBEFEN_ItemClass";
			}
			catch (Exception e)
			{
				throw;
			}
		}
	}
}

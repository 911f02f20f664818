/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_ItemGrpGrp", which HandleEvent
 * selects. Form load reads the form's default size from its XML definition into a
 * RectangleResizer, and later resize events apply it to the "Rect" item. A flag shared by the
 * constructor, form load and resize skips the first resize after initialization. Changed items
 * listed in ItemsToValidate cause the form's values to pass through a UDO bean and back onto the
 * form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.UDO;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UDFInitializer;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.Database.UDT;
using CylaLia.ProcessForce.UI.Events;
using static CylaLia.ProcessForce.UDFInitializer.WIPCostCodeUDFs.UDT;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
	[EnableEvent("DORBEFEN_ItemGrpGrp")]
	class ItemGroupGroupEventHandler : ApplicationItemEvent
	{
		public ItemGroupGroupEventHandler()
		{
			// Starting true makes the first resize event skip rescaling, just as after form load.
			isFormResizedForInitialization = true;
			ItemsToValidate = new List<string>();
		}
		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				var form = itemEvent.CurrentForm;
				try
				{
					int loadNo;
					// The "Load" user data source acts as a counter: while it is positive, each
					// matrix load is cancelled and the counter drops by one, so a value of 2
					// cancels the next two loads. Parse or lookup errors are swallowed, and the
					// load then goes ahead.
					loadNo = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
					if (loadNo > 0)
					{
						SetBubbleEvent(false);
						form.DataSources.UserDataSources.Item("Load").Value = (loadNo - 1).ToString();
					}
				}
				catch { }
			}
			catch (Exception ex)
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
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Only items added to ItemsToValidate take part, and the constructor leaves the
				// list empty.
				if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
				{
					SAPbouiCOM.Form form = itemEvent.CurrentForm;
					try
					{
						// Freezing stops redraws while the bean reads and rewrites the form. The
						// finally block unfreezes it even when loading fails, and such errors go
						// to the status bar instead of propagating.
						form.Freeze(true);
						var object_ = UdoFactoryClass.CreateDocument("", ObjectTypes.udtItemGroupGroup) as IItemGroupGroup;
						((UIUDOBean)object_).LoadFromForm(form);
						((UIUDOBean)object_).LoadToForm(form);
                    }
					catch (Exception ex)
					{
						ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
					}
					finally
					{
						form.Freeze(false);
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
				int defaultHeight, defaultWidth;
				try
				{
					defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
					defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
					// A zero height or width read from the XML falls back to 330 by 520, as does
					// any exception while reading it.
					if (defaultHeight == 0 || defaultWidth == 0)
						rectangleResizer = new RectangleResizer(330, 520);
					else
						rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
				}
				catch (Exception ex)
				{
					rectangleResizer = new RectangleResizer(330, 520);
				}
				isFormResizedForInitialization = true;
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// With the flag set, a resize only clears the flag, and later after-action resizes
				// rescale "Rect".
				if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
				{
					var form = itemEvent.CurrentForm;
					rectangleResizer.Resize(form, "Rect");
				}
				isFormResizedForInitialization = false;
			}
			catch (Exception ex)
			{
				throw;
            }
		}

		public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
			}
			catch (Exception ex)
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
				// Returning false keeps events from forms of any other type away from this
				// handler.
				return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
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
			}
			catch (Exception ex)
			{
				throw;
            }
		}
	}
}

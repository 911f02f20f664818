/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_OIPhra". It holds back matrix
 * loads while a "Load" counter is above zero, and opens another form in find mode from the group
 * code link. After a validated change or a choose-from-list pick, it copies the form into an item
 * phrase document and writes it back to the form. Form load sets up a RectangleResizer from the
 * form's XML, and later resize events move the rectangle control. The
 * isFormResizedForInitialization flag makes the first resize event after construction or load skip
 * resizing.
 */
using System;
using System.Collections.Generic;
 using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.EventArguments;
using CylaLia.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
	[EnableEvent("DORBEFEN_OIPhra")]
	internal class itemPhrasesEventHandler : ApplicationItemEvent
	{
		public itemPhrasesEventHandler() : base()
		{
			isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>() { ItemPhrasesForm.Controls.PhCodeETB };
        }

		#region Matrix

		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = ConnectionHolder.Application.Forms.ActiveForm;

			try
			{
				// A non-numeric value makes Convert throw, and the empty catch lets the load go
				// ahead. For example, a value of "2" blocks this load and stores "1", the next
				// load stores "0", and the third load runs.
				int amount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

				if (amount > 0)
				{
					SetBubbleEvent(false);
					form.DataSources.UserDataSources.Item("Load").Value = (amount - 1).ToString();
				}
			}
			catch
			{
			}
		}

		#endregion Matrix

		#region Item

		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			switch (itemEvent.ItemUID)
			{
				case "grpCodLnk":
					Form form = itemEvent.CurrentForm;
					// The document is created with an empty code and filled from the current form
					// only to read its U_GrpCode.
					IItemPhrase ItemPhrases = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhrase) as IItemPhrase;
					try
					{
						(ItemPhrases as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

						string code = ItemPhrases.U_GrpCode;

                        // Activating the menu makes the opened form the active one, which form2
                        // depends on. Clicking item "1" in find mode then searches for the copied
                        // code.
                        ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();
					    Form form2 = ConnectionHolder.Application.Forms.ActiveForm;
						form2.Mode = BoFormMode.fm_FIND_MODE;
						((EditText)form2.Items.Item("oprCodBox").Specific).Value = code;
						form2.Items.Item("1").Click();

						// Stops the default handling of the link press.
						SetBubbleEvent(false);
					}
					catch
					{
						throw;
					}
					break;
				default:
					break;
			}
		}

		public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				SwitchPanel(ref itemEvent);
			}
			catch
			{
				throw;
			}
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Only a changed value in a control listed in ItemsToValidate starts the
				// form-to-document-to-form round trip.
				if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
				{
                    Form form = itemEvent.CurrentForm;
					try
                    {
                        // Freezing hides redraws during the rewrite, and finally unfreezes even on
                        // failure. Errors go to the status bar instead of being thrown.
                        form.Freeze(true);
                        IItemPhrase itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhrase) as IItemPhrase;

                        (itemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        (itemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception exc)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
					finally
					{
						form.Freeze(false);
					}
				}
			}
            catch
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
                    int defaultHeight = RectangleResizer.GetDefaultHeight($@"{Environment.CurrentDirectory}\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth($@"{Environment.CurrentDirectory}\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");

                    // A zero height or width from the XML is treated as no usable size, so the 330
                    // by 520 default is used.
                    if (defaultHeight == 0 || defaultWidth == 0)
                        this.rectangleResizer = new RectangleResizer(330, 520);
                    else
                        this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
                catch (Exception)
                {
                    this.rectangleResizer = new RectangleResizer(330, 520);
                }

				// Makes the resize event that follows the load leave the rectangle where it is.
				this.isFormResizedForInitialization = true;
			}
			catch
			{
				throw;
			}

		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (!itemEvent.BeforeAction)
				{
					if (!this.isFormResizedForInitialization)
					{
						Form form = itemEvent.CurrentForm;
						this.rectangleResizer.Resize(form, ItemPhrasesForm.Controls.Rectangle);
					}
				}

				// Cleared on every resize event, including before-action ones, so only the first
				// event after initialization is skipped.
				this.isFormResizedForInitialization = false;
			}
			catch
			{
				throw;
			}
		}

		#endregion Item

		#region ChooseFromList

		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				IChooseFromListEvent CFL_Event = itemEvent.CFL_Event;
				if (CFL_Event.SelectedObjects != null)
				{
					// Only CFL_1 is handled. The group code comes from the first selected row and
					// replaces the form's value before it is written back.
					if (CFL_Event.ChooseFromListUID == "CFL_1")
					{
						Form form = itemEvent.CurrentForm;
						try
						{
							form.Freeze(true);
							string grpCode = CFL_Event.SelectedObjects.GetValue("U_GrpCode", 0);
							IItemPhrase itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemPhrase) as IItemPhrase;

							(itemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
							itemPhrase.U_GrpCode = grpCode;
							(itemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
						}
						finally
						{
							form.Freeze(false);
						}
					}
				}
			}
			catch
			{
				throw;
			}
		}


		#endregion ChooseFromList

		#region Members

		/// <summary>
		/// The body is empty, so the call from OnItemPressedAfter does nothing.
		/// </summary>
		private void SwitchPanel(ref PItemEvent itemEvent)
		{
		}

		#endregion Members

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// Limits this handler to events from forms of this exact form type.
			return itemEvent.FormTypeEx == "DORBEFEN_OIPhra";
		}

	}
}

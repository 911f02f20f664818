/*
 * Handles item events for forms whose FormTypeEx is "DORBEFEN_ItemPrpGrp". Matrix loads are
 * blocked while a "Load" counter in the form's user data sources is positive. The form is rebuilt
 * from an item property group document after a change to either of two tracked controls.
 * OnFormLoadAfter builds the resizer from default dimensions read from an XML form file. A shared
 * flag, set by the constructor and by OnFormLoadAfter, makes the next resize skip the rectangle
 * resize.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.UserDataSource;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.FormGenerator;
using CylaLia.ProcessForce.FormGenerator.Bound;
using CylaLia.ProcessForce.UI.Events.Enums;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    using CylaLia.ProcessForce.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    class ItemPropertyGroupEventHandler : ApplicationItemEvent
	{
		public ItemPropertyGroupEventHandler()
		{
			isFormResizedForInitialization = true;
			this.controlsToValidate = new List<string>();
			controlsToValidate.Add("grpCodTbx");
			controlsToValidate.Add("ipgSubMtx");
		}

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = null;
            try
            {
                form = itemEvent.CurrentForm;
                try
                {
                    // If the source is missing or its value is not numeric, the empty catch lets
                    // the load go ahead.
                    int loadCount = Convert.ToInt32(form.DataSources.UserDataSources.Item(@"Load").Value);
                    if (loadCount > 0)
                    {
                        // Each blocked load lowers the counter by one, so a value of 2 blocks the
                        // next two matrix loads and 0 lets them through.
                        form.DataSources.UserDataSources.Item("Load").Value = (loadCount - 1).ToString();
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Acts only when the value really changed and the item is one of the two IDs
				// registered in the constructor.
				if (itemEvent.ItemChanged== true && controlsToValidate.Contains(itemEvent.ItemUID) == true)
				{
					Form form = itemEvent.CurrentForm;
					var udobean = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPropertyGroup) as IItemPropertyGroup;

					try
					{
						// Loading the document from the form and writing it back refreshes the
						// form. Freezing hides the redraw, and the finally block always unfreezes
						// it.
						form.Freeze(true);
                        (udobean as API.Core.UIUDOBean).LoadFromForm(form);
						(udobean as API.Core.UIUDOBean).LoadToForm(form);
					}
					catch (Exception ex)
					{
						StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_FormRefreshError", ex.Message);
					}
					finally
					{
						form.Freeze(false);
					}

				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
				int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");


				// A zero in either dimension counts as missing and falls back to 330 by 500, the
				// same as when reading the file throws.
				if (height == 0 || width == 0)
				{
					this.rectangleResizer = new RectangleResizer(330, 500);


				}
				else
				{
					this.rectangleResizer = new RectangleResizer(height, width);

				}

			}
			catch (Exception)
			{
				this.rectangleResizer = new RectangleResizer(330, 500);

			}



			this.isFormResizedForInitialization = true;

		}


		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{

				if (itemEvent.BeforeAction == false)
				{

					if (!this.isFormResizedForInitialization)
					{
						Form form = null;
						form = itemEvent.CurrentForm;
						rectangleResizer.Resize(form, new string[] { "ipgSubRct" });
					}

				}

				// Cleared on every resize event, so only the first event after the flag is set
				// skips the resize.
				this.isFormResizedForInitialization = false;
			}
			catch (Exception)
			{

				throw;
			}


		}



        public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// Routes only events from this form type to the handler.
			return itemEvent.FormTypeEx == "DORBEFEN_ItemPrpGrp";

		}
	}
}

/*
 * Handles SAP Business One item events for forms whose FormTypeEx is "DORBEFEN_ItemPhGrp". On form
 * load it builds a RectangleResizer from the default height and width in the form XML, and later
 * resize events use it to lay out "oprRect". The isFormResizedForInitialization flag makes the
 * first resize after construction or load a no-op. A "Load" user data source counts matrix loads
 * to cancel. Validating a listed item sends the form's values through the item phrase group
 * document and back.
 */
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.SAPCollections;
using CylaLia.ProcessForce.API.Core.SAPCollections.Default;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
	[EnableEvent("DORBEFEN_ItemPhGrp")]
	internal class ItemPhrasesGroupEventHandler : ApplicationItemEvent
	{
		public ItemPhrasesGroupEventHandler()
		{
			// Starts true so the first resize event is skipped. OnFormResizeAfter clears it.
			this.isFormResizedForInitialization = true;
			// While this list is empty, OnValidateAfter never reloads the form.
			this.ItemsToValidate = new System.Collections.Generic.List<string>();
		}

		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			Form oForm = itemEvent.CurrentForm;
			try {
				// For example, "2" cancels this load and stores "1", and the next load stores "0";
				// loads then proceed. A missing or non-numeric value throws and is ignored, so the
				// event runs as usual.
				int load = System.Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
				if (load > 0) {
					SetBubbleEvent(false);
					oForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
				}
			} catch {
			}
		}

		public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
			SwitchPanel(ref itemEvent);
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID)) {
				Form oForm = itemEvent.CurrentForm;
				try {
					// Freezing stops redraws during the reload, and the finally block unfreezes
					// even after a failure.
					oForm.Freeze(true);
					API.Documents.ItemPhraseGroup.IItemPhraseGroup udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ItemPhraseGroup) as API.Documents.ItemPhraseGroup.IItemPhraseGroup;
					(udo as UIUDOBean).LoadFromForm(oForm);
					(udo as UIUDOBean).LoadToForm(oForm);
				}
				catch (System.Exception exr) {
					// Errors are shown briefly on the status bar instead of propagating.
					CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exr.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
				}
				finally {
					oForm.Freeze(false);
				}
			}
		}

		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try {
				int height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
				int width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
				// A zero in either dimension means no usable default, so it falls back to height
				// 330 and width 520.
				if (height == 0 || width == 0)
					this.rectangleResizer = new RectangleResizer(330, 520);
				else
					this.rectangleResizer = new RectangleResizer(height, width);
			}
			catch (System.Exception) {
				this.rectangleResizer = new RectangleResizer(330, 520);
			}
			// Keeps the resize caused by loading from being treated as a user resize.
			this.isFormResizedForInitialization = true;
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// After load, the first resize event only clears the flag, and later after-action
			// resizes lay out oprRect. The flag is cleared on before-action events too.
			if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization) {
				Form oForm = itemEvent.CurrentForm;
				this.rectangleResizer.Resize(oForm, "oprRect");
			}
			this.isFormResizedForInitialization = false;
		}

		private void SwitchPanel(ref PItemEvent itemEvent)
		{
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// Only forms of this type reach the handlers above.
			return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
		}

		public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}

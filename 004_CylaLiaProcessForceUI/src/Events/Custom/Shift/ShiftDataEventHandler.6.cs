/*
 * Handles SAP Business One form data events for the shift form. Before an add or update, it builds
 * a shift document from the form, and that document's validation result, passed to SetBubbleEvent,
 * decides whether SAP goes ahead. After a load, it writes the document back to the form. Each
 * event gets a new document from UdoFactoryClass, filled from the current form, so nothing is kept
 * between events. HandleEvent returns true only for forms whose FormTypeEx matches the key in the
 * EnableEvent attribute.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.Core.UI.Events.Custom.Application;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Shift;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Shift
{
	[EnableEvent("DORBEFEN_Shift")]
	class ShiftDataEventHandler : ApplicationDataEvent
	{
		public ShiftDataEventHandler()
		{

		}

		[ExtremeLog]
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var form = businessObjectInfo.CurrentForm;
                // The result is cast to IShift and then to UIUDOBean with as, so a factory object
                // that is not both would become null and fail on the next call.
                var shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otShift) as IShift;
                (shift as UIUDOBean).LoadFromForm(form);
                try
				{
                    // The result of the validation decides whether SAP continues the add; if
                    // validation throws, the status bar message reports the error and the add
                    // is stopped.
                    SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeAdd(form));
                }
				catch (Exception ex)
				{
                    // The message is the translated prefix, a colon, then the exception text, for
                    // example "prefix: detail".
                    Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
			}
			catch (Exception)
			{
				// A bare throw keeps the stack trace, and errors from building or loading the
				// document reach the caller with no status bar message.
				throw;
			}
		}

		[ExtremeLog]
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{

			}
			catch (Exception)
			{				
				throw;
			}
		}

		[ExtremeLog]
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
                var form = businessObjectInfo.CurrentForm;
				var shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otShift) as IShift;
                (shift as UIUDOBean).LoadFromForm(form);
				try
				{
                    // Same pattern as the add path: the update proceeds or stops on the validation
                    // result, and an exception is reported on the status bar and stops the update.
                    SetBubbleEvent((shift as UIUDOBean).LoadToFormBeforeUpdate(form));
				}
				catch (Exception ex)
				{
                    Connection.ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
                }
			}
			catch (Exception)
			{
				throw;
			}
		}

		[ExtremeLog]
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var form = businessObjectInfo.CurrentForm;
				var shift = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otShift) as IShift;
				(shift as UIUDOBean).LoadFromForm(form);
				(shift as UIUDOBean).LoadToForm(form);
				// Setting OK mode after LoadToForm shows the loaded record as unchanged, whatever
				// mode the field writes left behind.
				form.Mode = BoFormMode.fm_OK_MODE;
			}
			catch (Exception)
			{
				throw;
			}
		}

		[ExtremeLog]
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// The match is an exact, case-sensitive ordinal comparison.
				return businessObjectInfo.FormTypeEx == "DORBEFEN_Shift";
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}

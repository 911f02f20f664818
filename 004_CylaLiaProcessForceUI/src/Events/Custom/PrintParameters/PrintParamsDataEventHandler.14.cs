/*
 * Reacts to SAP Business One data events on the print-parameters form. HandleEvent selects that
 * form by its type, and only the before-add hook does any work: it freezes the form and, if that
 * fails, shows a status-bar error and clears the event's bubble flag, while the other hooks have
 * empty bodies.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
	class PrintParamsDataEventHandler : ApplicationDataEvent
	{
		public PrintParamsDataEventHandler() : base()
		{

		}

		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				Form form = businessObjectInfo.CurrentForm;
				try
				{
					// Freezing stops the form from redrawing, and the finally block below
					// unfreezes it whether or not an error was caught.
					form.Freeze(true);


				}
				catch (Exception ex)
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
					// In SAP Business One a false bubble flag cancels the pending add.
					SetBubbleEvent(false);
				}
				finally
				{
                    form.Freeze(false);
                }

			}
			catch (Exception error)
			{
				// A bare throw passes the exception on with its original stack trace intact.
				throw;
			}

		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
			}
			catch (Exception error)
			{
				throw;
			}
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
			}
			catch (Exception error)
			{
				throw;
			}

		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
			}
			catch (Exception error)
			{
				throw;
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
			}
			catch (Exception error)
			{
				throw;
			}
		}

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the print-parameters form (type "DORBEFEN_PrtParams") is handled; a false result
            // here means every data event of other forms skips this handler.
            bool _BubbleEvent = businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";

            return _BubbleEvent;

		}
	}
}

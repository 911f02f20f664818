/*
 * Before a record is added on the print-parameters form, freezes and then unfreezes that form; if
 * freezing throws, it shows a status-bar error and passes false to SetBubbleEvent. The update,
 * delete and after-add hooks have empty try blocks that only rethrow.
 */
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Handles data events only for forms whose FormTypeEx is "DORBEFEN_PrtParams", as decided by
    /// HandleEvent.
    /// </summary>
    internal class PrintParamsDataEventHandler : ApplicationDataEvent
    {
        public PrintParamsDataEventHandler()
        { }
        
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing stops the form from redrawing while it is frozen.
                    form.Freeze(true);
                }
                catch (System.Exception exc)
                {
                    // The message key is shown together with the exception's own text.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    // This runs whether or not Freeze succeeded, so this method never leaves the
                    // form frozen.
                    form.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                // A bare throw rethrows with the original stack trace intact.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // String == is an exact, case-sensitive comparison, so a null FormTypeEx or one
                // that differs only in case returns false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_PrtParams";
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
    }
}

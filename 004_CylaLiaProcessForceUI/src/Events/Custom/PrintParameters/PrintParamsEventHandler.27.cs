/*
 * Overrides five before-event callbacks of ApplicationItemEvent from the SAPbouiCOM item-event
 * model, each with an empty body, so none of them reads the form ID or event or calls the base
 * implementation.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Intercommunication.I18N;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
  class PrintParamsEventHandler : ApplicationItemEvent
  {
    public PrintParamsEventHandler() : base()
    {
    }

    #region Pressed

    /// <summary>
    /// The itemEvent passed by ref is never touched, so the caller gets it back unchanged.
    /// </summary>
    public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }
    #endregion

    #region KeyDown
    public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }
    #endregion

    #region GotFocus
    public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }
    #endregion
    #region LostFocus

    public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    #endregion
    #region combo select
    public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }
    #endregion
  }
}

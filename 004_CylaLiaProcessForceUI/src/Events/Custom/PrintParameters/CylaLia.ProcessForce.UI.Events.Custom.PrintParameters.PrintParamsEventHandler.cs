/*
 * Overrides five after-event hooks of ApplicationItemEvent with empty bodies, so the matrix link,
 * collapse, validate, matrix load and data source load events run no code here.
 */
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters;
/// <summary>
/// Internal, so only code in this assembly can create or register this handler.
/// </summary>
internal class PrintParamsEventHandler : ApplicationItemEvent
{
  public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
  {
  }
  public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
  {
  }
  public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
  {
  }
  public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
  {
  }
  public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
  {
  }
}

/*
 * Handles combo-box selection events for forms of the type named in the EnableEvent attribute, as
 * one part of a partial event-handler class. The after-phase handler acts only when the event
 * reports a changed item. It then picks one handler by item UID and passes it the current form.
 * The before-phase handler reacts to just one combo. Any exception is rethrown unchanged.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Production.DataForms;
using CylaLia.ProcessForce.UI.Forms.Reports.TechnologiesAndTechInstructions;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Production.SearchForms;
using CylaLia.ProcessForce.UI.Forms.Main.SearchForms.SearchForms.Suites;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// When ItemChanged is false, or the UID matches no case, nothing happens. Each combo on
        /// the operation-properties, resource-properties, information and operation-bind tabs gets
        /// its own handler.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged)
                {
                    SAPbouiCOM.Form f = null;
                    f = itemEvent.CurrentForm;
                    switch (itemEvent.ItemUID)
                    {
                        case ("rtgOPCbx"):
                            Routings_PropertiesForOperationTab_RoutingComboBoxChanged(f);
                            break;
                        case ("operOPCbx"):
                            RoutingsPropertiesForOperationTabOperationComboBoxChanged(f);
                            break;
                        case ("rtgRPCbx"):
                            RoutingsResourcePropertiesTabRoutingComboBoxChanged(f);
                            break;
                        case ("operRPCbx"):
                            RoutingsResourcePropertiesTabOperationComboBoxChanged(f);
                            break;
                        case ("resRPCbx"):
                            RoutingsResourcePropertiesTabResourceComboBoxChanged(f);
                            break;
                        case ("rtgInCbx"):
                            RoutingsInformationsTabRoutingComboBoxChanged(f);
                            break;
                        case ("rtgOBCbx"):
                            OperationBindRoutingComboBoxChanged(f);
                            break;
                        case ("rtgOBPCbx"):
                            OperationBindPropertiesComboBoxChanged(f);
                            break;
                        case ("oprOBCbx"):
                            OperationBindOperationComboBoxChanged(f);
                            break;
                        case ("OBPoprCbx"):
                            OperationBindPropertiesTabOperationComboBoxChanged(f);
                            break;
                        case ("OBDirCbx"):
                            OperationBindPropertiesTabDirectionComboBoxChanged(f);
                            break;
                        case ("OBItmCbx"):
                            OperationBindPropertiesTabItemComboBoxChanged(f);
                            break;
                        // For the grid OprRscGrd, the selected routing-operation bind is cleared
                        // only when the changed column is U_IssueType. Changes in any other column
                        // of that grid pass through with no effect.
                        case ("OprRscGrd"):
                            if (itemEvent.ColUID == "U_IssueType")
                                ClearSelectedRoutingOperationBind(f);
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, so failures inside the called
                // handlers reach the caller as raised.
                throw;
            }
        }

        /// <summary>
        /// Runs in the before phase of the same combo event. It filters on ItemChanged the same way
        /// and handles only rtgInCbx.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged)
                {
                    var f = itemEvent.CurrentForm;
                    switch (itemEvent.ItemUID)
                    {
                        case ("rtgInCbx"):
                            // Tech instructions are written into the UDS here, in the before
                            // phase, while the form still holds the routing that was selected
                            // before this change.
                            SetTechInstructionsIntoUDS(itemEvent.CurrentForm);
                            break;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

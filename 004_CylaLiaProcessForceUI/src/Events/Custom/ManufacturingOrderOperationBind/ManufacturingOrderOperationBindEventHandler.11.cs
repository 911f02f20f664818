/*
 * Opens the report form that lists all operations for one manufacturing order component and stores
 * the calling form's context for it, and finds a component's item code from its type code and line
 * number. Both helpers are static members of the event handler class.
 */
using CylaLia.Core.DI;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderOperationBind;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    internal partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Any exception, from loading the form onward, goes to ExceptionHandler.RegisterError
        /// instead of propagating, so the caller gets no signal of failure.
        /// </summary>
        private static void OpenAllOperationsForComponentReport(string parentFormId, decimal fullQuantity, string gridId, int dtrow, IManufacturingOrder udo, int ioOprCode, int baseLine, ManufacturingComponentType manufacturingComponentType, string routingCode) {
            try {
                Form form = FormDispatcher.Dispatch("DORBEFEN_MOOBREP").LoadForm();
                form.DataSources.UserDataSources.Item("MOorBOM").Value = "MO";
                ManufacturingOrderOperationBindAllOperationForComponentForm.FillTheForm(form, udo, manufacturingComponentType, fullQuantity, baseLine
                    , routingCode);
                // These values are keyed by the new form's UniqueID, so later handlers on that
                // form can find the parent form, order, grid, edited row and operation code; they
                // are stored only after FillTheForm has run.
                FormDataHolder.SetResource(form.UniqueID, "parentForm", parentFormId);
                FormDataHolder.SetResource(form.UniqueID, "MO", udo);
                FormDataHolder.SetResource(form.UniqueID, "gridId", gridId);
                FormDataHolder.SetResource(form.UniqueID, "editedRowGrid", dtrow);
                FormDataHolder.SetResource(form.UniqueID, "ioOprCode", ioOprCode);
            }
            catch (Exception ex) {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        [Log]
        public static string GetItemCodeOfMOComponent(IManufacturingOrder udo, object itemType, int baseLine) {
            int BaseLine = baseLine;
            switch (itemType) {
                case "IT":
                case "Item":
                    // If several lines share a line number, the first one wins, as with every
                    // other type; for example, "IT" with baseLine 3 returns the first item whose
                    // U_LineNum is 3.
                    if (udo.Items.Any(x => x.U_LineNum == BaseLine)) return udo.Items.First(x => x.U_LineNum == BaseLine).U_ItemCode;
                    break;
                case "CP":
                case "Cooproduct":
                    if (udo.Coproducts.Any(x => x.U_LineNum == BaseLine)) return udo.Coproducts.First(x => x.U_LineNum == BaseLine).U_ItemCode;
                    break;
                case "SC":
                case "Scrap":
                    if (udo.Scraps.Any(x => x.U_LineNum == BaseLine)) return udo.Scraps.First(x => x.U_LineNum == BaseLine).U_ItemCode;
                    break;
                case "PH":
                case "Phantom":
                    if (udo.Phantoms.Any(x => x.U_LineNum == BaseLine)) return udo.Phantoms.First(x => x.U_LineNum == BaseLine).U_ItemCode;
                    break;
            }
            // An empty string means no component was found; callers cannot tell a missing line
            // from an unknown type.
            return "";
        }


    }
}

/*
 * Handles clicks on matrix context-menu entries whose uid has the form prefix|formType|child, for
 * example add|DORBEFEN_OBOMCode|X. For a bill-of-materials or manufacturing-order form it creates
 * a document object and loads the child rows from the form. It then inserts or removes one row at
 * the index held in the form's SelRow user data source and writes the rows back to the form. Every
 * exception is swallowed, including a uid without two '|' separators or a non-numeric SelRow, and
 * the click is never cancelled here.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    internal class MatrixContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public MatrixContextMenuEventHandler()
        {
        }

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                Form form = menuEvent.CurrentForm;
                // Split yields [prefix, formType, child]. Index 2 names the child the row
                // operation applies to.
                string[] UIDsparams = menuEvent.MenuUID.Split('|');
                if (menuEvent.MenuUID.StartsWith("add"))
                {
                    if (UIDsparams[1] == "DORBEFEN_OBOMCode")
                    {
                        // The document is created with an empty key and filled from the form's
                        // rows for the given child before the row is added.
                        IBillOfMaterial bom = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.etBillOfMaterial) as IBillOfMaterial;
                        (bom as UIUDOBean).LoadFromForm(form, UIDsparams[2]);
                        // SelRow holds the row index as text. int.Parse throws on an empty or
                        // non-numeric value, and the catch below absorbs it, so no rows are
                        // written back.
                        int row = int.Parse(form.DataSources.UserDataSources.Item("SelRow").Value);
                        (bom as UIBillOfMaterial).AddRowInChild(UIDsparams[2], row);
                        (bom as UIUDOBean).LoadToForm(form, UIDsparams[2]);
                    }
                    else if (UIDsparams[1] == "DORBEFEN_ManufacOrd")
                    {
                        // For manufacturing orders, the name used to load and write the form comes
                        // from GetChildName(child), while AddRowInChild and DeleteRowInChild take
                        // the raw child value from the uid.
                        IManufacturingOrder mor = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.etManufacturingOrder) as IManufacturingOrder;
                        (mor as UIUDOBean).LoadFromForm(form, (mor as IUIManufacturingOrder).GetChildName(UIDsparams[2]));
                        int row = int.Parse(form.DataSources.UserDataSources.Item("SelRow").Value);
                        (mor as IUIManufacturingOrder).AddRowInChild(UIDsparams[2], row);
                        (mor as UIUDOBean).LoadToForm(form, (mor as IUIManufacturingOrder).GetChildName(UIDsparams[2]));
                    }
                }
                else if (menuEvent.MenuUID.StartsWith("del"))
                {
                    if (UIDsparams[1] == "DORBEFEN_OBOMCode")
                    {
                        IBillOfMaterial bom = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.etBillOfMaterial) as IBillOfMaterial;
                        (bom as UIUDOBean).LoadFromForm(form, UIDsparams[2]);
                        int row = int.Parse(form.DataSources.UserDataSources.Item("SelRow").Value);
                        (bom as UIBillOfMaterial).DeleteRowInChild(UIDsparams[2], row);
                        (bom as UIUDOBean).LoadToForm(form, UIDsparams[2]);
                        // After a bill-of-materials delete, the form is switched to update mode.
                        // The manufacturing-order delete leaves the mode as it is.
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (UIDsparams[1] == "DORBEFEN_ManufacOrd")
                    {
                        IManufacturingOrder mor = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.etManufacturingOrder) as IManufacturingOrder;
                        (mor as UIUDOBean).LoadFromForm(form, (mor as IUIManufacturingOrder).GetChildName(UIDsparams[2]));
                        int row = int.Parse(form.DataSources.UserDataSources.Item("SelRow").Value);
                        (mor as IUIManufacturingOrder).DeleteRowInChild(UIDsparams[2], row);
                        (mor as UIUDOBean).LoadToForm(form, (mor as IUIManufacturingOrder).GetChildName(UIDsparams[2]));
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Nothing runs after the click. All the work happens in the before handler.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}

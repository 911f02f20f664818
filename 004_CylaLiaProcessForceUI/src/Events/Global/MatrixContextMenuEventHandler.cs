/*
 * Adds or deletes a row in a child table of a bill of materials or manufacturing order on the
 * current form, reacting to a matrix context-menu click before it is processed. The menu UID is
 * split on '|': its prefix picks add or delete, the second part picks the document kind, and the
 * third names the child. Each branch creates an empty document, loads that child from the form,
 * edits it at the row index in the "SelRow" user data source, and writes it back. Any exception
 * raised along the way is caught and ignored.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.Extensions;
using PostSharp.Patterns.Diagnostics;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    internal class MatrixContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public MatrixContextMenuEventHandler()
        { 
        }

        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                var form = menuEvent.CurrentForm;
                // For example "add|DORBEFEN_OBOMCode|T" gives ["add", "DORBEFEN_OBOMCode", "T"]. A
                // UID with fewer than three parts throws on indexing and ends in the empty catch.
                var splitted = menuEvent.MenuUID.Split(new char[] { '|' });
                // UIDs starting with neither "add" nor "del", or naming another document kind,
                // leave the form untouched.
                if (menuEvent.MenuUID.StartsWith("add"))
                {
                    if (splitted[1] == "DORBEFEN_OBOMCode")
                    {
                        IBillOfMaterial o = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.btBillOfMaterials) as API.Documents.BillOfMaterials.IBillOfMaterial;
                        o.LoadFromForm(form, new string[] { splitted[2] });
                        // SelRow must hold an integer text, otherwise int.Parse throws before the
                        // document is changed or written back.
                        var selRow = int.Parse(form.DataSources.UserDataSources.Item("SelRow").Value);
                        (o as IUIBillOfMaterial).AddRowInChild(splitted[2], selRow);
                        // Only the named child is written back, so the rest of the form keeps its
                        // values.
                        o.LoadToForm(form, new string[] { splitted[2] });
                    }
                    else if (splitted[1] == "DORBEFEN_ManufacOrd")
                    {
                        IManufacturingOrder o = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.manufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
                        (o as UIUDOBean).LoadFromForm(form, new string[] { (o as IUIManufacturingOrder).GetChildName(splitted[2]) });
                        var selRow = int.Parse(form.DataSources.UserDataSources.Item("SelRow").Value);
                        (o as IUIManufacturingOrder).AddRowInChild(splitted[2], selRow);
                        (o as UIUDOBean).LoadToForm(form, new string[] { (o as IUIManufacturingOrder).GetChildName(splitted[2]) });
                    }
                }
                else if (menuEvent.MenuUID.StartsWith("del"))
                {
                    if (splitted[1] == "DORBEFEN_OBOMCode")
                    {
                        IBillOfMaterial o = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.btBillOfMaterials) as API.Documents.BillOfMaterials.IBillOfMaterial;
                        o.LoadFromForm(form, new string[] { splitted[2] });
                        var selRow = int.Parse(form.DataSources.UserDataSources.Item("SelRow").Value);
                        (o as IUIBillOfMaterial).DeleteRowInChild(splitted[2], selRow);
                        o.LoadToForm(form, new string[] { splitted[2] });
                        // Only this branch sets update mode after the edit, so the form reports a
                        // pending change to save.
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (splitted[1] == "DORBEFEN_ManufacOrd")
                    {
                        IManufacturingOrder o = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.manufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
                        (o as UIUDOBean).LoadFromForm(form, new string[] { (o as IUIManufacturingOrder).GetChildName(splitted[2]) });
                        var selRow = int.Parse(form.DataSources.UserDataSources.Item("SelRow").Value);
                        (o as IUIManufacturingOrder).DeleteRowInChild(splitted[2], selRow);
                        (o as UIUDOBean).LoadToForm(form, new string[] { (o as IUIManufacturingOrder).GetChildName(splitted[2]) });
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// No work is needed after the click.
        /// </summary>
        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}

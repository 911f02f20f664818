/*
 * Shows manufacturing orders in two SAP Business One form data tables, ParentData for ParentMORs
 * and ChildData for SelectedChildMORs, and reads the user's split settings back from them. Rows
 * are built as XML in the data table's serialized layout and loaded in one call. LoadFromForm
 * parses the tables back by row position, so the lists must keep the order they had when loaded.
 * UpdateChilds spreads a parent's split quantities down to its children through BOM recalculation.
 * GetChildsRecurrency gathers every descendant of the parent orders.
 */
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    partial class SplitModel
    {
        /// <summary>
        /// Rebuilds ChildData with one row per entry of SelectedChildMORs, in list order, showing
        /// each order's current split count, per-order quantity and residue.
        /// </summary>
        internal void LoadChildMorToForm(SAPbouiCOM.Form frm)
        {
            try
            {
                // Freezing stops the form redrawing while the table is cleared and refilled; the
                // finally block unfreezes it even when the exception is rethrown.
                frm.Freeze(true);
                SAPbouiCOM.DataTable dt = frm.DataSources.DataTables.Item("ChildData");
                int index = 0;
                dt.Rows.Clear();

                // The XML follows the data table's serialized shape: a DataTable element with the
                // table Uid, a Rows element, and for each Row a Cells list of ColumnUid/Value
                // pairs.
                XElement xml = new XElement("DataTable", new XAttribute("Uid", "ChildData"));
                XElement rows = new XElement("Rows");
                xml.Add(rows);

                for (int i = 0; i < SelectedChildMORs.Count; i++)
                {
                    var d = SelectedChildMORs[i];
                    var defSeries = 0;
                    // An order with Series 0 gets a series from SetDefaultSeries before its row is
                    // built.
                    if (d.Series == 0)
                    {
                        if (defSeries == 0)
                        {
                            d.SetDefaultSeries();
                            defSeries = d.Series;
                        }
                        else
                        {
                            d.Series = defSeries;
                        }
                    }
                    var serie = d.Series;

                    XElement row = new XElement("Row");
                    XElement cells = new XElement("Cells");
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "Create"), new XElement("Value", "Y")));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "Level"), new XElement("Value", d.Level)));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "DocNum"), new XElement("Value", d.DocNum)));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "DocEntry"), new XElement("Value", d.DocEntry)));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "ItemCode"), new XElement("Value", d.U_ItemCode)));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "Revision"), new XElement("Value", d.U_Revision)));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "Warehouse"), new XElement("Value", d.U_Warehouse)));
                    // Quantities use six decimals and invariant culture so the separator is always
                    // a dot, e.g. 12.5 becomes "12.500000"; LoadFromForm parses them back with the
                    // same culture.
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "Quantity"), new XElement("Value", d.U_Quantity.ToString("0.000000", CultureInfo.InvariantCulture))));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "NoOfMors"), new XElement("Value", d.SplitNrOfMors.ToString())));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "MorQty"), new XElement("Value", d.SplitMORQty.ToString("0.000000", CultureInfo.InvariantCulture))));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "ResidueQty"), new XElement("Value", d.SplitResidueQty.ToString("0.000000", CultureInfo.InvariantCulture))));

                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "Key"), new XElement("Value", d.Key)));

                    row.Add(cells);

                    rows.Add(row);
                    index += 1;
                }

                XDocument doc = new XDocument(xml);
                doc.Declaration = new XDeclaration("1.0", "UTF-16", null);

                // dxs_DataOnly loads only row values, so the form's table must already define
                // columns with these exact UIDs.
                dt.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, doc.ToString());
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        /// <summary>
        /// Returns the company's quantity accuracy setting from the admin info, read through the
        /// shared company connection.
        /// </summary>
        public static int GetQtyDecimalPlaces()
        {
            return ConnectionHolder.Company.GetCompanyService().GetAdminInfo().AccuracyofQuantities;
        }
        /// <summary>
        /// Rebuilds ParentData with one row per ParentMORs entry, in list order, always starting
        /// from an unsplit default rather than the order's stored split values.
        /// </summary>
        internal void LoadToForm(SAPbouiCOM.Form frm)
        {
            try
            {
                frm.Freeze(true);

                SAPbouiCOM.DataTable dt = frm.DataSources.DataTables.Item("ParentData");
                dt.Rows.Clear();
                int index = 0;
                
                XElement xml = new XElement("DataTable", new XAttribute("Uid", "ParentData"));
                XElement rows = new XElement("Rows");
                xml.Add(rows);

                for (int i = 0; i < ParentMORs.Count; i++)
                {
                    var d = ParentMORs[i];
                    var defSeries = 0;
                    if (d.Series == 0)
                    {
                        if (defSeries == 0)
                        {
                            d.SetDefaultSeries();
                            defSeries = d.Series;
                        }
                        else
                        {
                            d.Series = defSeries;
                        }
                    }
                    var serie = d.Series;

                    XElement row = new XElement("Row");
                    XElement cells = new XElement("Cells");
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "Create"), new XElement("Value", "Y")));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "Level"), new XElement("Value", d.Level)));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "DocNum"), new XElement("Value", d.DocNum)));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "DocEntry"), new XElement("Value", d.DocEntry)));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "ItemCode"), new XElement("Value", d.U_ItemCode)));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "Revision"), new XElement("Value", d.U_Revision)));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "Warehouse"), new XElement("Value", d.U_Warehouse)));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "Quantity"), new XElement("Value", d.U_Quantity.ToString("0.000000", CultureInfo.InvariantCulture))));
                    // Default split: one order carrying the full quantity, e.g. quantity 100 shows
                    // NoOfMors 1 and MorQty 100.000000.
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "NoOfMors"), new XElement("Value", "1")));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "MorQty"), new XElement("Value", d.U_Quantity.ToString("0.000000", CultureInfo.InvariantCulture))));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "ResidueQty"), new XElement("Value", new object[] { "0.000000", CultureInfo.InvariantCulture })));

                    // Only parent rows carry the update-parent-reference and clone-sales-reference
                    // flags, and LoadFromForm reads them back only for parents.
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "UpdatePrRef"), new XElement("Value", "Y")));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "CloneSalesRef"), new XElement("Value", "Y")));
                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "CloneSalesRef"), new XElement("Value", "Y")));

                    cells.Add(new XElement("Cell", new XElement("ColumnUid", "Key"), new XElement("Value", d.Key)));


                    

                    row.Add(cells);

                    rows.Add(row);
                    index += 1;
                }

                XDocument doc = new XDocument(xml);
                doc.Declaration = new XDeclaration("1.0", "UTF-16", null);

                dt.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, doc.ToString());
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                frm.Freeze(false);
            }
        }


        /// <summary>
        /// Finds basedMOR by reference in ParentMORs, then in ChildMORs, and does nothing if it is
        /// in neither. Otherwise it stores splitMode on it and recomputes the split values of its
        /// direct children. It then recurses into each child so the whole subtree follows.
        /// </summary>
        internal void UpdateChilds(ManufacturingOrder basedMOR, SplitMode splitMode)
        {
            var pr = ParentMORs.Where(p => p == basedMOR).FirstOrDefault();
            if(pr == null)
            {
                pr = ChildMORs.Where(p => p == basedMOR).FirstOrDefault();

            }
            if (pr != null)
            {
                pr.SplitMode = splitMode;
                var childs = ChildMORs.Where(c => c.Parents.Contains(basedMOR)).ToList();
                if (childs != null && childs.Count > 0)
                {
                    // A new order document takes the parent's BOM, series and per-order quantity;
                    // RecalcFormulasNew then fills Items with component results for that quantity.
                    IManufacturingOrder mo = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ManufacturingOrder);
                    mo.U_BOMCode = pr.U_BOMCode;
                    mo.Series = pr.Series;
                    mo.U_Quantity = pr.SplitMORQty;
                    mo.RecalcFormulasNew();
                    foreach (var child in childs)
                    {
                        // A child is matched to a BOM line by item code and revision. A child with
                        // no matching line keeps its values and is not recursed into.
                        var item = mo.Items.Where(c => c.U_ItemCode == child.U_ItemCode && c.U_Revision == child.U_Revision).FirstOrDefault();
                        if (item != null && !String.IsNullOrEmpty(item.U_ItemCode))
                        {
                            child.SplitMORQty = item.U_Result;
                            // Children take the parent's order count, so each split parent order
                            // has a matching set of child orders.
                            child.SplitNrOfMors = pr.SplitNrOfMors;
                            // With a residue, the document is recalculated at the residue quantity
                            // to read the child's residue, then set back to SplitMORQty so the
                            // next child in the loop reads per-order results again.
                            if (pr.SplitResidueQty > 0)
                            {
                                mo.U_Quantity = pr.SplitResidueQty;
                                mo.RecalcFormulasNew();
                                child.SplitResidueQty = item.U_Result;
                                mo.U_Quantity = pr.SplitMORQty;
                                mo.RecalcFormulasNew();
                            }
                            else
                            {
                                child.SplitResidueQty = 0;
                            }
                            // The child becomes the next base; its freshly set SplitMORQty drives
                            // the document built for its own children.
                            UpdateChilds(child, splitMode);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Serializes both tables with GetAsXML and turns each Row into a dictionary from ColumnUid
        /// to Value. Row i is applied to list entry i, so row counts and order must match the lists
        /// as loaded. A missing row throws out of range, and a non-numeric count or quantity throws
        /// on Parse.
        /// </summary>
        internal void LoadFromForm(SAPbouiCOM.Form frm)
        {
            var dtParent = frm.DataSources.DataTables.Item("ParentData");

            var dtChild = frm.DataSources.DataTables.Item("ChildData");

            var parentDoc = System.Xml.Linq.XDocument.Parse(dtParent.GetAsXML())
             .Descendants("Row")
             .Select(p => p.Descendants("Cell")
             .Select(k => new
             {
                 col = k.Element("ColumnUid").Value,
                 val = k.Element("Value").Value
             }).ToDictionary(o => o.col.ToString(), o => o.val.ToString())).ToList();

            var childDoc = System.Xml.Linq.XDocument.Parse(dtChild.GetAsXML())
             .Descendants("Row")
             .Select(p => p.Descendants("Cell")
             .Select(k => new
             {
                 col = k.Element("ColumnUid").Value,
                 val = k.Element("Value").Value
             }).ToDictionary(o => o.col.ToString(), o => o.val.ToString())).ToList();
            var mi = 0;
            var ci = 0;
            foreach (var m in ParentMORs)
            {
                var r = parentDoc[mi];
                // Only the exact value "Y" counts as checked; any other value means false.
                m.Create = r["Create"] == "Y";
                m.UpdateParentReference= r["UpdatePrRef"] == "Y";
                m.CloneSalesReference = r["CloneSalesRef"] == "Y";

                m.SplitNrOfMors = int.Parse(r["NoOfMors"]);
                // Invariant culture matches the six-decimal format written by the load methods.
                m.SplitMORQty = double.Parse(r["MorQty"], CultureInfo.InvariantCulture);
                m.SplitResidueQty = double.Parse(r["ResidueQty"], CultureInfo.InvariantCulture);
                mi++;
            }

            foreach (var m in SelectedChildMORs)
            {
                var r = childDoc[ci];
                m.Create = r["Create"] == "Y";
                m.SplitNrOfMors = int.Parse(r["NoOfMors"]);
                m.SplitMORQty = double.Parse(r["MorQty"], CultureInfo.InvariantCulture);
                m.SplitResidueQty = double.Parse(r["ResidueQty"], CultureInfo.InvariantCulture);
                ci++;
            }
            SynchronizeChilds();
        }

        private void SynchronizeChilds()
        {
            foreach (var item in SelectedChildMORs)
            {
                var x = ChildMORs.Where(c => c.DocEntry == item.DocEntry).FirstOrDefault();
                if (x != null)
                {
                    var t = item;
                }
            }
        }

        /// <summary>
        /// Collects descendants of parentMors from allMors level by level. The first call, with a
        /// null or empty list, adds the direct children of each parent. Each later call adds orders
        /// whose Parents include any collected order and that are not yet in the list. Recursion
        /// stops once a pass adds nothing. Example: B is a child of A and C a child of B; the calls
        /// give [B], then [B, C], then no change, so [B, C] is returned.
        /// </summary>
        internal static List<ManufacturingOrder> GetChildsRecurrency(List<ManufacturingOrder> childMors, List<ManufacturingOrder> parentMors, List<IManufacturingOrder> allMors)
        {
            // A non-null childMors is extended in place, so the caller's list and the returned
            // list are the same object.
            var childs = childMors ?? new List<ManufacturingOrder>();
            var presentChilds = childs.Count;
            if (presentChilds == 0)
            {
                foreach (var parentMor in parentMors)
                {
                    childs
                    .AddRange(allMors
                    .Where(l => (l as ManufacturingOrder).Parents.Contains(parentMor) && !childs.Any(c => c == l as ManufacturingOrder))
                    .ToList()
                    .ConvertAll(o => (ManufacturingOrder)o));

                }
            }
            else
            {
                // New orders go into a separate list and are appended after the loop, because
                // adding to childs while it is being enumerated would throw.
                var child = new List<ManufacturingOrder>();
                foreach (var parentMor in childs)
                {
                    child
                    .AddRange(allMors
                    .Where(m => (m as ManufacturingOrder).Parents.Contains(parentMor) && !childs.Any(c => c == m as ManufacturingOrder) && !child.Any(c => c == m as ManufacturingOrder))
                    .ToList()
                    .ConvertAll(o => (ManufacturingOrder)o));

                }
                childs.AddRange(child);
            }
            
            // Comparing the count from before this pass is the stop condition: equal means no new
            // descendants were found.
            return presentChilds == childs.Count ? childs : GetChildsRecurrency(childs, parentMors, allMors);
        }


        /// <summary>
        /// Resets every child to the unsplit default, one order of its full quantity with no
        /// residue, the same default LoadToForm shows for parents.
        /// </summary>
        internal void InitializeChilds()
        {
            foreach (var m in ChildMORs)
            {
                m.SplitNrOfMors = 1;
                m.SplitResidueQty = 0;
                m.SplitMORQty = m.U_Quantity;
            }
        }

        /// <summary>
        /// Creates an order document with the BOM code and series of each parent that has at least
        /// one child in ChildMORs, and of each child that is itself a parent of another child.
        /// </summary>
        internal void InitializeManOrdersDictionary()
        {
            foreach (var m in ParentMORs.Where(p => ChildMORs.Any(c => c.Parents.Contains(p))))
            {
                IManufacturingOrder x = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ManufacturingOrder);
                x.U_BOMCode = m.U_BOMCode;
                x.Series = m.Series;
            }

            foreach (var m in ChildMORs.Where(p => ChildMORs.Any(c => c.Parents.Contains(p))))
            {
                IManufacturingOrder y = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ManufacturingOrder);
                y.U_BOMCode = m.U_BOMCode;
                y.Series = m.Series;
            }
        }
    }
}

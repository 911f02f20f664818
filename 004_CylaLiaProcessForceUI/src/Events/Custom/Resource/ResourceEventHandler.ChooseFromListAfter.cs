/*
 * Copies the values a user picks in a choose-from-list dialog into the resource form, after the
 * dialog closes. Most branches build a fresh resource document through the factory, fill it from
 * the form with LoadFromForm, change the picked fields, and write it back with LoadToForm. The
 * form is the only state they share, so every editing branch keeps that read, change, write order.
 * Forms not in add mode are then switched to update mode. The warehouse pickers also clear
 * dependent bin fields and enable or disable a bin input, the property pickers can fill several
 * matrix lines, and the hidden costing picker opens another master-data form.
 */
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Links;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Degignators;
using System;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.UDO.OPFH;
using CylaLia.ProcessForce.API.UDO.OPOR;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    /// <summary>
    /// Binds this handler to item events of the resource master-data form type "DORBEFEN_Resource".
    /// </summary>
    [EnableEvent("DORBEFEN_Resource")]
    partial class ResourceEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Runs after a choose-from-list selection is confirmed and picks a branch by comparing the
        /// picker's ChooseFromListUID with fixed strings. The checks are separate ifs, not
        /// else-ifs, but a UID can equal only one string, so at most one branch does work. A return
        /// inside a branch leaves the whole method. Apart from the property pickers, each branch
        /// reads only row 0 of the selection.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

            // Any exception from the branches reaches the catch at the end of the method. The
            // costing branch is the exception to this, because it handles its own errors.
            try
            {

                // Events that carry no choose-from-list data are ignored.
                if (itemEvent.CFL_Event != null)
                {
                    var addedCFL = itemEvent.CFL_Event;
                    var selected = addedCFL.SelectedObjects;
                    // A missing selection, or one with zero rows, changes nothing on the form.
                    if (selected != null && selected.Rows.Count > 0)
                    {


                        // Primary bin picker. The bin's numeric AbsEntry goes to U_BinAbs and its
                        // BinCode goes to the display property BinCode, so the key and the shown
                        // text come from the same selected row.
                        if (addedCFL.ChooseFromListUID == "DORBEFEN_Bin")
                        {
                            // The form reference from CurrentForm is released by the finally
                            // below, including when loading or writing fails.
                            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

                            try
                            {
                                // A new document is created for each event, and it is filled only
                                // from the form. No value from an earlier event carries over.
                                IResource oResourceType = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Resource) as IResource);
                                // The form is read before the picked value is set, so the
                                // write-back carries the user's other unsaved entries along with
                                // the new bin.
                                oResourceType.LoadFromForm(oForm, true);
                                (oResourceType).U_BinAbs = selected.GetValue("AbsEntry", 0);
                                (oResourceType as API.Documents.Resource.Resource).BinCode = selected.GetValue("BinCode", 0);

                                // Writes the whole document back to the form, including the two
                                // bin values just set.
                                oResourceType.LoadToForm(oForm);
                                // Outside add mode, switching to update mode marks the record as
                                // changed so the change can be saved. In add mode the record is
                                // saved by adding, so the mode is left as it is.
                                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {

                                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }

                            }
                            finally
                            {
                                // Releases the COM form object. Every path through the try reaches
                                // this line.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                            }
                        }
                        // Second bin picker. It works like the primary bin branch but writes the
                        // R-prefixed pair, U_RBinAbs and RBinCode.
                        if (addedCFL.ChooseFromListUID == "DORBEFEN_RBin")
                        {
                            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

                            try
                            {
                                IResource oResourceType = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Resource) as IResource);
                                oResourceType.LoadFromForm(oForm, true);
                                (oResourceType).U_RBinAbs = selected.GetValue("AbsEntry", 0);
                                (oResourceType as API.Documents.Resource.Resource).RBinCode = selected.GetValue("BinCode", 0);

                                oResourceType.LoadToForm(oForm);
                                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {

                                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }

                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                            }
                        }
                        // Primary warehouse picker. It stores WhsCode and resets the bin pair to 0
                        // and an empty string, so a bin picked under the old warehouse is not kept
                        // with the new one.
                        if (addedCFL.ChooseFromListUID == "DORBEFEN_Whs")
                        {
                            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

                            try
                            {
                                IResource oResourceType = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Resource) as IResource);
                                // Reading the form first keeps the user's other unsaved edits when
                                // the cleared bin values are written back.
                                oResourceType.LoadFromForm(oForm, true);
                                (oResourceType).U_WhsCode = selected.GetValue("WhsCode", 0).ToString();
                                (oResourceType).U_BinAbs = 0;
                                (oResourceType as API.Documents.Resource.Resource).BinCode = "";

                                oResourceType.LoadToForm(oForm);
                                // The bin input wBhsCod is enabled only when the warehouse code is
                                // non-empty and CkeckBinEbabledWarehouse returns true for it. An
                                // empty code short-circuits, so the check is not called and the
                                // input is disabled. The check runs after LoadToForm, on the code
                                // just written.
                                if (!string.IsNullOrEmpty(oResourceType.U_WhsCode) && CylaLia.Core.DI.Tools.ItemUtils.CkeckBinEbabledWarehouse("", oResourceType.U_WhsCode))
                                {
                                    oForm.Items.Item("wBhsCod").Enabled = true;

                                }
                                else
                                {
                                    oForm.Items.Item("wBhsCod").Enabled = false;
                                }
                                // Same mode rule as the bin branches, applied after the input has
                                // been enabled or disabled.
                                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {

                                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }

                            }
                            finally
                            {
                                // Releases the form on every path, including when the warehouse
                                // check throws.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                            }
                        }
                        // Second warehouse picker. It mirrors the primary warehouse branch using
                        // U_RWhsCode, U_RBinAbs, RBinCode and the input RBwhsCod.
                        if (addedCFL.ChooseFromListUID == "DORBEFEN_RWhs")
                        {
                            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

                            try
                            {
                                IResource oResourceType = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Resource) as IResource);
                                oResourceType.LoadFromForm(oForm, true);
                                (oResourceType).U_RWhsCode = selected.GetValue("WhsCode", 0).ToString();
                                (oResourceType).U_RBinAbs = 0;
                                (oResourceType as API.Documents.Resource.Resource).RBinCode = "";

                                oResourceType.LoadToForm(oForm);
                                // Same enable rule as the primary warehouse, applied to RBwhsCod
                                // from the second warehouse code.
                                if (!string.IsNullOrEmpty(oResourceType.U_RWhsCode) && CylaLia.Core.DI.Tools.ItemUtils.CkeckBinEbabledWarehouse("", oResourceType.U_RWhsCode))
                                {
                                    oForm.Items.Item("RBwhsCod").Enabled = true;

                                }
                                else
                                {
                                    oForm.Items.Item("RBwhsCod").Enabled = false;
                                }
                                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {

                                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }

                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                            }
                        }
                        // Project picker. PrjCode from row 0 is stored in U_Project, and no
                        // display name is set.
                        if (addedCFL.ChooseFromListUID == "CFL_Project")
                        {
                            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

                            try
                            {
                                IResource oResourceType = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Resource) as IResource);
                                oResourceType.LoadFromForm(oForm, true);
                                (oResourceType).U_Project = selected.GetValue("PrjCode", 0).ToString();

                                // Writes back the project together with the other values read from
                                // the form.
                                oResourceType.LoadToForm(oForm);

                                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {

                                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                            }
                        }

                        // The five dimension pickers differ only in their target field. CFL_Dim1
                        // to CFL_Dim5 all read the OcrCode column and write it to U_OcrCode,
                        // U_OcrCode2, U_OcrCode3, U_OcrCode4 and U_OcrCode5.
                        if (addedCFL.ChooseFromListUID == "CFL_Dim1")
                        {
                            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

                            try
                            {
                                IResource oResourceType = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Resource) as IResource);
                                oResourceType.LoadFromForm(oForm, true);
                                (oResourceType).U_OcrCode = selected.GetValue("OcrCode", 0).ToString();

                                oResourceType.LoadToForm(oForm);

                                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {

                                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                            }
                        }
                        // Dimension 2 picker: OcrCode goes to U_OcrCode2.
                        if (addedCFL.ChooseFromListUID == "CFL_Dim2")
                        {
                            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

                            try
                            {
                                IResource oResourceType = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Resource) as IResource);
                                oResourceType.LoadFromForm(oForm, true);
                                (oResourceType).U_OcrCode2 = selected.GetValue("OcrCode", 0).ToString();

                                oResourceType.LoadToForm(oForm);

                                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {

                                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                            }
                        }
                        // Dimension 3 picker: OcrCode goes to U_OcrCode3.
                        if (addedCFL.ChooseFromListUID == "CFL_Dim3")
                        {
                            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

                            try
                            {
                                IResource oResourceType = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Resource) as IResource);
                                oResourceType.LoadFromForm(oForm, true);
                                (oResourceType).U_OcrCode3 = selected.GetValue("OcrCode", 0).ToString();

                                oResourceType.LoadToForm(oForm);

                                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {

                                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                            }
                        }
                        // Dimension 4 picker: OcrCode goes to U_OcrCode4.
                        if (addedCFL.ChooseFromListUID == "CFL_Dim4")
                        {
                            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

                            try
                            {
                                IResource oResourceType = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Resource) as IResource);
                                oResourceType.LoadFromForm(oForm, true);
                                (oResourceType).U_OcrCode4 = selected.GetValue("OcrCode", 0).ToString();

                                oResourceType.LoadToForm(oForm);

                                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {

                                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                            }
                        }
                        // Dimension 5 picker: OcrCode goes to U_OcrCode5.
                        if (addedCFL.ChooseFromListUID == "CFL_Dim5")
                        {
                            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

                            try
                            {
                                IResource oResourceType = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Resource) as IResource);
                                oResourceType.LoadFromForm(oForm, true);
                                (oResourceType).U_OcrCode5 = selected.GetValue("OcrCode", 0).ToString();

                                oResourceType.LoadToForm(oForm);

                                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {

                                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                            }
                        }
                        // Resource group picker. The code and the name are both read before the
                        // form is touched.
                        if (addedCFL.ChooseFromListUID == "CFL_RSC_GRP")
                        {
                            var codeValue = selected.GetValue("U_RscGrpCode", 0).ToString();
                            var nameValue = selected.GetValue("U_RscGrpName", 0).ToString();

                            // An empty group code returns at once. The form keeps its previous
                            // group and its mode.
                            if (String.IsNullOrEmpty(codeValue))
                            {
                                return;
                            }

                            var oForm = itemEvent.CurrentForm;
                            // Same load, change, write sequence as the branches above. Here
                            // String.Empty is passed where those branches pass "".
                            var resource = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Resource) as IResource;
                            resource.LoadFromForm(oForm, true);
                            // The code is stored in a field, while the name goes to
                            // ResourceGroupName on the concrete Resource type. The cast assumes
                            // the factory returned that type.
                            resource.U_RscGrpCode = codeValue;
                            ((API.Documents.Resource.Resource)resource).ResourceGroupName = nameValue;
                            resource.LoadToForm(oForm);
                            // Returning in add mode is the same rule as elsewhere, written as an
                            // early exit: only forms outside add mode are switched to update mode.
                            if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            {
                                return;
                            }

                            oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                        // Vendor picker. CardCode goes to U_VendorCode and CardName goes to
                        // DS_VendorName, and an empty CardCode returns without changes.
                        if (addedCFL.ChooseFromListUID == "CFL_VendorCode")
                        {
                            var code = selected.GetValue("CardCode", 0).ToString();
                            var name = selected.GetValue("CardName", 0).ToString();
                            if (String.IsNullOrEmpty(code))
                            {
                                return;
                            }
                            var oForm = itemEvent.CurrentForm;
                            var resource = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Resource) as IResource;
                            // Read the form before setting the vendor, so the other entries
                            // survive the write-back.
                            resource.LoadFromForm(oForm, true);

                            resource.U_VendorCode = code;
                            resource.DS_VendorName = name;

                            resource.LoadToForm(oForm);
                            if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            {
                                return;
                            }

                            oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                        // Item picker. ItemCode goes to U_ItemCode and ItemName goes to
                        // DS_ItemName, and an empty ItemCode returns without changes.
                        if (addedCFL.ChooseFromListUID == "CFL_ItemCode")
                        {
                            var code = selected.GetValue("ItemCode", 0).ToString();
                            var name = selected.GetValue("ItemName", 0).ToString();
                            if (String.IsNullOrEmpty(code))
                            {
                                return;
                            }
                            var oForm = itemEvent.CurrentForm;
                            var resource = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Resource) as IResource;
                            // The item fields are set on a document that already holds the form's
                            // current values.
                            resource.LoadFromForm(oForm, true);
                            resource.U_ItemCode = code;
                            resource.DS_ItemName = name;
                            resource.LoadToForm(oForm);
                            if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            {
                                return;
                            }

                            oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                        // Property pickers, in single- and multi-select variants. Each selected
                        // row becomes one property line, starting at the matrix line the picker
                        // was opened from.
                        if (addedCFL.ChooseFromListUID == "CFL_RSC_PRP1" || addedCFL.ChooseFromListUID == "CFL_RSC_PRP2" || addedCFL.ChooseFromListUID == "CFL_RSC_PRP1_MULTI" || addedCFL.ChooseFromListUID == "CFL_RSC_PRP2_MULTI")
                        {


                            var oForm = itemEvent.CurrentForm;
                            var oResourceType = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Resource) as IResource);
                            // The document is loaded once and changed by every loop pass. The form
                            // is written only after the loop.
                            oResourceType.LoadFromForm(oForm, true);

                            for (int i = 0; i < selected.Rows.Count; i++)
                            {


                                string code = selected.GetValue("U_RscPrpCode", i).ToString();
                                string name = selected.GetValue("U_RscPrpName", i);
                                // Rows without a property code are skipped. They write nothing and
                                // do not change the form mode.
                                if (!string.IsNullOrEmpty(code))
                                {
                                    // The first row always overwrites the line the picker was
                                    // opened on, then calls Add.
                                    if (i == 0)
                                    {
                                        // Sets the current property line before assigning fields,
                                        // so the code, condition type and name below land on that
                                        // line.
                                        oResourceType.Properties.SetCurrentLine(itemEvent.Row - 1 + i);
                                        oResourceType.Properties.U_PrpCode = code;
                                        // Every property picked here gets the Mathimatical
                                        // condition type, whatever the line held before.
                                        oResourceType.Properties.U_PrpConType = CylaLia.ProcessForce.API.Enumerators.ConditionType.Mathimatical;
                                        oResourceType.Properties.PropertyName = name;
                                        oResourceType.Properties.Add();
                                    }
                                    else if ((oResourceType.Properties.Count - 1) == (itemEvent.Row - 1 + i))
                                    {
                                        oResourceType.Properties.SetCurrentLine(itemEvent.Row - 1 + i);
                                        oResourceType.Properties.U_PrpCode = code;
                                        oResourceType.Properties.U_PrpConType = CylaLia.ProcessForce.API.Enumerators.ConditionType.Mathimatical;
                                        oResourceType.Properties.PropertyName = name;
                                        oResourceType.Properties.Add();
                                    }
                                    else
                                    {
                                        // Otherwise a line is inserted at the target index with
                                        // AddRowAtPos before it is filled, instead of writing over
                                        // the line already at that position.
                                        oResourceType.Properties.AddRowAtPos((itemEvent.Row - 1 + i));
                                        oResourceType.Properties.SetCurrentLine(itemEvent.Row - 1 + i);
                                        oResourceType.Properties.U_PrpCode = code;
                                        oResourceType.Properties.U_PrpConType = CylaLia.ProcessForce.API.Enumerators.ConditionType.Mathimatical;
                                        oResourceType.Properties.PropertyName = name;
                                    }


                                    // Runs once for each non-empty row. The mode becomes update
                                    // only if at least one property was written and the form is
                                    // not in add mode.
                                    if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                    {

                                        oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                    }
                                }
                            }

                            // A single write-back shows all the added or changed property lines at
                            // once.
                            oResourceType.LoadToForm(oForm);

                        }

                        // Linked-tool picker. The chosen U_RscCode is written into U_LinkToolCode
                        // on linked-tool line itemEvent.Row - 1, while the form is frozen.
                        if (addedCFL.ChooseFromListUID == "CFL_RSC_LT01")
                        {
                            try
                            {
                                // Freezing before any change stops the form from redrawing during
                                // the update. The finally unfreezes it even if a step throws.
                                itemEvent.CurrentForm.Freeze(true);
                                var keyValue = selected.GetValue("U_RscCode", 0).ToString();
                                var oForm = itemEvent.CurrentForm;

                                var oResourceType = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Resource) as IResource;
                                oResourceType.LoadFromForm(oForm, true);

                                oResourceType.LinkedTools.SetCurrentLine(itemEvent.Row - 1);
                                oResourceType.LinkedTools.U_LinkToolCode = keyValue;


                                // Writes the whole document back, including the changed
                                // linked-tool line.
                                oResourceType.LoadToForm(oForm);
                                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {
                                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            finally
                            {
                                // Always paired with the Freeze(true) above, so the form does not
                                // stay frozen after an error.
                                itemEvent.CurrentForm.Freeze(false);
                            }
                        }

                        // Word picker. U_WordCode and U_WordName from row 0 are written to the
                        // property line at itemEvent.Row - 1, while the form is frozen.
                        if (addedCFL.ChooseFromListUID == "CFL_WordCode")
                        {
                            try
                            {
                                itemEvent.CurrentForm.Freeze(true);
                                var keyValue = selected.GetValue("U_WordCode", 0).ToString();
                                var valueMap = selected.GetValue("U_WordName", 0).ToString();
                                var oForm = itemEvent.CurrentForm;

                                var resource = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Resource) as IResource;
                                resource.LoadFromForm(oForm, true);

                                // The property line is chosen from the event row in the same way
                                // as the linked-tool line.
                                resource.Properties.SetCurrentLine(itemEvent.Row - 1);
                                resource.Properties.U_WordCode = keyValue;
                                resource.Properties.WordName = valueMap;

                                resource.LoadToForm(oForm);
                                if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                {
                                    oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            finally
                            {
                                // Unfreezes the form on every path out of this branch.
                                itemEvent.CurrentForm.Freeze(false);
                            }
                        }


                        // Hidden costing picker. Instead of editing this form, it opens the
                        // resource costing master-data form for the chosen Code.
                        if (addedCFL.ChooseFromListUID == "DORBEFEN_HiddenResourceCosting")
                        {
                            var oForm = itemEvent.CurrentForm;
                            try
                            {
                                var resourceKey = selected.GetValue("Code", 0).ToString();
                                // An empty key returns from the method, but the finally below
                                // still runs and clears the hidden data source.
                                if (String.IsNullOrEmpty(resourceKey))
                                {
                                    return;
                                }
                                // Opens the DORBEFEN_CRCT form for the chosen key as a
                                // ResourceCosting object, passing false as the last argument.
                                FormOpener.OpenMasterDataForm("DORBEFEN_CRCT", resourceKey, ObjectTypes.ResourceCosting, false);
                            }
                            catch (Exception er)
                            {
                                // Errors are logged and shown on the status bar and not rethrown,
                                // so the outer catch never sees failures from this branch.
                                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(er.Message, true, er);
                                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(er.Message);
                            }
                            finally
                            {
                                // Clears the HdnRscCst user data source whether the form opened,
                                // failed or the key was empty.
                                oForm.DataSources.UserDataSources.Item("HdnRscCst").ValueEx = "";
                            }
                        }
                    }
                }



            }
            catch (System.Exception)
            {

                // Rethrows the exception unchanged, keeping its original stack trace for the
                // caller.
                throw;



            }
        }
    }
}

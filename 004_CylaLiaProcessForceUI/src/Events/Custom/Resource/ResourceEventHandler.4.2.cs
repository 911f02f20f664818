/*
 * Handles the after-choose-from-list event of the DORBEFEN_Resource form and writes the picked
 * rows back into it, picking the branch by ChooseFromListUID. Most branches make the same round
 * trip: create an empty resource document through UdoFactoryClass, fill it from the form with
 * LoadFromForm, set the chosen fields from the selection table, push it back with LoadToForm, and
 * switch the form to update mode unless a new record is being added. Warehouse picks also clear
 * the matching bin and enable or disable its bin field. Property picks may insert several matrix
 * lines, and the hidden costing pick opens a separate master data form instead of editing this
 * one.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    /// <summary>
    /// Item events of forms of type DORBEFEN_Resource are routed to this handler.
    /// </summary>
    [EnableEvent("DORBEFEN_Resource")]
    class ResourceEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Does nothing unless the event carries choose-from-list data with at least one selected
        /// row. Only branches whose UID matches run; an unknown UID leaves the form unchanged.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Item events without a choose-from-list attached have no CFL_Event, so there is
            // nothing to copy.
            if (itemEvent.CFL_Event == null)
                return;

            ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            DataTable dataTable = chooseFromListEvent.SelectedObjects;

            // A null or empty table means nothing was picked, so the form keeps its values. Every
            // branch reads row 0, so at least one row is required before any branch runs.
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                // Bin pick: stores both the numeric AbsEntry and the readable BinCode of the first
                // selected row.
                if (chooseFromListEvent.ChooseFromListUID == "DORBEFEN_Bin")
                {
                    Form form = itemEvent.CurrentForm;
                    // The try/finally releases the form COM reference even if loading or writing
                    // the document throws.
                    try
                    {
                        // The document only carries values here. LoadFromForm copies the form's
                        // current values into it first, so fields this branch leaves alone are
                        // written back unchanged by LoadToForm.
                        IResource resource = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ptResource) as IResource;

                        (resource as UIUDOBean).LoadFromForm(form);

                        // U_BinAbs keeps the entry number and BinCode keeps the text shown to the
                        // user. Both are set so the stored key and the visible code stay in step.
                        resource.U_BinAbs = dataTable.GetValue("AbsEntry", 0);
                        (resource as Resource).BinCode = dataTable.GetValue("BinCode", 0);
                        (resource as UIUDOBean).LoadToForm(form);

                        // Marks the form as changed so the user has to save. In add mode the
                        // record does not exist yet, so the form stays in add mode rather than
                        // being switched to update.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        // Releases this handler's COM reference to the form once the round trip is
                        // finished.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }

                // Same as the bin branch, but for the R-prefixed bin fields U_RBinAbs and
                // RBinCode.
                if (chooseFromListEvent.ChooseFromListUID == "DORBEFEN_RBin")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        IResource resource = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ptResource) as IResource;

                        (resource as UIUDOBean).LoadFromForm(form);

                        resource.U_RBinAbs = dataTable.GetValue("AbsEntry", 0);
                        (resource as Resource).RBinCode = dataTable.GetValue("BinCode", 0);
                        (resource as UIUDOBean).LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }

                // Warehouse pick: sets U_WhsCode, then clears U_BinAbs and BinCode. A bin chosen
                // for the previous warehouse does not carry over to the new one.
                if (chooseFromListEvent.ChooseFromListUID == "DORBEFEN_Whs")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        IResource resource = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ptResource) as IResource;

                        (resource as UIUDOBean).LoadFromForm(form);

                        // The bin is cleared in the same document before LoadToForm, so one write
                        // updates the warehouse and empties the bin on the form.
                        resource.U_WhsCode = dataTable.GetValue("WhsCode", 0).ToString();
                        resource.U_BinAbs = 0;
                        (resource as Resource).BinCode = "";
                        (resource as UIUDOBean).LoadToForm(form);

                        // The bin field wBhsCod is enabled only when a warehouse code is present
                        // and CkeckBinEbabledWarehouse returns true for it. An empty code
                        // short-circuits, so the lookup is never called with an empty code.
                        if (!string.IsNullOrEmpty(resource.U_WhsCode) && CylaLia.Core.DI.Tools.ItemUtils.CkeckBinEbabledWarehouse("", resource.U_WhsCode))
                        {
                            form.Items.Item("wBhsCod").Enabled = true;
                        }
                        else
                        {
                            form.Items.Item("wBhsCod").Enabled = false;
                        }


                        // Runs after the enable toggle, so the mode change applies whether or not
                        // bins are available.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }

                // Mirror of the warehouse branch for U_RWhsCode: clears U_RBinAbs and RBinCode and
                // toggles the RBwhsCod field.
                if (chooseFromListEvent.ChooseFromListUID == "DORBEFEN_RWhs")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        IResource resource = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ptResource) as IResource;

                        (resource as UIUDOBean).LoadFromForm(form);

                        resource.U_RWhsCode = dataTable.GetValue("WhsCode", 0).ToString();
                        resource.U_RBinAbs = 0;
                        (resource as Resource).RBinCode = "";
                        (resource as UIUDOBean).LoadToForm(form);

                        // As above: RBwhsCod is enabled only for a non-empty warehouse that
                        // CkeckBinEbabledWarehouse accepts. Otherwise it is disabled.
                        if (!string.IsNullOrEmpty(resource.U_RWhsCode) && CylaLia.Core.DI.Tools.ItemUtils.CkeckBinEbabledWarehouse("", resource.U_RWhsCode))
                        {
                            form.Items.Item("RBwhsCod").Enabled = true;
                        }
                        else
                        {
                            form.Items.Item("RBwhsCod").Enabled = false;
                        }


                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }

                // The branches above are separate if statements, and an if/else-if chain starts
                // here. All UIDs are distinct, so one event still runs at most one branch.
                if (chooseFromListEvent.ChooseFromListUID == "CFL_Project")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        IResource resource = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ptResource) as IResource;

                        (resource as UIUDOBean).LoadFromForm(form);

                        // Project pick: copies PrjCode from the first selected row into U_Project.
                        resource.U_Project = dataTable.GetValue("PrjCode", 0).ToString();
                        (resource as UIUDOBean).LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_Dim1")
                {
                    // CFL_Dim1 through CFL_Dim5 share one pattern. Each copies the OcrCode column
                    // of the first row into its own field: U_OcrCode, then U_OcrCode2 through
                    // U_OcrCode5.
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        IResource resource = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ptResource) as IResource;

                        (resource as UIUDOBean).LoadFromForm(form);

                        resource.U_OcrCode = dataTable.GetValue("OcrCode", 0).ToString();
                        (resource as UIUDOBean).LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_Dim2")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        IResource resource = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ptResource) as IResource;

                        (resource as UIUDOBean).LoadFromForm(form);

                        // Dim2 writes U_OcrCode2. The remaining dimension branches differ only in
                        // the target field.
                        resource.U_OcrCode2 = dataTable.GetValue("OcrCode", 0).ToString();
                        (resource as UIUDOBean).LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_Dim3")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        IResource resource = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ptResource) as IResource;

                        (resource as UIUDOBean).LoadFromForm(form);

                        resource.U_OcrCode3 = dataTable.GetValue("OcrCode", 0).ToString();
                        (resource as UIUDOBean).LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_Dim4")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        IResource resource = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ptResource) as IResource;

                        (resource as UIUDOBean).LoadFromForm(form);

                        resource.U_OcrCode4 = dataTable.GetValue("OcrCode", 0).ToString();
                        (resource as UIUDOBean).LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_Dim5")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        IResource resource = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ptResource) as IResource;

                        (resource as UIUDOBean).LoadFromForm(form);

                        resource.U_OcrCode5 = dataTable.GetValue("OcrCode", 0).ToString();
                        (resource as UIUDOBean).LoadToForm(form);

                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_RSC_GRP")
                {
                    // Code and name are read before any document is built. If the selected group
                    // code is empty, the whole branch is skipped and the form is not touched.
                    string groupCode = dataTable.GetValue("U_RscGrpCode", 0).ToString();
                    string groupName = dataTable.GetValue("U_RscGrpName", 0).ToString();

                    if (!string.IsNullOrEmpty(groupCode))
                    {
                        CylaLia.ProcessForce.API.Documents.Resource.IResource Resource = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptResource) as IResource;
                        Form form = itemEvent.CurrentForm;
                        (Resource as UIUDOBean).LoadFromForm(form);

                        // Only the code goes into a U_ field. The name goes into the
                        // ResourceGroupName property on the Resource class, so the form can show
                        // it next to the code.
                        Resource.U_RscGrpCode = groupCode;
                        (Resource as Resource).ResourceGroupName = groupName;

                        (Resource as UIUDOBean).LoadToForm(form);

                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }

                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_VendorCode")
                {
                    // Vendor pick: an empty CardCode skips the update. Otherwise the code goes to
                    // U_VendorCode and the name to DS_VendorName.
                    var cardCode = dataTable.GetValue("CardCode", 0).ToString();
                    var cardName = dataTable.GetValue("CardName", 0).ToString();
                    if (!string.IsNullOrEmpty(cardCode))
                    {
                        CylaLia.ProcessForce.API.Documents.Resource.IResource Resource = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptResource) as IResource;
                        Form form = itemEvent.CurrentForm;
                        (Resource as UIUDOBean).LoadFromForm(form);

                        Resource.U_VendorCode = cardCode;
                        Resource.DS_VendorName = cardName;

                        (Resource as UIUDOBean).LoadToForm(form);

                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_ItemCode")
                {
                    // Item pick: same pattern as the vendor branch. ItemCode goes to U_ItemCode
                    // and ItemName to DS_ItemName, and an empty code skips the update.
                    var itemcode = dataTable.GetValue("ItemCode", 0).ToString();
                    var itemName = dataTable.GetValue("ItemName", 0).ToString();
                    if (!string.IsNullOrEmpty(itemcode))
                    {
                        CylaLia.ProcessForce.API.Documents.Resource.IResource Resource = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptResource) as IResource;
                        Form form = itemEvent.CurrentForm;
                        (Resource as UIUDOBean).LoadFromForm(form);

                        Resource.U_ItemCode = itemcode;
                        Resource.DS_ItemName = itemName;

                        (Resource as UIUDOBean).LoadToForm(form);

                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_RSC_PRP1" || chooseFromListEvent.ChooseFromListUID == "CFL_RSC_PRP2" || chooseFromListEvent.ChooseFromListUID == "CFL_RSC_PRP1_MULTI" || chooseFromListEvent.ChooseFromListUID == "CFL_RSC_PRP2_MULTI")
                {
                    // Property picks share one document for all selected rows. The _MULTI lists
                    // can return several rows, and all of them are written to the form together by
                    // the single LoadToForm after the loop.
                    CylaLia.ProcessForce.API.Documents.Resource.IResource Resource = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptResource) as IResource;
                    Form form = itemEvent.CurrentForm;
                    (Resource as UIUDOBean).LoadFromForm(form);

                    // Selected row i is placed at line index itemEvent.Row - 1 + i. Row is
                    // one-based and line indexes are zero-based, so picking on matrix row 3 puts
                    // the first property at index 2, the second at 3, and so on.
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        string prpCode = dataTable.GetValue("U_RscPrpCode", i).ToString();
                        string prpName = dataTable.GetValue("U_RscPrpName", i);
                        // Rows with an empty property code are skipped, and their offset i is
                        // still consumed.
                        if (!string.IsNullOrEmpty(prpCode))
                        {
                            // The first selected row overwrites the line that raised the event and
                            // then calls Add. This line is always written in place, never
                            // inserted.
                            if (i == 0)
                            {
                                Resource.Properties.SetCurrentLine(itemEvent.Row - 1 + i);
                                Resource.Properties.U_PrpCode = prpCode;
                                Resource.Properties.U_PrpConType = CylaLia.ProcessForce.API.Enumerators.ConditionType.ctCondition;
                                Resource.Properties.PropertyName = prpName;
                                Resource.Properties.Add();
                            }
                            else if (Resource.Properties.Count - 1 == itemEvent.Row - 1 + i)
                            {
                                Resource.Properties.SetCurrentLine(itemEvent.Row - 1 + i);
                                Resource.Properties.U_PrpCode = prpCode;
                                Resource.Properties.U_PrpConType = CylaLia.ProcessForce.API.Enumerators.ConditionType.ctCondition;
                                Resource.Properties.PropertyName = prpName;
                                Resource.Properties.Add();
                            }
                            else
                            {
                                // Otherwise a new line is inserted at the target index before it
                                // is filled, so the existing lines below move down instead of
                                // being overwritten. No Add is called on this path.
                                Resource.Properties.AddRowAtPos(itemEvent.Row - 1 + i);
                                Resource.Properties.SetCurrentLine(itemEvent.Row - 1 + i);
                                Resource.Properties.U_PrpCode = prpCode;
                                Resource.Properties.U_PrpConType = CylaLia.ProcessForce.API.Enumerators.ConditionType.ctCondition;
                                Resource.Properties.PropertyName = prpName;
                            }

                            // The mode check runs once per non-empty code, with the same result
                            // each time: any written property moves an existing record into update
                            // mode.
                            if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                                form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }

                    (Resource as UIUDOBean).LoadToForm(form);
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_RSC_LT01")
                {
                    // Linked tool pick: the form is frozen while the document is read and written
                    // back, and the finally always unfreezes it, even if an exception is thrown.
                    try
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        string linkToolCode = dataTable.GetValue("U_RscCode", 0).ToString();

                        Form form = itemEvent.CurrentForm;

                        CylaLia.ProcessForce.API.Documents.Resource.IResource resource = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptResource) as IResource;
                        (resource as UIUDOBean).LoadFromForm(form);
                        // Row is one-based, so Row - 1 selects the matching line of the
                        // LinkedTools collection. Only U_LinkToolCode is set there.
                        resource.LinkedTools.SetCurrentLine(itemEvent.Row - 1);
                        resource.LinkedTools.U_LinkToolCode = linkToolCode;
                        (resource as UIUDOBean).LoadToForm(form);

                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
                else if (chooseFromListEvent.ChooseFromListUID == "CFL_WordCode")
                {
                    // Word pick: writes into the Properties collection at the clicked line, not
                    // into a separate collection. Freezing and unfreezing follow the same pattern
                    // as the linked tool branch.
                    try
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        string linkToolCode = dataTable.GetValue("U_WordCode", 0).ToString();
                        string linkToolName = dataTable.GetValue("U_WordName", 0).ToString();

                        Form form = itemEvent.CurrentForm;
                        CylaLia.ProcessForce.API.Documents.Resource.IResource Resource = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptResource) as IResource;
                        (Resource as UIUDOBean).LoadFromForm(form);
                        // U_WordCode gets the code and WordName gets the display name of the first
                        // selected row.
                        Resource.Properties.SetCurrentLine(itemEvent.Row - 1);
                        Resource.Properties.U_WordCode = linkToolCode;
                        Resource.Properties.WordName = linkToolName;
                        (Resource as UIUDOBean).LoadToForm(form);

                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
                else if (chooseFromListEvent.ChooseFromListUID == "DORBEFEN_HiddenResourceCosting")
                {
                    // Hidden costing pick: does not change the resource. It opens the
                    // DORBEFEN_CRCT master data form for the chosen Code as object type ptCRC.
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        string cstCode = dataTable.GetValue("Code", 0).ToString();
                        // An empty Code returns early. The finally still runs, so the hidden data
                        // source is cleared on that path too.
                        if (string.IsNullOrEmpty(cstCode))
                            return;
                        FormOpener.OpenMasterDataForm("DORBEFEN_CRCT", cstCode, ObjectTypes.ptCRC, false);
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged through RegisterError and shown on the status bar
                        // instead of propagating out of the event handler.
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage(ex.Message);
                    }
                    finally
                    {
                        // Clears the HdnRscCst user data source on every path through this branch,
                        // so no selected code stays behind in the hidden field.
                        form.DataSources.UserDataSources.Item("HdnRscCst").ValueEx = "";
                    }
                }
            }
        }
    }
}

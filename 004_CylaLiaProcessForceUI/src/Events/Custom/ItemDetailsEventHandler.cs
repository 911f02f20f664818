/*
 * Handles item events for forms registered as "DORBEFEN_ItemDetails". After a resize, it rescales
 * the form when it is visible, sizes the warehouse matrix from the revision matrix, moves the
 * copy-from controls and round-trips an item-details entity through the form. After a combo
 * selection, it reacts to the combo's UID: it locks or unlocks the expense template, marks the
 * form as changed, refreshes inventory or planning data, syncs the planning tab, or enables the
 * price-list fields by default cost type. COM objects fetched in each branch are released in
 * finally blocks.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom
{
    namespace ItemDetails
    {
        using CylaLia.Core.UI.Events;
        using CylaLia.ProcessForce.API.Core.Factory;
        using CylaLia.ProcessForce.API.Core;
        using CylaLia.Core.UI.Attributes;
        using CylaLia.ProcessForce.API.Documents.ItemDetails;
        using SAPbouiCOM;
        using System;
        using CylaLia.Core.UI.Tools;

        [EnableEvent("DORBEFEN_ItemDetails")]
        internal partial class ItemDetailsEventHandler : ApplicationItemEvent
        {
            public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
            {
                try
                {
                    SAPbouiCOM.Form f = itemEvent.CurrentForm;
                    // The entity is only used inside the inner try below, where it is loaded from
                    // the form and then written back after the layout changes.
                    IItemDetails entity = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.em_ItemDetail) as IItemDetails;
                    // Resizing is skipped for hidden forms. The item layout below still runs
                    // either way.
                    if (f.VisibleEx)
                    {
                        formresizer.Resize(ref f);
                    }

                    Items Items = f.Items;
                    Item bar = Items.Item("OgnClrBtn");
                    Item edt = Items.Item("OgnCpyFEdt");
                    Item btn = Items.Item("OgnCpyFBtn");
                    Item m3 = Items.Item("invWhsMtx");
                    Item idtRevMtx = Items.Item("idtRevMtx");
                    // Derived from the revision matrix. For example, a 600 x 400 revision matrix
                    // gives this matrix a size of 580 x 200.
                    m3.Width = idtRevMtx.Width - 20;
                    m3.Height = idtRevMtx.Height - 200;
                    // Any failure while moving controls or reloading the entity is swallowed, so a
                    // resize never fails on it. The finally block still releases the COM
                    // references.
                    try
                    {
                        // Places the copy-from edit box to the left of the clear button. The
                        // offset of 180 is passed with 10 through FormTools.UpdateByFontSize, and
                        // the button then shares the edit box's left edge.
                        edt.Left = bar.Left - FormTools.UpdateByFontSize(180, 10);
                        btn.Left = edt.Left;
                        (entity as UIUDOBean).LoadFromForm(f);
                        (entity as UIUDOBean).LoadToFormAfterLoad(f);
                    }
                    catch { }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(edt);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(btn);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(bar);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Items);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(f);
                    }
                }
                catch (Exception)
                {
                    // Rethrows with the original stack trace, so callers see the resize failure
                    // unchanged.
                    throw;
                }
            }

            /// <summary>
            /// Nothing is checked before a combo selection. All handling happens in the
            /// after-event.
            /// </summary>
            public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
            {
            }

            public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
            {
                try
                {
                    // Requiring ItemChanged means re-picking the same value leaves the template
                    // field as it is.
                    if (itemEvent.ItemUID == "ExpEval" && itemEvent.ItemChanged)
                    {
                        var dataSources = itemEvent.CurrentForm.DataSources;
                        var db = dataSources.DBDataSources.Item("@DORBEFEN_OIDT");
                        // The expense type is read from the first row of the header data source,
                        // trimmed, rather than from the combo itself.
                        var expType = db.GetValue("U_ExpTyp", 0).Trim();
                        try
                        {
                            // Freezing batches the following edits into one redraw. The finally
                            // block always unfreezes, even when an exception is rethrown.
                            itemEvent.CurrentForm.Freeze(true);
                            // A type of "Q" in any letter case unlocks the template field. Any
                            // other type first clears U_ExpTmpl and then locks the field, so a
                            // stale template cannot remain.
                            if (expType.Equals("Q", StringComparison.InvariantCultureIgnoreCase))
                            {
                                itemEvent.CurrentForm.Items.Item("ExpETmp").Enabled = true;
                                itemEvent.CurrentForm.Items.Item("ExpETmp").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);

                            }
                            else
                            {
                                db.SetValue("U_ExpTmpl", 0, String.Empty);
                                itemEvent.CurrentForm.Items.Item("ExpETmp").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                                itemEvent.CurrentForm.Items.Item("ExpETmp").Enabled = false;
                            }
                        }
                        catch (Exception)
                        {

                            throw;
                        }
                        finally
                        {
                            itemEvent.CurrentForm.Freeze(false);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(db);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                        }

                    }
                    // This is a separate if rather than an else branch of the expense check, so a
                    // selection still reaches this chain. In non-add modes, changing the default
                    // checkbox switches the form to update mode.
                    if (itemEvent.ItemUID == "OgnDftCbx" && itemEvent.ItemChanged)
                    {
                        if (itemEvent.CurrentForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (itemEvent.ItemUID == "inrevcbx" && itemEvent.ItemChanged)
                    {
                        // Only a real change in the inventory revision combo rebuilds the
                        // inventory data.
                        ItemDetaisGUITools.SetInventoryData(itemEvent.CurrentForm, false);
                    }
                    else if (itemEvent.ItemUID == "pldevcbx" && itemEvent.ItemChanged)
                    {
                        ItemDetaisGUITools.SetPlannigData(itemEvent.CurrentForm);
                    }
                    // Runs for any combo in the planning-tab set, whether or not its value
                    // changed.
                    if (planningDataTabControls.Contains(itemEvent.ItemUID)) SynchronizePanningDataTab(itemEvent.CurrentForm);
                    // There is no ItemChanged check here, so reselecting the same cost type
                    // re-applies the editability rules.
                    if (itemEvent.ItemUID == "DCDTypeCmb")
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        SAPbouiCOM.Items items = form.Items;
                        SAPbouiCOM.Item DCDPLId = items.Item("DCDPLIdCmb");
                        SAPbouiCOM.Item PrLstGL = items.Item("PrLstGL");
                        SAPbouiCOM.Item PrLstCT = items.Item("PrLstCT");
                        SAPbouiCOM.ComboBox DCDPLIdComboBox = DCDPLId.Specific as SAPbouiCOM.ComboBox;

                        SAPbouiCOM.Item invRmk = items.Item("idtRmkTbx");

                        try
                        {
                            form.Freeze(true);
                            // A fresh entity is loaded from the form so U_DfltCostType reflects
                            // the value just selected.
                            IItemDetails entity = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.em_ItemDetail);
                            (entity as UIUDOBean).LoadFromForm(form);
                            // Cost types "PL" and "PN" unlock the price-list combo and both
                            // price-list fields in all form modes (mask -1).
                            if (entity.U_DfltCostType == "PL" || entity.U_DfltCostType == "PN")
                            {
                                DCDPLId.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                                PrLstGL.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                                PrLstCT.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                            }
                            else
                            {
                                // For other types, "PP" is selected by value. Focus then moves to
                                // the remarks box before the three fields are locked.
                                DCDPLIdComboBox.Select("PP", SAPbouiCOM.BoSearchKey.psk_ByValue);
                                invRmk.Click(SAPbouiCOM.BoCellClickType.ct_Regular);

                                DCDPLId.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                                PrLstGL.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                                PrLstCT.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        finally
                        {
                            // Unfreezes before releasing, so the form is redrawn even if locking
                            // failed.
                            form.Freeze(false);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(invRmk);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DCDPLIdComboBox);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DCDPLId);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                        }
                    }
                }
                catch (Exception)
                {
                    // Rethrows any failure from the branches above unchanged.
                    throw;

                }


            }
        }



    }
}

/*
 * Handles item events on a bill-of-materials technology form. After selected items change, it
 * rebuilds a bill-of-materials document from the form and writes it back. After two grids load, it
 * sets their collapse level, and after a resize it adjusts and resizes the form. The validation
 * reload runs with the form frozen, and its errors go to the status bar rather than upward.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using System;
using CF = CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
    {
        [EnableEvent("DORBEFEN_OBOMTech")]
        public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
        {
            public override void OnValidateAfter(string FormUID, ref CF.PItemEvent itemEvent)
            {
                try
                {
                    // Only items that actually changed and are listed in ItemsToValidate trigger
                    // the reload; every other validation passes through untouched.
                    if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                    {
                        var _Form = itemEvent.CurrentForm;

                        try
                        {
                            // Freezing stops the form from redrawing while data is read out and
                            // written back; the finally block always unfreezes it, even when
                            // loading throws.
                            _Form.Freeze(true);

                            // The document is filled from the form and then loaded back into it,
                            // so whatever the document derives from the read values reaches the
                            // form.
                            var _bom = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BillOfMaterialsProductionPart) as IBillOfMaterial;

                            (_bom as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(_Form);
                            (_bom as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(_Form);
                        }
                        catch (Exception ex)
                        {
                            // A failure is shown as a short error message and not rethrown, so the
                            // validate event itself still completes.
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message,
                                BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            _Form.Freeze(false);
                        }

                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }

            public override void OnMatrixLoadAfter(string FormUID, ref CF.PItemEvent itemEvent)
            {
                try
                {
                    string ItemUID = itemEvent.ItemUID;

                    if ((ItemUID.Equals("OBInptGrd", StringComparison.InvariantCultureIgnoreCase)) || ItemUID.Equals("OBOutGrd", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Grid _Grid = itemEvent.CurrentForm.Items.Item(ItemUID).Specific as Grid;
                        // Only a collapse level of 0 is raised to 1; any other level already set
                        // on the grid is kept.
                        if (_Grid.CollapseLevel == 0)
                        {
                            _Grid.CollapseLevel = 1;
                        }

                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }

            public override void OnFormResizeAfter(string FormUID, ref CF.PItemEvent itemEvent)
            {
                try
                {
                    // While the helper's flag is set, resize handling is skipped entirely.
                    if (formRestoreAdjHelper.DisableEventAfterResize) return;
                    var form = base.application.Forms.Item(itemEvent.FormUID);
                    // The helper's adjustment runs first, then the resizer lays out the form's
                    // items.
                    formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                    formresizer.Resize(ref form);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
    }

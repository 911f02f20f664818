/*
 * Applies a value picked in a data selector to one line of the bill of materials form. When the
 * selector's master form type matches and at least one value came back, the handler freezes the
 * form and copies the form's data into a new BOM document object. It then sets the chosen row's
 * revision and revision name, or its bin code, and writes the data back to the form. A finally
 * block unfreezes the form and may switch it to update mode. GetSelectedRow separately scans a
 * matrix for its first selected row.
 */
using System;
using System.Data;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Helpers;
using SAPbobsCOM;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DataBinding;
using CylaLia.Core.DataBinding.DataProviders;
using CylaLia.ProcessForce.Database.Adders.BudgetCoverter;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.Misc;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    partial class BillOfMaterialsEventHandler : ApplicationItemEvent
    {

        public override void OnDataSelectionAfter(string FormUID, CylaLia.Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            // Selections coming from any other master form type are ignored entirely.
            if (evargs.MasterFormTypeEx == "DORBEFEN_OBOMCode")
            {

                // A null or empty result means nothing was chosen, so the form is neither fetched
                // nor frozen.
                if (evargs.Values == null)
                {
                    return;
                }

                if (evargs.Values.Count == 0)
                {
                    return;
                }

                SAPbouiCOM.Form form;
                try
                {
                    form = ConnectionHolder.Application.Forms.Item(FormUID);
                }
                catch
                {
                    return; //means that form is not there anymore(add on closed)
                }
                // A branch that rejects or fails a pick sets this flag so that finally leaves the
                // form mode as it is.
                bool keepMode = false;
                try
                {
                    form.Select();

                    // Freezing stops redraws while the matrices are rewritten; finally always
                    // unfreezes, including after the early return in the item revision case.
                    form.Freeze(true);
                    // The new document object only carries data here: it is filled from the form,
                    // one line is changed, and it is written back; nothing below saves it.
                    IBillOfMaterial bomUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CT_OBOM);

                    // Exceptions from the revision cases are not caught here; they propagate after
                    // finally has still switched the mode and unfrozen the form.
                    switch (evargs.Type)
                    {
                        case "CFL_ItmRev":

                            {
                                // Only the first selected entry is read, even if several were
                                // chosen; its U_Code is the revision and its U_Description is the
                                // name shown for it.
                                string revision = evargs.Values.First().Value["U_Code"].ToString();
                                if (string.IsNullOrEmpty(revision))
                                {
                                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetSystemMessage(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ThereIsNoRevisionForCFL"),
                                            BoMessageTime.bmt_Medium,
                                            BoStatusBarMessageType.smt_Warning);
                                    // Set before returning so that finally sees it; an empty
                                    // revision leaves both the line and the form mode unchanged.
                                    keepMode = true;
                                    return;
                                }

                                bomUDO.LoadFromForm(form, new string[] { "Items" });

                                bomUDO.Items.SetCurrentLine(evargs.Row - 1);
                                bomUDO.Items.U_Revision = revision;
                                (bomUDO.Items as BillOfMaterialItems).RevisionName = evargs.Values.First().Value["U_Description"].ToString();

                                // After the write-back, focus goes to the same row of the
                                // selector's matrix, in column 8.
                                bomUDO.LoadToForm(form, new string[] { "Items" });

                                ((Matrix)form.Items.Item(evargs.ItemUID).Specific).SetCellFocus(evargs.Row, 8);

                                break;

                            }
                        // Scrap and co-product picks follow the item path but have no
                        // empty-revision check, so an empty U_Code is written as it is.
                        case "CFL_ScrRev":

                            {
                                string revision = evargs.Values.First().Value["U_Code"].ToString();
                                bomUDO.LoadFromForm(form, new string[] { "Scraps" });
                                bomUDO.Scraps.SetCurrentLine(evargs.Row - 1);
                                bomUDO.Scraps.U_Revision = revision;
                                (bomUDO.Scraps as BillOfMaterialScraps).RevisionName = evargs.Values.First().Value["U_Description"].ToString();

                                bomUDO.LoadToForm(form, new string[] { "Scraps" });

                                ((Matrix)form.Items.Item(evargs.ItemUID).Specific).SetCellFocus(evargs.Row, 8);

                                break;
                            }
                        case "CFL_CopRev":
                            {
                                string revision = evargs.Values.First().Value["U_Code"].ToString();
                                bomUDO.LoadFromForm(form, new string[] { "CoProducts" });
                                bomUDO.CoProducts.SetCurrentLine(evargs.Row - 1);
                                bomUDO.CoProducts.U_Revision = revision;
                                (bomUDO.CoProducts as BillOfMaterialCoProducts).RevisionName = evargs.Values.First().Value["U_Description"].ToString();

                                bomUDO.LoadToForm(form, new string[] { "CoProducts" });

                                ((Matrix)form.Items.Item(evargs.ItemUID).Specific).SetCellFocus(evargs.Row, 8);

                                break;
                            }
                        // Phantoms load and write the whole form instead of one named section, set
                        // RevisionName without a cast, and focus column 7 instead of 8.
                        case "CFL_PhaRev":
                            {
                                string revision = evargs.Values.First().Value["U_Code"].ToString();
                                bomUDO.LoadFromForm(form);
                                bomUDO.Phantoms.SetCurrentLine(evargs.Row - 1);
                                bomUDO.Phantoms.U_Revision = revision;
                                bomUDO.Phantoms.RevisionName = evargs.Values.First().Value["U_Description"].ToString();

                                bomUDO.LoadToForm(form);

                                ((Matrix)form.Items.Item(evargs.ItemUID).Specific).SetCellFocus(evargs.Row, 7);

                                break;
                            }
                        case "CFL_Bin":

                            // Any failure while loading the form, positioning the line or reading
                            // the bin code is reported on the status bar, and the form mode is
                            // left as it was.
                            try
                            {
                                bomUDO.LoadFromForm(form);
                                bomUDO.Items.SetCurrentLine(evargs.Row - 1);
                                // The bin code is taken from the first entry's BinCode field and
                                // set on the matching Items line.
                                bomUDO.Items.U_BinCode = evargs.Values.First().Value["BinCode"].ToString();

                                bomUDO.LoadToForm(form);
                            }
                            catch (Exception ex)
                            {
                                keepMode = true;
                                ConnectionHolder.Application.StatusBar.SetSystemMessage(ex.Message,
                                        BoMessageTime.bmt_Medium,
                                        BoStatusBarMessageType.smt_Error);
                            }
                            break;
                        // An unknown selector type changes no data, yet finally still switches an
                        // OK-mode form to update mode.
                        default:
                            break;
                    }
                }
                finally
                {
                    // Any pick that got past the opening checks, except one rejected for an empty
                    // revision or a failed bin lookup, leaves a form in OK mode switched to
                    // update mode, so the user must save or cancel before leaving.
                    if (!keepMode && form.Mode == BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Checks rows 1 through RowCount and returns the first selected row, or -1 when none is
        /// selected or the matrix has no rows; with rows 2 and 4 selected it returns 2.
        /// </summary>
        private int GetSelectedRow(SAPbouiCOM.Form form, string matrixUid)
        {
            var matrix = (form.Items.Item(matrixUid).Specific as Matrix);
            int row = -1;

            for (int i = 1; i <= matrix.RowCount; i++)
            {
                if (matrix.IsRowSelected(i))
                {
                    row = i;
                    break;
                }
            }

            return row;
        }


    }

}

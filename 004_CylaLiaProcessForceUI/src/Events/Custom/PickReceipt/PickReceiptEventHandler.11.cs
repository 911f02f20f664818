/*
 * Handles completed button presses on the pick receipt form outside find mode, working on the pick
 * receipt document bound to the form's matrix. The substitutes button reads a code and revision
 * from the form's U_PF_SubsCode and U_PF_SubsRevis fields. It pulls any matching required item row
 * out of the document, renumbers the remaining rows, and hands the document to
 * SubstitutesForm.AddSubstitute. The get substitutes button passes the document to
 * SubstitutesForm.GetAvailableSubstitutes.
 */
using System;
using System.Linq;
using System.Xml.Linq;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.System;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Menus;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    internal partial class PickReceiptEventHandler : ApplicationItemEvent
    {
        #region Methods

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            #region Add Substitutes

            if (itemEvent.FormMode != (int)BoFormMode.fm_FIND_MODE)
            {
                if (itemEvent.ItemUID == "btn_subs")
                {
                    if (itemEvent.ActionSuccess)
                    {
                        var substituteCode = form.GetUdfValue("U_PF_SubsCode").ToString();
                        var revisionCode = form.GetUdfValue("U_PF_SubsRevis").ToString();

                        var matrix = form.GetMatrixBySettings();
                        // The matrix's DataObject is cast directly, so it is expected to be an
                        // IPickReceipt.
                        var pickReceipt = (API.Documents.PickReceipt.IPickReceipt)matrix.DataObject;

                        // Stays -1 when no row matches, and it is only used when a match was
                        // found.
                        int substituteIndex = -1;

                        // Both the item code and the revision must match, ignoring case, and only
                        // the first matching row is taken.
                        var substituteItem = pickReceipt.RequiredItemRows.Where(p => p.U_ItemCode.Equals(substituteCode, StringComparison.InvariantCultureIgnoreCase) && p.U_RevisionCode.Equals(revisionCode, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                        if (substituteItem != null)
                        {
                            substituteIndex = pickReceipt.RequiredItemRows.IndexOf(substituteItem);
                            pickReceipt.RequiredItemRows.Remove(substituteIndex);
                        }

                        // Renumbering keeps U_RowNumber running from 1 to n after the removal. For
                        // example, removing the middle one of rows 1, 2 and 3 leaves rows numbered
                        // 1 and 2, and substituteIndex 1 points to where the removed row was.
                        for (int i = 0; i < pickReceipt.RequiredItemRows.Count; ++i)
                        {
                            pickReceipt.RequiredItemRows[i].U_RowNumber = i + 1;
                        }

                        if (substituteItem != null)
                        {
                            CylaLia.ProcessForce.UI.Forms.Custom.ItemMaster.SubstitutesForm.AddSubstitute(substituteItem, substituteIndex, pickReceipt);
                        }
                        else
                        {
                            // With no match nothing was removed, so only the document is passed.
                            CylaLia.ProcessForce.UI.Forms.Custom.ItemMaster.SubstitutesForm.AddSubstitute(pickReceipt);
                        }
                    }
                }

                #endregion Add Substitutes

                #region Get Substitutes

                if (itemEvent.ItemUID == "btn_getsubs")
                {
                    if (itemEvent.ActionSuccess)
                    {
                        var substituteCode = form.GetUdfValue("U_PF_SubsCode").ToString();
                        var revisionCode = form.GetUdfValue("U_PF_SubsRevis").ToString();

                        var matrix = form.GetMatrixBySettings();
                        var pickReceipt = (API.Documents.PickReceipt.IPickReceipt)matrix.DataObject;

                        CylaLia.ProcessForce.UI.Forms.Custom.ItemMaster.SubstitutesForm.GetAvailableSubstitutes(pickReceipt);
                    }
                }

                #endregion Get Substitutes
            }
        }
        #endregion Methods
    }
}

/*
 * Applies a yield value from a child yield dialog to the parent document when the dialog closes.
 * The close handler takes the document stored under "UDO" for the dialog. It reads the "Items",
 * "Scraps" and "Copr" user data sources to decide, for each child collection, which rows receive
 * the header U_Yield. It then recalculates formulas when required, writes the document back to the
 * father form named in "FatherUID", and clears that form's "ChildForm" value.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.UpdateYield
{
    [EnableEvent("DORBEFEN_UpdateYield")]
    public class UpdateYieldEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var udo = (FormDataHolder.GetResource(FormUID, "UDO") as ExtendedUDO);
            double yield = udo.FieldDictionary["U_Yield"].Value;
            udo.FieldDictionary["U_Yield"].Value = yield + 1.0;
            udo.FieldDictionary["U_Yield"].Value = yield;
            var ds = itemEvent.CurrentForm.DataSources.UserDataSources;

            var childItems = ds.Item("Items").Value.Trim();
            var childScraps = ds.Item("Scraps").Value.Trim();
            var childCoProducts = ds.Item("Copr").Value.Trim();

            // Each collection has its own action code, so items, scraps and co-products can be
            // updated under different rules in the same close.
            Update(childItems, udo.Childs["Items"], yield);
            Update(childScraps, udo.Childs["Scraps"], yield);
            Update(childCoProducts, udo.Childs["CoProducts"], yield);
            var fatherUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
            var fatherForm = ConnectionHolder.Application.Forms.Item(fatherUID);
            if (udo.RecalcRequired())
            {
                udo.RecalcFormulasNew();
            }

            // The finally block clears "ChildForm" and unfreezes the father form even if
            // LoadToForm throws.
            fatherForm.Freeze(true);
            try
            {
                udo.LoadToForm(fatherForm);
            }
            finally
            {
                fatherForm.DataSources.UserDataSources.Item("ChildForm").ValueEx = string.Empty;
                fatherForm.Freeze(false);
            }
        }

        /// <summary>
        /// "A" sets every filled row, while "1" skips rows already at 100.0. For example, filled
        /// rows at 90, 100 and 95 with a yield of 80 become 80, 100 and 80. Any other code,
        /// including an empty value, changes nothing.
        /// </summary>
        private void Update(string action, ChildBeans beans, double yield)
        {
            switch (action)
            {
                case "A":
                    foreach (var child in beans.Childs.Where(p => (p as ChildBeans).IsRowFilled()))
                    {
                        (child as ChildBeans).FieldDictionary["U_Yield"].Value = yield;
                    }
                    break;

                case "1":
                    foreach (var child in beans.Childs.Where(p => (p as ChildBeans).IsRowFilled() && (p as ChildBeans).FieldDictionary["U_Yield"].Value != 100.0))
                    {
                        (child as ChildBeans).FieldDictionary["U_Yield"].Value = yield;
                    }
                    break;

                default:
                    break;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Pressing item "17" closes the dialog, which raises the form-close event handled by
            // OnFormCloseBefore.
            if (itemEvent.ItemUID == "17")
                itemEvent.CurrentForm.Close();
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_UpdateYield";
        }
    }
}

/*
 * Applies a yield value edited on a dialog form to the rows of a UDO's child collections, then
 * pushes the result back to the form that opened the dialog. HandleEvent limits handling to forms
 * of type DORBEFEN_UpdateYield. Just before the dialog closes, the header U_Yield is read from the
 * UDO held for the form. Each of the Items, Scraps and CoProducts collections is then updated by
 * the action chosen in its user data source. Formulas are recalculated if needed, and the UDO is
 * loaded into the parent form.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using PostSharp;

namespace CylaLia.ProcessForce.UI.Events.Custom.UpdateYield
{
    [EnableEvent("DORBEFEN_UpdateYield")]
    public class UpdateYieldEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The UDO is shared state keyed by the dialog's form UID; the as-cast gives null
                // if the stored resource is not an ExtendedUDO.
                var udo = FormDataHolder.GetResource(FormUID, "UDO") as ExtendedUDO;

                // U_Yield must hold a boxed double, or this cast throws.
                var yield = (double)udo.FieldDictionary["U_Yield"].Value;
                udo.FieldDictionary["U_Yield"].Value = yield + 1;
                udo.FieldDictionary["U_Yield"].Value = yield;
                var sources = itemEvent.CurrentForm.DataSources.UserDataSources;

                var itemsAction = sources.Item("Items").Value.Trim();
                var scrapsAction = sources.Item("Scraps").Value.Trim();
                var coprodAction = sources.Item("Copr").Value.Trim();

                Update(itemsAction, udo.Childs["Items"], yield);
                Update(scrapsAction, udo.Childs["Scraps"], yield);
                Update(coprodAction, udo.Childs["CoProducts"], yield);


                // FatherUID holds the UID of the form that opened this dialog; that form receives
                // the updated UDO below.
                var fatherForm = itemEvent.CurrentForm.DataSources.UserDataSources.Item("FatherUID").ValueEx.Trim();
                var form = ConnectionHolder.Application.Forms.Item(fatherForm);
                if (udo.RecalcRequired())
                    udo.RecalcFormulasNew();

                
                    // Freezing suspends redraw while the fields load; the finally block unfreezes
                    // the parent and clears its ChildForm value even if loading throws.
                    form.Freeze(true);
                    try
                    {

                        udo.LoadToForm(form);
                    }
                    finally
                    {
                        form.DataSources.UserDataSources.Item("ChildForm").ValueEx = string.Empty;
                        form.Freeze(false);
                    }
                
            }
            catch (Exception)
            {
                throw;
            }
        }


        private void Update(string action, ChildBeans beans, double yield)
        {
            // Action "A" sets every filled row; "1" sets only filled rows whose yield is not 100;
            // any other value leaves rows unchanged. Example: with yield 95 and action "1", rows
            // at 100 and 80 become 100 and 95.
            switch (action)
            {
                case "A":
                    foreach (ChildBeans row in (from IUDOChildBean p in beans.Childs
                                                where (p as ChildBeans).IsRowFilled()
                                                select p))
                    {
                        row.FieldDictionary["U_Yield"].Value = yield;
                    }
                    break;

                case "1":
                    foreach (ChildBeans row in (from IUDOChildBean p in beans.Childs
                                                where ((p as ChildBeans).IsRowFilled() && ((p as ChildBeans).FieldDictionary["U_Yield"].Value != 100d))
                                                select p))
                    {
                        row.FieldDictionary["U_Yield"].Value = yield;
                    }
                    break;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Pressing item 17 closes the dialog.
                if (itemEvent.ItemUID == "17")
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for this dialog's form type.
                return itemEvent.FormTypeEx == "DORBEFEN_UpdateYield";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

/*
 * Extends form type 153 at load time with extra controls from an XML layout, then places the new
 * label and combo box relative to existing items on that form. HandleEvent limits this handler to
 * forms of type 153, matching the EnableEvent attribute.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Items;
using SAPbobsCOM;
using System;
using System.Windows.Forms;
using CylaLia.Core.UI.Controls.Forms.Tools.BaseForms;
using CylaLia.Core.UI.Controls.Forms.Tools.CustomControls;
using CylaLia.ProcessForce.Core;
using CylaLia.ProcessForce.Tools;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]                    
    class UsersDefaultsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {


            try
            {
                // The XML must add stdProLbl and stdProCbx here, since the positioning calls below
                // look them up by those ids on the same form.
                CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\UsersDefaults\DORBEFEN_UsersDefaults.xml", "User Defaults");

                
                // This first sets the label and combo box relative to items 39 and 36; their
                // vertical position is then replaced by the lines below.
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);
                CylaLia.Core.UI.Tools.ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true, true);
                var item = itemEvent.CurrentForm.Items.Item("stdProLbl");
                // This places the label one pixel above a slot one item-height above item 91, for
                // example Top 100 and Height 14 give Top 85.
                item.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
                // Copying the label's Top puts the combo box on the same row.
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = item.Top;

            }
            
            catch (Exception e)
            {
                throw;
            }

        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {

                // Any other form type returns false, so this handler's event methods apply only to
                // form type 153.
                return itemEvent.FormType == 153;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}

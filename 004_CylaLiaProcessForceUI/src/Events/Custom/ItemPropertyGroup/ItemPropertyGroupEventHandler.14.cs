/*
 * Handles item events for forms of type "DORBEFEN_ItemPrpGrp": it cancels matrix loads while a
 * "Load" counter on the form is above zero, and rebuilds the form whenever a watched control
 * changes. After each form load it builds a resizer, which later resize events use to resize the
 * "ipgSubRct" rectangle. The isFormResizedForInitialization flag, set in the constructor and after
 * each load, makes the next resize event skip resizing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal class ItemPropertyGroupEventHandler : ApplicationItemEvent
    {
        public ItemPropertyGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            controlsToValidate = new List<string>();
            controlsToValidate.Add("grpCodTbx");
            controlsToValidate.Add("ipgSubMtx");
        }

        public override void OnMatrixLoadBefore(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // "Load" counts how many matrix loads to cancel. Each cancelled load lowers it by
                // one, so with "2" the next two loads are cancelled and the third runs. A value
                // Convert.ToInt32 cannot parse throws, the empty catch swallows it, and the load
                // proceeds.
                var load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnValidateAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only edited fields in the two controls listed in the constructor trigger a rebuild,
            // so a validate without a change does nothing.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                // The new document is a go-between: it reads the current form values and writes
                // them straight back, refreshing the form from its own data.
                var itemPropertyGruop = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Ipg) as API.Documents.ItemPropertyGroup.IItemPropertyGroup;

                try
                {
                    // Freezing hides the redraws between the two loads, and the finally block
                    // unfreezes the form even when the rebuild fails.
                    form.Freeze(true);
                    (itemPropertyGruop as API.Core.UIUDOBean).LoadFromForm(form);
                    (itemPropertyGruop as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_FormRefreshError", e.Message);
                }
                finally { form.Freeze(false); }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The default size comes from the form's XML definition. If either value is zero
                // or reading it throws, a height of 330 and a width of 500 are used.
                var height = Helpers.RectangleResizer.GetDefaultHeight(String.Concat(Environment.CurrentDirectory, "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml"), "DORBEFEN_ItemPrpGrp_");
                var width = Helpers.RectangleResizer.GetDefaultWidth(String.Concat(Environment.CurrentDirectory, "/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml"), "DORBEFEN_ItemPrpGrp_");
                if (height != 0 && width != 0)
                {
                    this.rectangleResizer = new RectangleResizer(height, width);
                }
                else
                {
                    this.rectangleResizer = new RectangleResizer(330, 500);
                }
            }
            catch (Exception)
            {
                this.rectangleResizer = new RectangleResizer(330, 500);
            }

            this.isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(form, "ipgSubRct");
            }

            // Whatever the event, the flag is cleared, so only one resize event is skipped after
            // it is set.
            this.isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }
}

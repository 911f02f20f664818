/*
 * Handles item events for the form whose type is "DORBEFEN_ItemPrpGrp", which HandleEvent uses as
 * its filter. A "Load" counter on the form suppresses matrix loads while it is above zero. Changes
 * to the watched controls refresh the form through an item property group document. The resizer
 * built on form load and the isFormResizedForInitialization flag let the "ipgSubRct" rectangle
 * follow every resize except the first one after construction or load.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using StatusBarTools = CylaLia.Core.UI.Tools.StatusBarTools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
    [EnableEvent("DORBEFEN_ItemPrpGrp")]
    internal class ItemPropertyGroupEventHandler : ApplicationItemEvent
    {
        public ItemPropertyGroupEventHandler()
        {
            // Starting as true makes the first resize event after construction be skipped.
            this.isFormResizedForInitialization = true;

            // Only changes to these controls trigger the form refresh in OnValidateAfter.
            this.controlsToValidate = new List<string>();
            this.controlsToValidate.Add("grpCodTbx");
            this.controlsToValidate.Add("ipgSubMtx");
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                // The "Load" value works as a countdown: "2" becomes "1" and this load is not
                // bubbled, while "0" lets the load go on. A missing or non-numeric value throws
                // and is ignored, so the load also goes on.
                int load = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    oForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                IItemPropertyGroup itemPropertyGroup =
                    API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ipgObject) as IItemPropertyGroup
                    ;
                try
                {
                    // Freezing hides the reload from view, and the finally block always unfreezes
                    // the form, even on error.
                    form.Freeze(true);

                    var _bean = itemPropertyGroup as CylaLia.ProcessForce.API.Core.UIUDOBean;

                    // Reads the current form values into the document and writes them straight
                    // back, so the form is redrawn from the document's state.
                    _bean.LoadFromForm(form);
                   _bean.LoadToForm(form);
                }
                catch (Exception Ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_FormRefreshError", Ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Default size comes from the form XML under the working directory. If either
                // dimension is 0 or reading throws, 330 by 500 is used.
                int defaultHeight = Helpers.RectangleResizer.GetDefaultHeight(
                    Environment.CurrentDirectory +
                    @"/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                int defaultWidth =
                    Helpers.RectangleResizer.GetDefaultWidth(
                        Environment.CurrentDirectory + @"/UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", "DORBEFEN_ItemPrpGrp_");
                if (defaultHeight == 0 || defaultWidth == 0)
                    this.
                        rectangleResizer = new RectangleResizer(330, 500);
                else
                    this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                this.rectangleResizer = new RectangleResizer(330, 500);
            }
            // The resize that follows loading is then skipped instead of resizing from stale
            // sizes.
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is cleared on every call, so only one resize is skipped. After a load, the
            // first resize is ignored and the second resizes "ipgSubRct".
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form oForm = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(oForm, new string[] { "ipgSubRct" });
            }
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPrpGrp";
        }
    }
}

/*
 * Handles SAP Business One UI events for the form type "DORBEFEN_ItemTxtGrp", which HandleEvent
 * uses as its filter. A "Load" user data source works as a countdown that cancels that many matrix
 * loads. A validated item that is in ItemsToValidate triggers a reload of the form through an item
 * text group document. Form load builds a RectangleResizer from default sizes read from the form
 * XML. Resize events then use it, except the first resize after construction or load, which the
 * isFormResizedForInitialization flag skips.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    [Log]
    internal class ItemTextGroupEventHandler : ApplicationItemEvent
    {
        // Set when the form loads; rescales the frame rectangle on resize.
        private RectangleResizer rectangleResizer;
        public ItemTextGroupEventHandler() : base()
        {
            // rectangleResizer only exists after OnFormLoadAfter, so the first resize must not
            // rescale; the validation list starts empty.
            this.isFormResizedForInitialization = true;
            this.ItemsToValidate = new List<string>();
        }


        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var oForm = itemEvent.CurrentForm;
                try
                {
                    // Any failure is swallowed and the load proceeds, for example a missing data
                    // source or a value that does not parse.
                    int load = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    // With "3" stored, this load is cancelled and "2" is written back; at 0 or
                    // below loads go through.
                    if (load > 0)
                    {
                        base.SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch
                {

                }
            }
            catch (Exception ee)
            {
                throw;
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception ee)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if ((itemEvent.ItemChanged))
                {
                    // Only changed items listed in ItemsToValidate cause a reload; all others are
                    // ignored.
                    if (ItemsToValidate.Contains(itemEvent.ItemUID))
                    {
                        var oForm = itemEvent.CurrentForm;
                        try
                        {
                            // Freezing suppresses redraws while the form is rewritten; the finally
                            // block unfreezes it even when the reload fails.
                            oForm.Freeze(true);

                            // A new document reads the current form values and writes them
                            // straight back, so the form shows the document's view of its own
                            // data.
                            var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemTextGroup) as IItemTextGroup;
                            udo.LoadFromForm(oForm);
                            udo.LoadToForm(oForm);
                        }
                        catch (Exception ee)
                        {
                            // Reload errors go to the status bar instead of propagating out of the
                            // event.
                            ConnectionHolder.Application.StatusBar.SetText(ee.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            oForm.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                throw;
            }
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Both sizes come from the form definition file under the current working
                    // directory.
                    int height = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight($@"{System.Environment.CurrentDirectory}\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    int width = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth($@"{System.Environment.CurrentDirectory}\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");

                    // Either size at zero, or any exception while reading, falls back to height
                    // 330 and width 520.
                    if (height == 0 || width == 0)
                        this.rectangleResizer = new RectangleResizer(330, 520);
                    else
                        this.rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception ex)
                {
                    this.rectangleResizer = new RectangleResizer(330, 520);
                }
                // Re-arms the skip so the resize that follows loading keeps the form's layout.
                this.isFormResizedForInitialization = true;
            }
            catch (Exception ee)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Rescaling happens only on the after-action of the event.
                if (!itemEvent.BeforeAction)
                {
                    if (!isFormResizedForInitialization)
                    {
                        Form oForm = itemEvent.CurrentForm;
                        rectangleResizer.Resize(oForm);
                    }
                }
                // The flag clears on every call, including before-action ones, so only the first
                // resize event of any kind is skipped.
                this.isFormResizedForInitialization = false;
            }
            catch (Exception ee)
            {
                throw;
            }
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // True only for this form type.
                return (itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp");
            }
            catch (Exception ee)
            {
                throw;
            }
        }
    }
}

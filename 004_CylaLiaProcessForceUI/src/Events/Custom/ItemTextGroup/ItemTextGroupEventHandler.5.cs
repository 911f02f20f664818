/*
 * Handles SAP Business One item events for forms whose FormTypeEx is "DORBEFEN_ItemTxtGrp", since
 * HandleEvent accepts only that type. A "Load" counter in the form's user data sources lets matrix
 * loads be cancelled a set number of times. Changed items listed in ItemsToValidate make an item
 * text group document read the form and write it back. Form load builds the resizer used by later
 * resize events, and isFormResizedForInitialization makes the first resize after a load skip that
 * resizer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Item;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupEventHandler : ApplicationItemEvent
    {
        public ItemTextGroupEventHandler()
        {
            // Starts true so the first resize event, which arrives before any form load has built
            // rectangleResizer, skips Resize.
            this.isFormResizedForInitialization = true;
            this.ItemsToValidate = new System.Collections.Generic.List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // A missing "Load" data source or a non-numeric value throws here and is
                    // swallowed by the inner catch, so the matrix load then goes ahead unchanged.
                    int load = Convert.ToInt32(activeForm.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        // While the counter is positive this load is cancelled; for example "2"
                        // cancels the next two loads (2→1, 1→0) and lets the third through.
                        SetBubbleEvent(false);

                        activeForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch (Exception ex)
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reacts only when the value really changed and the item UID is in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form redrawing during the round trip, and the finally
                        // block always unfreezes it, even after an error.
                        form.Freeze(true);
                        // The new document is filled from the form and then written back to it, so
                        // whatever the document does with the values on loading shows on screen;
                        // any exception goes to the status bar instead of being rethrown.
                        var groupDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as CylaLia.ProcessForce.API.Documents.ItemTextGroup.IItemTextGroup;

                        ((object)groupDoc as UIUDOBean).LoadFromForm(form);
                        ((object)groupDoc as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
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
                    // Both sizes come from the same form XML under the process's current
                    // directory, with the same item prefix; if either is 0 or reading throws, the
                    // 330, 520 pair is used instead.
                    var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    if (defaultHeight == 0 || defaultWidth == 0)
                        this.rectangleResizer = new RectangleResizer(330, 520);
                    else
                        this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
                catch (Exception ex)
                {
                    this.rectangleResizer = new RectangleResizer(330, 520);
                }

                // Re-arms the flag so the resize that follows this load is not passed to the
                // resizer.
                this.isFormResizedForInitialization = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only on after-action events once the initial resize has passed.
                if (!itemEvent.BeforeAction)
                    if (!isFormResizedForInitialization)
                    {
                        var form = itemEvent.CurrentForm;

                        rectangleResizer.Resize(form, new string[0]);
                    }
                // Cleared after every resize event, so from then on each after-action resize
                // reaches Resize.
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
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
                return (itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}

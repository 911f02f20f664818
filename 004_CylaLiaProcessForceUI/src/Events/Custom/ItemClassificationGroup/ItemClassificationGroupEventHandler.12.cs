/*
 * Reacts to SAP Business One UI events for the item classification group form, which HandleEvent
 * selects by form type. A numeric "Load" user data source works as a countdown that cancels matrix
 * loads until it reaches zero. When a listed item is validated, the form is round-tripped through
 * an item classification group document so the values shown are refreshed. Form load builds a
 * RectangleResizer from the default size in the form's XML definition, and later resize events use
 * it. The isFormResizedForInitialization flag makes the handler skip the resize that follows
 * initialization.
 */
using System;
using System.Collections.Generic;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;

using SAPbobsCOM;

using SAPbouiCOM;

using Exception = System.Exception;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupEventHandler : ApplicationItemEvent
    {
        // Set when the form loads; rescales the frame rectangle on resize.
        private RectangleResizer rectangleResizer;
        #region Constructors

        public ItemClassificationGroupEventHandler()
        {
            // Starts true so the first resize event only clears the flag instead of rescaling.
            this.isFormResizedForInitialization = true;
            this.ItemsToValidate = new List<string>();
        }

        #endregion

        #region Public Methods

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form Form = itemEvent.CurrentForm;
                try
                {
                    // Any failure here, such as a missing "Load" source or a non-numeric value, is
                    // swallowed by the empty catch, and the matrix load then proceeds normally.
                    int counter = Convert.ToInt32(Form.DataSources.UserDataSources.Item("Load").Value);

                    // Each positive count cancels one load and stores one less. "2" blocks this
                    // load and stores "1", the next load is blocked and stores "0", and the third
                    // load proceeds.
                    if (counter > 0)
                    {
                        this.SetBubbleEvent(false);
                        Form.DataSources.UserDataSources.Item("Load").Value = (counter - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch (Exception e)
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
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Acts only when the value actually changed and the item's UID is listed in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form currentForm = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing suppresses redraw while the document reads from and writes back
                        // to the form, and the finally block unfreezes it even when loading fails.
                        currentForm.Freeze(true);

                        IItemClassificationGroup itemClassificationGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                        itemClassificationGroup.LoadFromForm(currentForm);
                        itemClassificationGroup.LoadToForm(currentForm);
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown as a short status bar error rather than rethrown, so
                        // the validation event itself does not fail.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        currentForm.Freeze(false);
                    }
                }
            }
            catch (Exception e)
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
                    // Both dimensions are read from the same form XML under the current directory,
                    // using the same prefix.
                    var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml",
                        "DORBEFEN_ItemClasGrp_");
                    var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml",
                         "DORBEFEN_ItemClasGrp_");
                    // A zero for either dimension, or any exception while reading them, falls back
                    // to height 330 and width 520.
                    if (height == 0 || width == 0)
                    {
                        this.rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        this.rectangleResizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception)
                {

                    this.rectangleResizer = new RectangleResizer(330, 520);
                }

                // Sets the flag again so the resize that comes with loading does not rescale the
                // frame.
                this.isFormResizedForInitialization = true;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Before-action events and the first resize after initialization are skipped, yet
                // both still clear the flag below.
                if (!itemEvent.BeforeAction
                    && !this.isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(form, new string[0]);
                }

                this.isFormResizedForInitialization = false;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }

        #endregion Private Methods

        #region Public Methods

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Uses the same form type as the EnableEvent attribute, and events from any other
                // form type return false.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";
            }
            catch (Exception e)
            {

                throw;
            }
        }

        #endregion Public Methods
    }
}

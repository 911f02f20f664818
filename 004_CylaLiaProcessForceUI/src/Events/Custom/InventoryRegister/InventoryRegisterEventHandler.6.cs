/*
 * Handles item events for one inventory register form. After the form loads, it builds a
 * RectangleResizer from default height and width read from the form's XML definition, falling back
 * to 500 by 700. Before a matrix load, it uses a "Load" counter kept in a form user data source to
 * cancel matrix loads while that counter is positive.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.DataModel;
using CylaLia.ProcessForce.DataModel.RubberStamps;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.InventoryRegister
{
    [EnableEvent("DORBEFEN_InvReg")]
    internal class InventoryRegisterEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Null until OnFormLoadAfter builds it.
        /// </summary>
        private RectangleResizer resizer;
        /// <summary>
        /// Set true both here and on each form load.
        /// </summary>
        private bool isInitResizing;

        public InventoryRegisterEventHandler()
        {
            isInitResizing = true;
            validatingControls = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var objForm = itemEvent.CurrentForm;
                try
                {
                    // The counter is stored as text; a non-numeric value throws, the inner catch
                    // swallows it, and the event goes ahead.
                    Int32 dbLoadCount = Convert.ToInt32(objForm.DataSources.UserDataSources.Item("Load").Value);
                    if (dbLoadCount > 0)
                    {
                        // Each positive count cancels one matrix load: a count of 2 cancels this
                        // load and stores 1, cancels the next and stores 0, then lets later loads
                        // through.
                        SetBubbleEvent(false);
                        objForm.DataSources.UserDataSources.Item("Load").Value = (--dbLoadCount).ToString();

                    }
                }
                catch (Exception)
                {
                }

            }
            catch (Exception)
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
                    // Both dimensions come from the same XML file, resolved against the current
                    // working directory, with the "DORBEFEN_InvReg_" prefix.
                    int height =
                  RectangleResizer.GetDefaultHeight(
                      System.IO.Path.Combine(Environment.CurrentDirectory,
                     @"UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml"), "DORBEFEN_InvReg_");
                    int width =
                      RectangleResizer.GetDefaultWidth(
                          System.IO.Path.Combine(Environment.CurrentDirectory,
                         @"UI/Forms/Custom/InventoryRegistry/DORBEFEN_InventoryRegistryForm.xml"), "DORBEFEN_InvReg_");
                    // A zero in either dimension selects the default, passed as height 500 and
                    // width 700.
                    if (height == 0 || width == 0)
                    {
                        resizer = new RectangleResizer(500, 700);
                    }
                    else
                    {
                        resizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception)
                {
                    // Any failure reading the file gives the same default.
                    resizer = new RectangleResizer(500, 700);
                }
                isInitResizing = true;
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events for the "DORBEFEN_InvReg" form type reach this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_InvReg";
        }
    }
}

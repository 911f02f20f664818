/*
 * Keeps the routing form's size in static fields shared by every handler instance, and turns each
 * new form size into a width for the matrix. CalculateMatrixWidth reads the live form size and
 * clamps it to the default size. It then saves the accepted size as the current one, clears the
 * temporary new-size fields and returns the width. InitializeFormResizeInfo loads resize layout
 * data from the form's XML definition file.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    internal partial class RoutingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs once before the type is first used, so currentGrid is set for all instances before
        /// any handler reads it.
        /// </summary>
        static RoutingEventHandler()
        {
            currentGrid = "";

        }
        #region ExtraMethods
        /// <summary>
        /// Returns the clamped form width minus 35. For example, a form resized to 900 returns 865,
        /// and 900 becomes the stored current width.
        /// </summary>
        public int CalculateMatrixWidth(SAPbouiCOM.Form form)
        {
            int matrixWidth = 0;
            newFormHeight = form.Height;
            newFormWidth = form.Width;
            int currentFormHeightDuringEvent = form.Height;
            int currentFormWidthDuringEvent = form.Width;
            // Sizes below the defaults are raised to them, so the returned width is never less
            // than the default width minus 35.
            if (newFormHeight < RoutingEventHandler.defaultFormHeight)
            {
                newFormHeight = RoutingEventHandler.defaultFormHeight;
            }
            if (newFormWidth < RoutingEventHandler.defaultFormWidth)
            {
                newFormWidth = RoutingEventHandler.defaultFormWidth;
            }
            if (newFormWidth > RoutingEventHandler.currentFormWidth)
            {
                matrixWidth += newFormWidth - RoutingEventHandler.currentFormWidth - 35;
            }
            else
            {
                matrixWidth -= RoutingEventHandler.currentFormWidth - newFormWidth - 35;
            }
            if (newFormHeight < RoutingEventHandler.defaultFormHeight)
            {
                RoutingEventHandler.currentFormHeight = currentFormHeightDuringEvent;
            }
            else
            {
                // The accepted height is kept as the current height for comparison on the next
                // resize event.
                RoutingEventHandler.currentFormHeight = newFormHeight;
            }
            if (newFormWidth < RoutingEventHandler.defaultFormWidth)
            {
                RoutingEventHandler.currentFormWidth = currentFormWidthDuringEvent;
                matrixWidth = 565;
            }
            else
            {
                RoutingEventHandler.currentFormWidth = newFormWidth;
                matrixWidth = newFormWidth - 35;
            }
            // The new-size fields only hold values during this call, so they are reset to 0 before
            // returning.
            RoutingEventHandler.newFormHeight = 0;
            RoutingEventHandler.newFormWidth = 0;
            return matrixWidth;
        }
        public void InitializeFormResizeInfo()
        {
            // The path is resolved against the process working directory, so the form XML is found
            // relative to that directory and not to the assembly's location.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\\Forms\\Custom\\Routing\\DORBEFEN_RoutingForm.xml"));
        }
        #endregion
    }
}

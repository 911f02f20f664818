/*
 * Builds the resize information for the quality control test form from its XML layout file.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    partial class QualityControlTestEventHandler : ApplicationItemEvent
    {
        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path is built from the process's current directory, so the layout is found
                // only when that directory holds the UI folder.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\QualityControl\QualityControlTest\DORBEFEN_QualityControlTestForm.xml");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

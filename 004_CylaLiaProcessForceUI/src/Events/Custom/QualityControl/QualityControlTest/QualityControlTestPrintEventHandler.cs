/*
 * Supplies the print layout key for forms of type DORBEFEN_QCTest. HandleEvent admits only layout
 * key events from such forms. Before the layout key is used, the handler reads the open quality
 * control test from the form and passes its DocEntry as the key.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Contexts;
using PostSharp.Patterns.Diagnostics.RecordBuilders;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    [EnableEvent("DORBEFEN_QCTest")]
    class QualityControlTestPrintEventHandler : ApplicationLayoutEvent
    {           
        #region Overrides
        public override void OnBeforeLayoutKeyPressed(ref SAPbouiCOM.LayoutKeyInfo eventInfo)
        {
            // Set first so the layout key request goes on once the key is filled in below.
            this.BubbleEvent = true;
            
            var form = ConnectionHolder.Application.Forms.Item(eventInfo.FormUID);
            IQualityControlTest2 udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.QualityControlTest) as IQualityControlTest2;
            ((object)udo as UIUDOBean).LoadFromForm(form);
            // For example, DocEntry 42 becomes the key "42", which ties the printed layout to the
            // record shown on the form.
            eventInfo.LayoutKey = udo.DocEntry.ToString();            
        }

        public override void OnAfterLayoutKeyPressed(ref SAPbouiCOM.LayoutKeyInfo eventInfo)
        {
            
        }

        public override bool HandleEvent(ref SAPbouiCOM.LayoutKeyInfo eventInfo)
        {            
            // Only forms of type DORBEFEN_QCTest are handled; layout key events from any other form
            // pass this handler by.
            return ConnectionHolder.Application.Forms.Item(eventInfo.FormUID).TypeEx=="DORBEFEN_QCTest";
        }
        #endregion
    }
}

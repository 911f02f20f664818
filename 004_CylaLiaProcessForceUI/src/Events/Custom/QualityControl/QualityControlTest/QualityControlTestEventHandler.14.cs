/*
 * Handles a double-click on the file path column of the attachments matrix, before the default
 * handling runs. It loads the form into a quality control test document. If the test status is not
 * "CL", it either rebuilds the clicked attachment's full path or sets the form's file dialog flag.
 * For status "CL" it clears the flag and cancels the event.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core.LinkedObjects.Execution;
    using CylaLia.ProcessForce.API.Core.Repository;
    using CylaLia.ProcessForce.API.UDO;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Repository.Criteria.Expresions;
    using CylaLia.ProcessForce.API.Core.Repository.Criteria.Expresions.Enums;
    using CylaLia.ProcessForce.Models;
    using CylaLia.ProcessForce.API.Documents;
    using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl;
    using CylaLia.ProcessForce.Services.Quality;
    using SAPbouiCOM;
    using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest;
    using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
    using CylaLia.ProcessForce.API.Core.Factory;

    [EnableEvent("DORBEFEN_QCTest")]
    internal class QualityControlTestEventHandler : ApplicationItemEvent
    {
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Other items and columns pass through untouched.
            if (itemEvent.ItemUID == "QctAttMtx" && itemEvent.ColUID == "fpathCol")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // The finally block unfreezes the form even if loading or writing back throws.
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.QualityControlTest) as IQualityControlTest2;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    if (!udo.U_Status.Equals("CL")) 
                    {
                        udo.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(udo.Attachments.U_FullPath))
                        {
                            // Rebuilt only when a full path already exists, then written back to
                            // the form.
                            udo.Attachments.U_FullPath = System.IO.Path.Combine(udo.Attachments.U_Path, udo.Attachments.U_FileName);
                            (udo as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        else
                        {
                            // The event keeps bubbling here, since SetBubbleEvent is not called.
                            QualityControlTestForm.IsFileDialogDisplayed = true;
                        }
                    }
                    else
                    {
                        QualityControlTestForm.IsFileDialogDisplayed = false;
                        // This stops the default double-click handling for "CL" tests.
                        SetBubbleEvent(false);
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }
    }
}

/*
 * Handles combo-box selections and double-clicks on the test protocol form. OnComboSelectAfter
 * routes by item UID, and for the two property matrices also by column UID, either to a generic
 * data refresh or to a handler. That handler loads the form into a test protocol document, changes
 * it and writes it back. OnDoubleClickAfter handles the attachments matrix and sorts the property
 * matrices when a column header is double-clicked. Each document-editing path freezes the form and
 * unfreezes it in finally, and both event methods pass the form to ReleaseComObject in finally.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;

    [Log]
    internal partial class TestProtocolEventHandler : ApplicationItemEvent
    {
        #region UIAPI

        //In this method you can get information about events which are executed after base event.
        //This event gives you information about what has happend and whether was succeed or not.
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is read once and handed to the handlers; the finally block passes it to
            // ReleaseComObject even when a handler throws.
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // Item UIDs not listed here fall through with no action.
                switch (itemEvent.ItemUID)
                {
                    case TestProtocolForm.Controls.TrsOprCmb.ID:
                        RefreshFormOperationByType(form, itemEvent);
                        break;
                    case  TestProtocolForm.Controls.QcProperties.ID:
                        TestPropertyComboSelectAfter(form, itemEvent);
                        break;
                    case TestProtocolForm.Controls.ItemProperties.ID:
                         ItemPropertieComboSelectAfter(form, itemEvent);
                        break;
                    case  TestProtocolForm.Controls.QCResources.ID:

                         TestResourceComboSelectAfter(form, itemEvent);
                        break;
                    case  TestProtocolForm.Controls.QCItems.ID:
                        TestItemComboSelectAfter(itemEvent);
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // An exception from any handler is caught here and passed to RegisterError with
                // its message, so it does not leave this event.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }

        }

        private static void TestItemComboSelectAfter(PItemEvent itemEvent)
        {
            //refresh
            QualityControlTestTools.RefreshDataForm(itemEvent);
        }

        private static void TestResourceComboSelectAfter(SAPbouiCOM.Form form, PItemEvent itemEvent)
        {
            // The switch has only a default branch, so every column of the resources matrix gets
            // the same refresh.
            switch (itemEvent.ColUID)
            {
                default:
                    QualityControlTestTools.RefreshDataForm(itemEvent);
                    break;
            }
        }

        void TestPropertyComboSelectAfter(SAPbouiCOM.Form form, PItemEvent itemEvent) 
        {
            switch (itemEvent.ColUID)
            {
                // A selection in the expression column zeroes that row's upper range value and
                // resets the column's editability; any other column only refreshes the data.
                case "prpExpCol":
                    AfterPrpExp(form, itemEvent);
                    break;
                default:
                    QualityControlTestTools.RefreshDataForm(itemEvent);
                    break;
            }
        }

        void ItemPropertieComboSelectAfter(SAPbouiCOM.Form form, PItemEvent itemEvent)
        {
            switch (itemEvent.ColUID)
            {
                // Same split as for the QC properties matrix, but for the item properties matrix
                // and its own expression column.
                case "iprExpCol":
                    AfterIprExp(form, itemEvent);
                    break;
                default:
                    QualityControlTestTools.RefreshDataForm(itemEvent);
                    break;
            }
        }

        private static void RefreshFormOperationByType(SAPbouiCOM.Form form, PItemEvent itemEvent)
        {
            try
            {
                // Freezing stops the form from redrawing while values are read and written back;
                // finally always unfreezes it.
                form.Freeze(true);

                // A new document is created for each event and filled from the form's current
                // values, so no state is kept between selections.
                ITestProtocol udoTestProtocol = UdoFactoryClass.CreateDocument("", ObjectTypes.Test);


                udoTestProtocol.LoadFromForm(form);

                // With no operation code set, a U_TsrOnly4MorWithOperation value of Yes is reset
                // to No and written back to the form.
                if (String.IsNullOrEmpty(udoTestProtocol.U_TrsOprCode)
                    && udoTestProtocol.U_TsrOnly4MorWithOperation == YesNoType.ctYes)
                {
                    udoTestProtocol.U_TsrOnly4MorWithOperation = YesNoType.ctNo;
                    udoTestProtocol.LoadToForm(form);
                }

            // The checkbox is enabled only when U_TrsMnfOrder is Yes and an operation code is set.
            // For example, Yes with an empty code leaves it disabled.
            form.Items.Item(TestProtocolForm.Controls.TrsMnfOrdChk.ID).Enabled = udoTestProtocol.U_TrsMnfOrder == YesNoType.ctYes &&
                                                                            !String.IsNullOrEmpty(udoTestProtocol.U_TrsOprCode);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        private static void AfterPrpExp(SAPbouiCOM.Form form, PItemEvent itemEvent)
        {
            try
            {
                form.Freeze(true);

                ITestProtocol udoTestProtocol = UdoFactoryClass.CreateDocument("", ObjectTypes.Test);


                udoTestProtocol.LoadFromForm(form, true);

                udoTestProtocol.Properties.SetCurrentLine(itemEvent.Row - 1);
                udoTestProtocol.Properties.U_RangeValueTo = 0;

                // This helper takes the 1-based matrix row, not the line index used above.
                FormTools.Set_ValueTo_ColumnAsEditable(form, udoTestProtocol, FormTools.QCMatrixKind.QualityControl, itemEvent.Row);

                // Writing the document back is what shows the zeroed value on the form.
                udoTestProtocol.LoadToForm(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        private static void AfterIprExp(SAPbouiCOM.Form form, PItemEvent itemEvent)
        {
            try
            {
                form.Freeze(true);

                ITestProtocol udoTestProtocol = UdoFactoryClass.CreateDocument("", ObjectTypes.Test);


                udoTestProtocol.LoadFromForm(form, true);

                udoTestProtocol.ItemProperties.SetCurrentLine(itemEvent.Row - 1);
                udoTestProtocol.ItemProperties.U_RangeValueTo = 0;

                FormTools.Set_ValueTo_ColumnAsEditable(form, udoTestProtocol, FormTools.QCMatrixKind.ItemProperties, itemEvent.Row);

                udoTestProtocol.LoadToForm(form);
            }
            finally
            {
                form.Freeze(false);
            }
        }
       

        //In this method you can get information about doubleclick events which appeared after of base event.
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // There is no catch here, so exceptions propagate to the caller; the form is still
            // passed to ReleaseComObject.
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case TestProtocolForm.Controls.AttachmentsMatrix.ID:
                        // The flag is copied into a local, passed by ref to the helper and stored
                        // back afterwards, so whatever the helper sets is kept.
                        var isAttachmentFileDialogDisplayed = TestProtocolForm.IsFileDialogDisplayed;
                        Attachments.AttachmentsMatrixOnDoubleClickAfter(TestProtocolForm.Controls.AttachmentsMatrix.ID, "fpathCol",
                            ObjectTypes.Test, itemEvent, ref isAttachmentFileDialogDisplayed);
                        TestProtocolForm.IsFileDialogDisplayed = isAttachmentFileDialogDisplayed;
                        break;
                    case  TestProtocolForm.Controls.QcProperties.ID:
                        // Row 0 is the column header row, so only a header double-click sorts;
                        // double-clicks on data rows do nothing.
                        if (itemEvent.Row == 0)
                            FormTools.SortMatriOrGrid(itemEvent.CurrentForm, itemEvent.ItemUID, itemEvent.ColUID, TestProtocolForm.Controls.QcProperties.SortSupportedColumns, ref TestPropertiesSortType);
                        break;
                    case TestProtocolForm.Controls.ItemProperties.ID:
                        if (itemEvent.Row == 0)
                            FormTools.SortMatriOrGrid(itemEvent.CurrentForm, itemEvent.ItemUID, itemEvent.ColUID, TestProtocolForm.Controls.ItemProperties.SortSupportedColumns, ref ItemPropertiesSortType);
                        break;
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        #endregion
    }
}

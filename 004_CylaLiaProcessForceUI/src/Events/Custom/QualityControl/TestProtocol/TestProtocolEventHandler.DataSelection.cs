/*
 * Copies a revision code picked in a data selector into an open test protocol form, and routes
 * item events for that form type. The form is frozen while the document is loaded from the form,
 * changed and written back, then unfrozen. The selector form and its holder are disposed whenever
 * this form type is handled, even when nothing was picked. Errors are reported through
 * ExceptionHandler, and the form COM object is released in every case.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    internal partial class TestProtocolEventHandler : ApplicationItemEvent
    {
        #region OnDataSelectionAfter

        /// <summary>
        /// Acts only when a selector is registered and the target form is a test protocol form;
        /// other forms are left untouched apart from releasing the COM reference.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid,
            SortedList<int, Dictionary<string, object>> data)
        {
            var form = ConnectionHolder.Application.Forms.Item(FormUid);
            try
            {
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && form.TypeEx == "DORBEFEN_TestPrcl")
                {
                    try
                    {
                        form.Freeze(true);
                        // The entry with the lowest key is taken as the choice, and only if it has
                        // at least one field; its "U_Code" value becomes the revision code.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            var testProtocol = (ITestProtocol)UdoFactoryClass.CreateDocument("",
                                ObjectTypes.pf_OTestProtocol);
                            testProtocol.LoadFromForm(form, true);
                            testProtocol.U_RevCode = (string)data[data.Keys[0]]["U_Code"];
                            // The operation code is cleared because the operation combo box is
                            // rebuilt below for the new item and revision pair.
                            testProtocol.U_TrsOprCode = "";

                            API.Documents.QualityControl.QualityControlTools.SetOperationComboBox(form, "trsOprCmb", testProtocol.U_ItemCode, testProtocol.U_RevCode);

                            testProtocol.LoadToForm(form);
                            // An edited existing document is put into update mode so the change
                            // can be saved; add mode is kept as it is.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        // Runs even on an exception or an empty selection, so the form is never
                        // left frozen and the selector is always closed.
                        form.Freeze(false);
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases the form obtained from the application's Forms collection at the top of
                // this method.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        #endregion OnDataSelectionAfter

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrcl";
        }
    }
}

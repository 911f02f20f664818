using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    // Written from their callers: the test protocol screen's initializer and data handler.
    public static partial class FormTools
    {
        /// <summary>The index of each column of a matrix by its UID, as the matrix held them when made.</summary>
        public class MatrixColumns
        {
            private readonly Dictionary<string, int> indexes = new Dictionary<string, int>();

            public MatrixColumns(Matrix matrix)
            {
                Columns columns = matrix.Columns;
                for (int i = 0; i < columns.Count; i++)
                    indexes[columns.Item(i).UniqueID] = i;
            }
        }

        /// <summary>
        /// Enables the transactions tab's controls by the protocol's transaction flags, as the screen's
        /// item handler does when those check boxes are clicked: the business partner for goods receipt
        /// PO or A/P invoice, the main business partner for pick receipt or goods receipt, the operation
        /// for a manufacturing order, the work order check box when an operation is set, the serial
        /// number box for a manufacturing order or pick receipt (both always in find mode).
        /// </summary>
        public static void SetControlsOnQCTestProtocolForm(Form form, ITestProtocol protocol)
        {
            bool find = form.Mode == BoFormMode.fm_FIND_MODE;
            form.Items.Item("trsBPCTbx").Enabled = protocol.U_TrsPurApInv == YesNoType.Yes || protocol.U_TrsPurGdsRcptPo == YesNoType.Yes;
            form.Items.Item("trsMBPTbx").Enabled = protocol.U_TrsMnfPickRcpt == YesNoType.Yes || protocol.U_TrsMnfGdsRcpt == YesNoType.Yes;
            form.Items.Item("trsOprCmb").Enabled = protocol.U_TrsMnfOrder == YesNoType.Yes;
            form.Items.Item("trsMWOOChk").Enabled = find || (protocol.U_TrsMnfOrder == YesNoType.Yes && !string.IsNullOrEmpty(protocol.U_TrsOprCode));
            form.Items.Item("trsSnBtCbx").Enabled = find || protocol.U_TrsMnfOrder == YesNoType.Yes || protocol.U_TrsMnfPickRcpt == YesNoType.Yes;
        }
    }
}

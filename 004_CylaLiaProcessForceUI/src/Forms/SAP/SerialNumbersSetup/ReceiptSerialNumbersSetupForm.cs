/*
 * Identifies the receipt serial number setup form (type "21"): OK and Cancel, the document rows
 * matrix "43", the serial numbers matrix "3" with three columns, and a user data source for a form
 * unique id. AllowedFormTypes maps SapBoDocuments values to form type strings and holds two
 * entries.
 */
#region using

using CylaLia.ProcessForce.Tools.Enums;

#endregion

#region using

using System.Collections.Generic;

#endregion

namespace CylaLia.ProcessForce.UI.Forms.SAP.SerialNumbersSetup
{
    internal class ReceiptSerialNumbersSetupForm
    {
        private static Dictionary<SapBoDocuments, string> allowedFormTypes;
        public static Dictionary<SapBoDocuments, string> AllowedFormTypes
        {
            get
            {
                // Built lazily on first read with GoodsReceipt -> "721" and GoodsReceiptPo ->
                // "143"; later reads return the same mutable instance. "143" equals
                // GoodsReceiptPoForm.FormTypeEx, so changing one without the other makes them
                // disagree. A kind that is not listed throws KeyNotFoundException through the
                // indexer.
                if (allowedFormTypes == null)
                {
                    allowedFormTypes = new Dictionary<SapBoDocuments, string>();
                    allowedFormTypes.Add(SapBoDocuments.GoodsReceipt
                                        , "721");
                    allowedFormTypes.Add(SapBoDocuments.GoodsReceiptPo
                                       , "143");
                    return allowedFormTypes;
                }
                return allowedFormTypes;
            }
        }

        public const string FormTypeEx = "21";
        public ReceiptSerialNumbersSetupForm()
        {
        }

        #region Formular SAP

        internal class DataSources
        {
            public DataSources()
            {

            }

            internal class UserDataSources
            {
                public const string FormUniqueId = "FormUid";

                public UserDataSources()
                {

                }
            }

            #endregion

        }

        #region Controls SAP

        internal class Controls
        {
            public const string OkButton = "1";
            public const string CancelButton = "2";

            public Controls()
            {
            }

            #region Controls SAP

            internal class DocumentRows
            {
                /// <summary>
                /// The matrix UIDs are the reverse of the issue form: here document rows are "43"
                /// and serial numbers are "3", while on the issue form "3" is the document rows
                /// matrix.
                /// </summary>
                public const string Matrix = "43";

                public DocumentRows()
                {
                }
            }

            internal class SerialNumbers
            {
                public const string Matrix = "3";

                public SerialNumbers()
                {
                }

                #region Matrix SAP

                internal class Columns
                {
                    public const string InternalSerialNumber = "54";
                    public const string ManufacturerSerialNumber = "1";
                    public const string BatchId = "53";

                    public Columns()
                    {
                    }
                }

                #endregion

            }

            #endregion

        }

        #endregion
    }
}

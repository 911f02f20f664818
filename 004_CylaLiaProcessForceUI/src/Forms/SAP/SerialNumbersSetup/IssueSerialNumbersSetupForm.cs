/*
 * Identifies the issue serial number setup form (type "25"): its OK and Cancel buttons, the
 * document rows matrix "3", the serial numbers matrix "55" with four columns, and a user data
 * source for a form unique id. AllowedFormTypes maps SapBoDocuments values to form type strings
 * and holds one entry, GoodsIssue mapped to "720".
 */
#region using

using CylaLia.ProcessForce.Tools.Enums;

#endregion

#region using

using System.Collections.Generic;

#endregion

namespace CylaLia.ProcessForce.UI.Forms.SAP.SerialNumbersSetup
{
    using System.Collections.Generic;

    internal class IssueSerialNumbersSetupForm
    {

        /// <summary>
        /// Backing field for AllowedFormTypes; it stays null until the getter first runs.
        /// </summary>
        private static Dictionary<SapBoDocuments, string> allowedFormTypes;
        public static Dictionary<SapBoDocuments, string> AllowedFormTypes
        {
            get
            {
                // Built on first read: the getter creates the dictionary and adds GoodsIssue ->
                // "720", and later reads return that same instance. A document kind that is not
                // listed is absent, so the indexer throws KeyNotFoundException for it, while
                // TryGetValue or ContainsKey do not. The dictionary is mutable, so an entry added
                // by a caller stays for the rest of the process.
                if (allowedFormTypes == null)
                {
                    allowedFormTypes = new Dictionary<SapBoDocuments, string>();
                    allowedFormTypes.Add(SapBoDocuments.GoodsIssue
                                        , "720");
                    return allowedFormTypes;
                }
                return allowedFormTypes;
            }
        }

        public const string FormTypeEx = "25";

        public IssueSerialNumbersSetupForm()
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
                public const string Matrix = "3";

                public DocumentRows()
                {
                }
            }

            internal class SerialNumbers
            {
                public const string Matrix = "55";

                public SerialNumbers()
                {
                }

                #region Matrix SAP

                internal class Columns
                {
                    /// <summary>
                    /// These column UIDs differ from the receipt setup form; for example
                    /// InternalSerialNumber is "24" here and "54" there. Only this form declares a
                    /// SystemSerialNumber column.
                    /// </summary>
                    public const string SystemSerialNumber = "28";
                    public const string InternalSerialNumber = "24";
                    public const string ManufacturerSerialNumber = "2";
                    public const string BatchId = "26";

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

using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestForm
    {
        // Set while the attachment file dialog is open (IsFileDialogDisplayed).
        private static bool isFileDialogDisplayed;

        // The test's context handed to the NCMR transaction form that the test opens: set just
        // before that form loads, read and cleared by it.
        public static bool IsTriggeredFromQcTest { get; set; }
        public static int QcTestDocumentEntry { get; set; }
        public static string Series { get; set; }
        public static string NcmrInspectorCode { get; set; }
        public static string FormUid { get; set; }

        internal partial class Controls
        {
            public partial class TestResults
            {
                public partial class Properties
                {
                    public partial class Columns
                    {
                        public partial class ColumnIndexes
                        {
                            /// <summary>The position of each column of the matrix by its UniqueID.</summary>
                            public Dictionary<string, int> Columns { get; private set; }
                        }
                    }
                }
            }

            internal partial class ItemProperties
            {
                public partial class Properties
                {
                    internal partial class Columns
                    {
                        public partial class ColumnIndexes
                        {
                            /// <summary>The position of each column of the matrix by its UniqueID.</summary>
                            public Dictionary<string, int> Columns { get; private set; }
                        }
                    }
                }
            }
        }
    }
}

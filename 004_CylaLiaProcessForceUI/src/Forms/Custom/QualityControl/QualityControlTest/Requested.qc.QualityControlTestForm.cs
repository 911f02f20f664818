using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestForm
    {
        // Set while the attachment file dialog is open (IsFileDialogDisplayed).
        private static bool isFileDialogDisplayed;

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

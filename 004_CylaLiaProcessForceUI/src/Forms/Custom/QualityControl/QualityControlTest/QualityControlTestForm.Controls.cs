/*
 * Groups the quality control test form's names into nested classes: controls by area, user data
 * sources, and choose-from-lists. Most of the nested classes here declare no members and serve
 * only as scopes. Two static lists name the matrix columns that can be sorted. Each ColumnIndexes
 * constructor maps every column's unique ID to its position in a matrix. InitializeForm builds one
 * ColumnIndexes for the test results matrix and one for the item properties matrix, then stores
 * them with FormDataHolder under the form's UniqueID.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestForm
    {

        internal partial class Controls
        {
            #region sort properties

            #region test results

            public partial class TestResults
            {
                public partial class Properties
                {
                    /// <summary>
                    /// Unique IDs of the test results matrix columns that support sorting. readonly
                    /// only fixes the reference, so code holding the list can still add or remove
                    /// entries.
                    /// </summary>
                    public static readonly List<string> SortSupportedColumns = new List<string>()
                    {
                    "rowNoCol",
                    "sequencCol",
                    "prpCodCol"
                    };
                }

            }

            #endregion test results 


            #region Item Properties

            internal partial class ItemProperties
            {
                public partial class Properties
                {
                    /// <summary>
                    /// Sortable column IDs for the item properties matrix. The list matches the
                    /// test results list except for its third entry, iprCodCol in place of
                    /// prpCodCol.
                    /// </summary>
                    public static readonly List<string> SortSupportedColumns = new List<string>()
                    {
                        "rowNoCol",
                        "sequencCol",
                        "iprCodCol"
                    };
                }

            }

            #endregion Item Properties

            #region defects
            /// <summary>
            /// This class and its nested Columns class are not partial and declare no members, so
            /// they only group names.
            /// </summary>
            public class Defects
            {
                public class Columns
                {
                }
            }
            #endregion

            #region movement
            public partial class Transaction
            {
                public partial class Batches
                {
                }
                public partial class SerialNumbers
                {
                }
            }
            #endregion movement

            #region resources
            /// <summary>
            /// Holds no members; it only names the resources area of the controls.
            /// </summary>
            public class Resources
            {
                public class Columns
                {
                }
            }
            #endregion

            #region items
            /// <summary>
            /// Holds no members; it only names the items area of the controls.
            /// </summary>
            public class Items
            {
                public class Columns
                {
                }
            }
            #endregion

            #region instructions
            /// <summary>
            /// An empty marker class for the instructions area.
            /// </summary>
            public class Instructions { }
            #endregion

            #region Attachments

            /// <summary>
            /// Holds no members; it only names the attachments area, with an empty Columns class
            /// inside.
            /// </summary>
            public class Attachments
            {
                public class Columns
                {
                }
            }

            #endregion

            #endregion
        }

        #region inner classes

        internal partial class DataSources
        {
            /// <summary>
            /// The nested classes below declare no members in this scope and serve as names for
            /// each tab's user data sources.
            /// </summary>
            internal class UserDataSources
            {
                #region test results

                public class TestResults
                {
                }

                #endregion test results 

                #region Item Properties

                public class ItemProperties
                {
                }

                #endregion Item Properties

                #region Batches

                public class Batches
                {
                }
                #endregion Batches

                #region SerialNumbers/Transaction

                public class SerialNumbers
                {
                }

                public class Transaction
                {
                }
                #endregion

                #region defects

                public class Defects
                {
                }
                #endregion

                #region resources

                public class Resources
                {
                }
                #endregion

                #region items

                public class Items
                {
                }
                #endregion



                #region Attachments

                public class Attachments
                {
                }

                #endregion

                /// <summary>
                /// Holds no members; it is the only user-data-source class here without a matching
                /// controls area.
                /// </summary>
                public class MultipleTestResults
                {
                }
            }
        }

        #region choose from lists

        internal partial class ChooseFromLists
        {
            #region test results

            /// <summary>
            /// This and the sibling classes below declare no members here and only name the
            /// choose-from-list groups.
            /// </summary>
            public class TestResults
            {
            }

            #endregion test results 

            #region item properties

            public class ItemProperties
            {
            }
            #endregion Item Properties


            public class Transaction
            {
            }

            public class Defects
            {
            }
            public class Resources
            {
            }
            public class Items
            {
            }
        }
        #endregion

        #endregion inner classes
    }

    partial class QualityControlTestForm
    {

        /// <summary>
        /// class containing control of form
        /// </summary>
        internal partial class Controls
        {
            #region test results

            public partial class TestResults
            {
                public partial class Properties
                {
                    public partial class Columns
                    {
                        #region Columns definition

                        public partial class ColumnIndexes
                        {
                            /// <summary>
                            /// Builds a lookup from column unique ID to zero-based column index by
                            /// walking the matrix columns in order. For example, columns rowNoCol,
                            /// sequencCol and prpCodCol give {rowNoCol: 0, sequencCol: 1,
                            /// prpCodCol: 2}. A matrix with no columns gives an empty map.
                            /// </summary>
                            public ColumnIndexes(global::SAPbouiCOM.Matrix mtx)
                            {
                                // Each construction starts from a new empty dictionary, so the map
                                // reflects only the matrix passed in.
                                Columns = new Dictionary<string, int>();
                                var colls = mtx.Columns;
                                // The column count is read once, before the loop starts.
                                var count = colls.Count;
                                for (int i = 0; i < count; i++)
                                {
                                    var columnUIDName = colls.Item(i).UniqueID;
                                    // Dictionary.Add throws ArgumentException on a duplicate key,
                                    // so construction would fail if two columns shared a unique
                                    // ID.
                                    Columns.Add(columnUIDName, i);

                                }
                            }
                        }

                        #endregion
                    }
                }
            }

            #endregion

            #region Final Item Properties

            internal partial class ItemProperties
            {
                public partial class Properties
                {
                    internal partial class Columns
                    {
                        #region Columns definition

                        public partial class ColumnIndexes
                        {
                            /// <summary>
                            /// Builds the same ID-to-index map as the test results version, but for
                            /// the item properties matrix. Each column's UniqueID is keyed to its
                            /// position.
                            /// </summary>
                            public ColumnIndexes(global::SAPbouiCOM.Matrix mtx)
                            {
                                Columns = new Dictionary<string, int>();
                                var colls = mtx.Columns;
                                var count = colls.Count;
                                for (int i = 0; i < count; i++)
                                {
                                    var columnUIDName = colls.Item(i).UniqueID;
                                    Columns.Add(columnUIDName, i);

                                }
                            }

                        }

                        #endregion
                    }
                }
            }

            #endregion

            #region movement

            public partial class Transaction
            {
                public partial class Batches
                {
                    /// <summary>
                    /// Declares no members; it only names the batch columns of the movement area.
                    /// </summary>
                    public class Columns
                    {

                    }

                }
                public partial class SerialNumbers
                {
                    /// <summary>
                    /// Declares no members; it only names the serial number columns of the movement
                    /// area.
                    /// </summary>
                    public class Columns
                    {

                    }
                }
            }
            #endregion movement

        }

    }
}

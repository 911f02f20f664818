/*
 * Holds identifiers for the MRP wizard form (type "65200"). These are the save and view
 * recommendation buttons, a results matrix and a recommendations matrix, a context menu id named
 * OrderRecommendation, and a DB data source with one column name. Both matrices expose only an
 * ItemCode column, and both use UID "4" for it.
 */
namespace CylaLia.ProcessForce.UI.Forms.SAP.MRP.Wizard
{
    class MrpWizardForm
    {
        public const string FormTypeEx = "65200";

        public MrpWizardForm()
        {
        }

        internal class Controls
        {
            public const string SaveRecommendationsButton = "117";
            public const string ViewRecommendationsButton = "120";

            public Controls()
            {
            }

            internal class Results
            {
                public const string Matrix = "93";

                public Results()
                {
                }

                internal class Columns
                {
                    public const string ItemCode = "4";

                    public Columns()
                    {
                    }
                }
            }

            internal class Recommendations
            {
                /// <summary>
                /// The two matrices differ only in their matrix UID ("93" versus "113"). Code that
                /// reads item codes must pick the matrix first, because the column UID alone does
                /// not tell them apart.
                /// </summary>
                public const string Matrix = "113";

                public Recommendations()
                {
                }

                internal class Columns
                {
                    public const string ItemCode = "4";

                    public Columns()
                    {
                    }
                }
            }
        }

        internal class ContextMenu
        {
            public const string OrderRecommendation = "5942";
        }

        internal class DataSources
        {
            public DataSources()
            {

            }

            internal class DbDataSources
            {
                public DbDataSources()
                {

                }

                internal class RecommendationData
                {
                    /// <summary>
                    /// DocumentNo holds the column name DocEntry, not DocNum.
                    /// </summary>
                    public const string DbDataSource = "ORCM";

                    public RecommendationData()
                    {

                    }

                    internal class Columns
                    {
                        public const string DocumentNo = "DocEntry";

                        public Columns()
                        {

                        }
                    }
                }
            }
        }
    }
}

/*
 * Gives the UIDs for the MRP pegging information form (type "65204"). These are the item code edit
 * with its link button, the stock issues matrix with its source, type, due date and quantity
 * columns, and a user data source for the item code.
 */
using System;

namespace CylaLia.ProcessForce.UI.Forms.SAP.MRP.PeggingInformation
{
    class PeggingInformationForm
    {
        public const string FormTypeEx = "65204";

        public PeggingInformationForm()
        {
        }

        internal class Controls
        {
            /// <summary>
            /// DataSources.UserDataSources.ItemCode is a separate user data source id and not the
            /// same string as this edit's UID "7".
            /// </summary>
            public const string ItemCodeLinkButton = "15";
            public const string ItemCodeEditText = "7";

            public Controls()
            {
            }

            internal class StockIssues
            {
                public const string Matrix = "14";

                public StockIssues()
                {
                }

                internal class Columns
                {
                    public const string Source = "5";
                    public const string Type = "4";
                    public const string DueDate = "3";
                    public const string Quantity = "2";

                    public Columns()
                    {
                    }
                }
            }
        }

        internal class DataSources
        {
            public DataSources()
            {

            }

            internal class UserDataSources
            {
                public const string ItemCode = "SYS_62";

                public UserDataSources()
                {
                }
            }
        }
    }
}

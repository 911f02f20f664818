/*
 * Groups the journal entry user field names as string constants, nested by header and line, so
 * callers refer to one path instead of repeating the field name literals.
 */
namespace CylaLia.ProcessForce.CostAccounting
{
    public struct Constants
    {
        /// <summary>
        /// These nested structs hold no instance data and serve only to group the constants.
        /// </summary>
        public struct JournalEntries
        {
            public struct UserFields
            {
                public struct Header
                {
                    public const string TransactionType = "U_TransType";
                    public const string BaseReference = "U_BaseRef";
                    public const string BaseJEReference = "U_BaseJERef";
                    public const string IsCreatedInCostAccounting = "U_IsCA";
                }

                public struct Lines
                {
                    public const string BaseLineNumReference = "U_LineNumRef";
                }
            }
        }
    }
}

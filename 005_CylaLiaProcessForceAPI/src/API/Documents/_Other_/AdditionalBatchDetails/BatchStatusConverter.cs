using System;

namespace CylaLia.ProcessForce.API.Documents._Other_.AdditionalBatchDetails
{
    /// <summary>
    /// A batch's status as the client keeps it (OBTN.Status, the Status column of its batch screens):
    /// 0 released, 1 not accessible, 2 locked (as the batch traceability reads it).
    /// </summary>
    public enum BatchStatus
    {
        Released = 0,
        NotAccessible = 1,
        Locked = 2
    }

    /// <summary>
    /// The add-on's one-letter batch status codes (the general settings' and item groups' default batch
    /// statuses, U_SapDfBS/U_PFDfBS, and the additional batch details' U_Status) and the client's batch
    /// status. Only "R" (released, the default those fields take in 001) stands in a file; the letters of
    /// the other two statuses stand in none, so they are refused.
    /// </summary>
    public static class BatchStatusConverter
    {
        public static BatchStatus Convert(string code)
        {
            switch ((code ?? string.Empty).Trim())
            {
                case "R":
                    return BatchStatus.Released;
                default:
                    throw new ArgumentException("Unknown batch status code: " + code, nameof(code));
            }
        }

        /// <summary>
        /// The status as the pick receipt's batch selector shows it in its Status column: the code,
        /// whose description that column's combo box shows (a judgement: no file gives another form).
        /// </summary>
        public static string ConvertToString(string code)
        {
            return (code ?? string.Empty).Trim();
        }

        /// <summary>The code back from the batch selector's Status column (see ConvertToString).</summary>
        public static string ConvertToCode(string status)
        {
            return (status ?? string.Empty).Trim();
        }

        /// <summary>The client's status number (the value of its Status combo boxes).</summary>
        public static int Convert(BatchStatus status)
        {
            return (int)status;
        }
    }
}

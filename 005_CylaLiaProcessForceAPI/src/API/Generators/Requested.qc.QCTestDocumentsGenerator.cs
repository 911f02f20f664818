namespace CylaLia.ProcessForce.API.Generators
{
    /// <summary>
    /// The QC test documents' generator: here only the document of a QC transaction type, the part
    /// its callers in the build ask for (the generation of the tests themselves is in no file).
    /// </summary>
    public static partial class QCTestDocumentsGenerator
    {
        /// <summary>The document a QC transaction type (U_TransType) refers to.</summary>
        public partial class DocumentProperties
        {
            /// <summary>The document's object type (its series and links are of this type).</summary>
            public string DocumentType { get; set; }
        }

        /// <summary>
        /// The transaction type's document, by the codes the QC test screen loads the transaction
        /// document's series and links with (QualityControlTestTools.SetDefaultSeriesForTransactionDocument):
        /// MN and MO the manufacturing order, PR the pick receipt, PG goods receipt PO (20), GR goods
        /// receipt (59), PP purchase order (22), PI A/P invoice (18), SS sales order (17), SD delivery
        /// (15), SI A/R invoice (13), BT, ST and IT inventory transfer (67); any other type has none ("").
        /// </summary>
        public static DocumentProperties GetDocumentPropertiesByTransactionType(string transactionType)
        {
            string documentType;
            switch (transactionType)
            {
                case "MN":
                case "MO": documentType = "DORBEFEN_ManufacOrd"; break;
                case "PR": documentType = "DORBEFEN_PickReceipt"; break;
                case "PG": documentType = "20"; break;
                case "GR": documentType = "59"; break;
                case "PP": documentType = "22"; break;
                case "PI": documentType = "18"; break;
                case "SS": documentType = "17"; break;
                case "SD": documentType = "15"; break;
                case "SI": documentType = "13"; break;
                case "BT":
                case "ST":
                case "IT": documentType = "67"; break;
                default: documentType = ""; break;
            }
            return new DocumentProperties { DocumentType = documentType };
        }
    }
}

namespace CylaLia.ProcessForce.API.Core.Factory
{
    public static partial class UdoFactoryClass
    {
        /// <summary>The object of the type, as the callers name it (documentType), for the connection of the token.</summary>
        public static dynamic CreateDocument(ObjectTypes documentType, string token = "")
        {
            return CreateDocument(token, documentType);
        }
    }
}

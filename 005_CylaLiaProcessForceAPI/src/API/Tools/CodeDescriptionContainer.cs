namespace CylaLia.ProcessForce.API.Tools
{
    /// <summary>A code with its description (a revision, an item group, a price list ...).</summary>
    public class CodeDescriptionContainer
    {
        public CodeDescriptionContainer()
        {
        }

        public CodeDescriptionContainer(string code, string description)
        {
            Code = code;
            Description = description;
        }

        public string Code { get; set; }

        public string Description { get; set; }
    }
}

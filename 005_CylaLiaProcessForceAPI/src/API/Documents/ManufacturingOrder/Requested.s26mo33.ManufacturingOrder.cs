namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    // The distribution rules (one cost centre per dimension) of the order and of its lines, as the distribution rule selector reads them.
    public partial interface IManufacturingOrder
    {
        string U_OcrCode { get; set; } string U_OcrCode2 { get; set; } string U_OcrCode3 { get; set; } string U_OcrCode4 { get; set; } string U_OcrCode5 { get; set; }
    }

    public partial class ManufacturingOrder
    {
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
    }

    public partial interface IManufacturingOrderItems
    {
        string U_OcrCode { get; set; } string U_OcrCode2 { get; set; } string U_OcrCode3 { get; set; } string U_OcrCode4 { get; set; } string U_OcrCode5 { get; set; }
    }

    public partial class ManufacturingOrderItems
    {
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
    }

    public partial interface IManufacturingOrderCoproducts
    {
        string U_OcrCode { get; set; } string U_OcrCode2 { get; set; } string U_OcrCode3 { get; set; } string U_OcrCode4 { get; set; } string U_OcrCode5 { get; set; }
    }

    public partial class ManufacturingOrderCoproducts
    {
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
    }

    public partial interface IManufacturingOrderScraps
    {
        string U_OcrCode { get; set; } string U_OcrCode2 { get; set; } string U_OcrCode3 { get; set; } string U_OcrCode4 { get; set; } string U_OcrCode5 { get; set; }
    }

    public partial class ManufacturingOrderScraps
    {
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
    }

    public partial interface IManufacturingOrderRoutingOperationResources
    {
        string U_OcrCode { get; set; } string U_OcrCode2 { get; set; } string U_OcrCode3 { get; set; } string U_OcrCode4 { get; set; } string U_OcrCode5 { get; set; }
    }

    public partial class ManufacturingOrderRoutingOperationResources
    {
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
    }
}

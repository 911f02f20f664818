namespace CylaLia.ProcessForce.UI.Forms.Custom.Shift {
    using CylaLia.Core.UI.Forms.Interfaces;
    using SAPbouiCOM;
    
    
    internal partial class ShiftForm {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("CylaLia.Core.Generator", "2.0.19.1")]
        internal partial class Controls {
            
            public Controls() {
            }
        }
    }
}

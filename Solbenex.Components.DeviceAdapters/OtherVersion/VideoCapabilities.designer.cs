namespace Solbenex.Components.DeviceAdapters {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class VideoCapabilities {
        
        private VideoEncoding[] encodingsField;
        
        private UIntRange widthsField;
        
        private UIntRange heightsField;
        
        private UIntRange bitratesField;
        
        private uint[] profilesField;
        
        private uint[] levelsField;
        
        private FloatRange frameRatesField;
        
        public VideoEncoding[] Encodings {
            get {
                return this.encodingsField;
            }
            set {
                this.encodingsField = value;
            }
        }
        
        public UIntRange Widths {
            get {
                return this.widthsField;
            }
            set {
                this.widthsField = value;
            }
        }
        
        public UIntRange Heights {
            get {
                return this.heightsField;
            }
            set {
                this.heightsField = value;
            }
        }
        
        public UIntRange Bitrates {
            get {
                return this.bitratesField;
            }
            set {
                this.bitratesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Value", IsNullable=false)]
        public uint[] Profiles {
            get {
                return this.profilesField;
            }
            set {
                this.profilesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Value", IsNullable=false)]
        public uint[] Levels {
            get {
                return this.levelsField;
            }
            set {
                this.levelsField = value;
            }
        }
        
        public FloatRange FrameRates {
            get {
                return this.frameRatesField;
            }
            set {
                this.frameRatesField = value;
            }
        }
    }
}

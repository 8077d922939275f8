namespace Solbenex.Components.DeviceAdapters {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AudioCapabilities {
        
        private AudioEncoding[] encodingsField;
        
        private UIntRange bitratesField;
        
        private UIntRange sampleRatesField;
        
        private uint[] channelsField;
        
        public AudioEncoding[] Encodings {
            get {
                return this.encodingsField;
            }
            set {
                this.encodingsField = value;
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
        
        public UIntRange SampleRates {
            get {
                return this.sampleRatesField;
            }
            set {
                this.sampleRatesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Value", IsNullable=false)]
        public uint[] Channels {
            get {
                return this.channelsField;
            }
            set {
                this.channelsField = value;
            }
        }
    }
}

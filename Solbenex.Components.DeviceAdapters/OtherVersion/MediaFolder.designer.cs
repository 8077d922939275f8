namespace Solbenex.Components.DeviceAdapters {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PlaylistFolder))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MusicFolder))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ImageFolder))]
    public class MediaFolder {
        
        private string fileNameTemplateField;
        
        private uint minimumIndexField;
        
        private bool minimumIndexFieldSpecified;
        
        private uint maximumIndexField;
        
        private bool maximumIndexFieldSpecified;
        
        private Capitalization capitalizationField;
        
        private bool capitalizationFieldSpecified;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FileNameTemplate {
            get {
                return this.fileNameTemplateField;
            }
            set {
                this.fileNameTemplateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint MinimumIndex {
            get {
                return this.minimumIndexField;
            }
            set {
                this.minimumIndexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinimumIndexSpecified {
            get {
                return this.minimumIndexFieldSpecified;
            }
            set {
                this.minimumIndexFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint MaximumIndex {
            get {
                return this.maximumIndexField;
            }
            set {
                this.maximumIndexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumIndexSpecified {
            get {
                return this.maximumIndexFieldSpecified;
            }
            set {
                this.maximumIndexFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Capitalization Capitalization {
            get {
                return this.capitalizationField;
            }
            set {
                this.capitalizationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CapitalizationSpecified {
            get {
                return this.capitalizationFieldSpecified;
            }
            set {
                this.capitalizationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}

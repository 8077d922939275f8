namespace Solbenex.Components.DeviceAdapters {


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class Adapter {
        
        private string guidField;
        
        private LinkedAdapter linkedAdapterField;
        
        private DeviceType typeField;
        
        private string brandField;
        
        private string manufacturerField;
        
        private string modelField;
        
        private string nameField;
        
        private uint versionField;
        
        private bool isClassField;
        
        private Identifier[] identifiersField;
        
        private MusicFolder musicFolderField;
        
        private ImageFolder imageFolderField;
        
        private MediaFolder videoFolderField;
        
        private MediaFolder podcastFolderField;
        
        private PlaylistFolder playlistFolderField;
        
        private string[] searchWhitelistField;
        
        private string[] searchBlacklistField;
        
        private string invalidFileNameCharsField;
        
        private string pathSeparatorField;
        
        private AudioDecoder[] audioDecodersField;
        
        private VideoDecoder[] videoDecodersField;
        
        private ImageDecoder[] imageDecodersField;
        
        private EncodeProfile[] encodeProfilesField;
        
        private string defaultAudioEncodeProfileField;
        
        private string defaultVideoEncodeProfileField;
        
        private string defaultImageEncodeProfileField;
        
        private byte[] smallIconField;
        
        private byte[] mediumIconField;

        /// <remarks/>
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
        
        /// <remarks/>
        public LinkedAdapter LinkedAdapter {
            get {
                return this.linkedAdapterField;
            }
            set {
                this.linkedAdapterField = value;
            }
        }
        
        /// <remarks/>
        public DeviceType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        public string Brand {
            get {
                return this.brandField;
            }
            set {
                this.brandField = value;
            }
        }
        
        /// <remarks/>
        public string Manufacturer {
            get {
                return this.manufacturerField;
            }
            set {
                this.manufacturerField = value;
            }
        }
        
        /// <remarks/>
        public string Model {
            get {
                return this.modelField;
            }
            set {
                this.modelField = value;
            }
        }
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public uint Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        /// <remarks/>
        public bool IsClass {
            get {
                return this.isClassField;
            }
            set {
                this.isClassField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Identifier[] Identifiers {
            get {
                return this.identifiersField;
            }
            set {
                this.identifiersField = value;
            }
        }
        
        /// <remarks/>
        public MusicFolder MusicFolder {
            get {
                return this.musicFolderField;
            }
            set {
                this.musicFolderField = value;
            }
        }
        
        /// <remarks/>
        public ImageFolder ImageFolder {
            get {
                return this.imageFolderField;
            }
            set {
                this.imageFolderField = value;
            }
        }
        
        /// <remarks/>
        public MediaFolder VideoFolder {
            get {
                return this.videoFolderField;
            }
            set {
                this.videoFolderField = value;
            }
        }
        
        /// <remarks/>
        public MediaFolder PodcastFolder {
            get {
                return this.podcastFolderField;
            }
            set {
                this.podcastFolderField = value;
            }
        }
        
        /// <remarks/>
        public PlaylistFolder PlaylistFolder {
            get {
                return this.playlistFolderField;
            }
            set {
                this.playlistFolderField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("FolderPath", IsNullable=false)]
        public string[] SearchWhitelist {
            get {
                return this.searchWhitelistField;
            }
            set {
                this.searchWhitelistField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("FolderPath", IsNullable=false)]
        public string[] SearchBlacklist {
            get {
                return this.searchBlacklistField;
            }
            set {
                this.searchBlacklistField = value;
            }
        }
        
        /// <remarks/>
        public string InvalidFileNameChars {
            get {
                return this.invalidFileNameCharsField;
            }
            set {
                this.invalidFileNameCharsField = value;
            }
        }
        
        /// <remarks/>
        public string PathSeparator {
            get {
                return this.pathSeparatorField;
            }
            set {
                this.pathSeparatorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public AudioDecoder[] AudioDecoders {
            get {
                return this.audioDecodersField;
            }
            set {
                this.audioDecodersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public VideoDecoder[] VideoDecoders {
            get {
                return this.videoDecodersField;
            }
            set {
                this.videoDecodersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public ImageDecoder[] ImageDecoders {
            get {
                return this.imageDecodersField;
            }
            set {
                this.imageDecodersField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public EncodeProfile[] EncodeProfiles {
            get {
                return this.encodeProfilesField;
            }
            set {
                this.encodeProfilesField = value;
            }
        }
        
        /// <remarks/>
        public string DefaultAudioEncodeProfile {
            get {
                return this.defaultAudioEncodeProfileField;
            }
            set {
                this.defaultAudioEncodeProfileField = value;
            }
        }
        
        /// <remarks/>
        public string DefaultVideoEncodeProfile {
            get {
                return this.defaultVideoEncodeProfileField;
            }
            set {
                this.defaultVideoEncodeProfileField = value;
            }
        }
        
        /// <remarks/>
        public string DefaultImageEncodeProfile {
            get {
                return this.defaultImageEncodeProfileField;
            }
            set {
                this.defaultImageEncodeProfileField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] SmallIcon {
            get {
                return this.smallIconField;
            }
            set {
                this.smallIconField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] MediumIcon {
            get {
                return this.mediumIconField;
            }
            set {
                this.mediumIconField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LinkedAdapter {
        
        private string guidField;
        
        private Identifier identifierField;
        
        private string folderPathField;

        /// <remarks/>
        public string Guid {
            get {
                return this.guidField;
            }
            set {
                this.guidField = value;
            }
        }
        
        /// <remarks/>
        public Identifier Identifier {
            get {
                return this.identifierField;
            }
            set {
                this.identifierField = value;
            }
        }
        
        /// <remarks/>
        public string FolderPath {
            get {
                return this.folderPathField;
            }
            set {
                this.folderPathField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class Identifier {
        
        private string usbVidField;
        
        private string usbPidField;
        
        private string manufacturerField;
        
        private string modelField;
        
        private string operatingSystemField;
        
        private Protocol protocolField;
        
        private bool protocolFieldSpecified;

        private string filePathField;

        private Property[] propertiesField;

        /// <remarks/>
        public string UsbVid {
            get {
                return this.usbVidField;
            }
            set {
                this.usbVidField = value;
            }
        }

        /// <remarks/>
        public string UsbPid {
            get {
                return this.usbPidField;
            }
            set {
                this.usbPidField = value;
            }
        }

        /// <remarks/>
        public string Manufacturer {
            get {
                return this.manufacturerField;
            }
            set {
                this.manufacturerField = value;
            }
        }

        /// <remarks/>
        public string Model {
            get {
                return this.modelField;
            }
            set {
                this.modelField = value;
            }
        }

        /// <remarks/>
        public string OperatingSystem {
            get {
                return this.operatingSystemField;
            }
            set {
                this.operatingSystemField = value;
            }
        }

        /// <remarks/>
        public Protocol Protocol {
            get {
                return this.protocolField;
            }
            set {
                this.protocolField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProtocolSpecified {
            get {
                return this.protocolFieldSpecified;
            }
            set {
                this.protocolFieldSpecified = value;
            }
        }

        public string FilePath {
            get {
                return this.filePathField;
            }
            set {
                this.filePathField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public Property[] Properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }

        public override string ToString() {
            if (!string.IsNullOrEmpty(this.usbVidField) || !string.IsNullOrEmpty(this.usbPidField)) {
                string res = string.Empty;
                if (!string.IsNullOrEmpty(this.usbVidField))
                    res = this.usbVidField;
                res += "/";
                if (!string.IsNullOrEmpty(this.usbPidField))
                    res += this.usbPidField;
                return res;
            }
            if (!string.IsNullOrEmpty(this.manufacturerField)) {
                return this.manufacturerField;
            }
            if (!string.IsNullOrEmpty(this.modelField)) {
                return this.modelField;
            }
            if (!string.IsNullOrEmpty(this.operatingSystemField)) {
                return this.operatingSystemField;
            }
            if (this.protocolFieldSpecified) {
                return System.Enum.GetName(typeof(Protocol), this.protocolField);
            }
            return _.EmptyValue;
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class Property {
        
        private string nameField;

        private string valueField;

        private string value1Field;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value1 {
            get {
                return this.value1Field;
            }
            set {
                this.value1Field = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ImageEncodeSettings {
        
        private ImageEncoding encodingField;
        
        private uint widthField;
        
        private bool widthFieldSpecified;
        
        private uint heightField;
        
        private bool heightFieldSpecified;

        /// <remarks/>
        public ImageEncoding Encoding {
            get {
                return this.encodingField;
            }
            set {
                this.encodingField = value;
            }
        }

        /// <remarks/>
        public uint Width {
            get {
                return this.widthField;
            }
            set {
                this.widthField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WidthSpecified {
            get {
                return this.widthFieldSpecified;
            }
            set {
                this.widthFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint Height {
            get {
                return this.heightField;
            }
            set {
                this.heightField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HeightSpecified {
            get {
                return this.heightFieldSpecified;
            }
            set {
                this.heightFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AudioEncodeSettings {
        
        private AudioEncoding encodingField;
        
        private Bitrate bitrateField;
        
        private uint sampleRateField;
        
        private bool sampleRateFieldSpecified;
        
        private uint channelsField;
        
        private bool channelsFieldSpecified;
        
        private uint qualityField;
        
        private bool qualityFieldSpecified;

        /// <remarks/>
        public AudioEncoding Encoding {
            get {
                return this.encodingField;
            }
            set {
                this.encodingField = value;
            }
        }

        /// <remarks/>
        public Bitrate Bitrate {
            get {
                return this.bitrateField;
            }
            set {
                this.bitrateField = value;
            }
        }

        /// <remarks/>
        public uint SampleRate {
            get {
                return this.sampleRateField;
            }
            set {
                this.sampleRateField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SampleRateSpecified {
            get {
                return this.sampleRateFieldSpecified;
            }
            set {
                this.sampleRateFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint Channels {
            get {
                return this.channelsField;
            }
            set {
                this.channelsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ChannelsSpecified {
            get {
                return this.channelsFieldSpecified;
            }
            set {
                this.channelsFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint Quality {
            get {
                return this.qualityField;
            }
            set {
                this.qualityField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QualitySpecified {
            get {
                return this.qualityFieldSpecified;
            }
            set {
                this.qualityFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class Bitrate {
        
        private uint defaultField;
        
        private uint lowField;
        
        private bool lowFieldSpecified;
        
        private uint highField;
        
        private bool highFieldSpecified;
        
        private uint maximumField;
        
        private bool maximumFieldSpecified;

        /// <remarks/>
        public uint Default {
            get {
                return this.defaultField;
            }
            set {
                this.defaultField = value;
            }
        }

        /// <remarks/>
        public uint Low {
            get {
                return this.lowField;
            }
            set {
                this.lowField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LowSpecified {
            get {
                return this.lowFieldSpecified;
            }
            set {
                this.lowFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint High {
            get {
                return this.highField;
            }
            set {
                this.highField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HighSpecified {
            get {
                return this.highFieldSpecified;
            }
            set {
                this.highFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint Maximum {
            get {
                return this.maximumField;
            }
            set {
                this.maximumField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaximumSpecified {
            get {
                return this.maximumFieldSpecified;
            }
            set {
                this.maximumFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class VideoEncodeSettings {
        
        private VideoEncoding encodingField;
        
        private uint widthField;
        
        private bool widthFieldSpecified;
        
        private uint heightField;
        
        private bool heightFieldSpecified;
        
        private Bitrate bitrateField;
        
        private float frameRateField;
        
        private bool frameRateFieldSpecified;
        
        private uint vbvBufferSizeField;
        
        private bool vbvBufferSizeFieldSpecified;
        
        private uint quantizerScaleField;
        
        private bool quantizerScaleFieldSpecified;
        
        private uint minQuantizerScaleField;
        
        private bool minQuantizerScaleFieldSpecified;
        
        private uint maxQuantizerScaleField;
        
        private bool maxQuantizerScaleFieldSpecified;
        
        private uint quantizerScaleDifferenceField;
        
        private bool quantizerScaleDifferenceFieldSpecified;
        
        private float quantizerScaleCompressionField;
        
        private bool quantizerScaleCompressionFieldSpecified;
        
        private string motionEstimationMethodField;
        
        private uint motionVectorRangeField;
        
        private bool motionVectorRangeFieldSpecified;
        
        private uint bFrameCountField;
        
        private bool bFrameCountFieldSpecified;
        
        private uint gopSizeField;
        
        private bool gopSizeFieldSpecified;
        
        private uint coderField;
        
        private bool coderFieldSpecified;
        
        private uint levelField;
        
        private bool levelFieldSpecified;
        
        private bool requiresAccompanyingAudioField;
        
        private bool requiresAccompanyingAudioFieldSpecified;
        
        private bool renderPaddingField;
        
        private bool renderPaddingFieldSpecified;

        /// <remarks/>
        public VideoEncoding Encoding {
            get {
                return this.encodingField;
            }
            set {
                this.encodingField = value;
            }
        }

        /// <remarks/>
        public uint Width {
            get {
                return this.widthField;
            }
            set {
                this.widthField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WidthSpecified {
            get {
                return this.widthFieldSpecified;
            }
            set {
                this.widthFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint Height {
            get {
                return this.heightField;
            }
            set {
                this.heightField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HeightSpecified {
            get {
                return this.heightFieldSpecified;
            }
            set {
                this.heightFieldSpecified = value;
            }
        }

        /// <remarks/>
        public Bitrate Bitrate {
            get {
                return this.bitrateField;
            }
            set {
                this.bitrateField = value;
            }
        }

        /// <remarks/>
        public float FrameRate {
            get {
                return this.frameRateField;
            }
            set {
                this.frameRateField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FrameRateSpecified {
            get {
                return this.frameRateFieldSpecified;
            }
            set {
                this.frameRateFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint VbvBufferSize {
            get {
                return this.vbvBufferSizeField;
            }
            set {
                this.vbvBufferSizeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VbvBufferSizeSpecified {
            get {
                return this.vbvBufferSizeFieldSpecified;
            }
            set {
                this.vbvBufferSizeFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint QuantizerScale {
            get {
                return this.quantizerScaleField;
            }
            set {
                this.quantizerScaleField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QuantizerScaleSpecified {
            get {
                return this.quantizerScaleFieldSpecified;
            }
            set {
                this.quantizerScaleFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint MinQuantizerScale {
            get {
                return this.minQuantizerScaleField;
            }
            set {
                this.minQuantizerScaleField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinQuantizerScaleSpecified {
            get {
                return this.minQuantizerScaleFieldSpecified;
            }
            set {
                this.minQuantizerScaleFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint MaxQuantizerScale {
            get {
                return this.maxQuantizerScaleField;
            }
            set {
                this.maxQuantizerScaleField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxQuantizerScaleSpecified {
            get {
                return this.maxQuantizerScaleFieldSpecified;
            }
            set {
                this.maxQuantizerScaleFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint QuantizerScaleDifference {
            get {
                return this.quantizerScaleDifferenceField;
            }
            set {
                this.quantizerScaleDifferenceField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QuantizerScaleDifferenceSpecified {
            get {
                return this.quantizerScaleDifferenceFieldSpecified;
            }
            set {
                this.quantizerScaleDifferenceFieldSpecified = value;
            }
        }

        /// <remarks/>
        public float QuantizerScaleCompression {
            get {
                return this.quantizerScaleCompressionField;
            }
            set {
                this.quantizerScaleCompressionField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QuantizerScaleCompressionSpecified {
            get {
                return this.quantizerScaleCompressionFieldSpecified;
            }
            set {
                this.quantizerScaleCompressionFieldSpecified = value;
            }
        }

        /// <remarks/>
        public string MotionEstimationMethod {
            get {
                return this.motionEstimationMethodField;
            }
            set {
                this.motionEstimationMethodField = value;
            }
        }

        /// <remarks/>
        public uint MotionVectorRange {
            get {
                return this.motionVectorRangeField;
            }
            set {
                this.motionVectorRangeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MotionVectorRangeSpecified {
            get {
                return this.motionVectorRangeFieldSpecified;
            }
            set {
                this.motionVectorRangeFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint BFrameCount {
            get {
                return this.bFrameCountField;
            }
            set {
                this.bFrameCountField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BFrameCountSpecified {
            get {
                return this.bFrameCountFieldSpecified;
            }
            set {
                this.bFrameCountFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint GopSize {
            get {
                return this.gopSizeField;
            }
            set {
                this.gopSizeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GopSizeSpecified {
            get {
                return this.gopSizeFieldSpecified;
            }
            set {
                this.gopSizeFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint Coder {
            get {
                return this.coderField;
            }
            set {
                this.coderField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CoderSpecified {
            get {
                return this.coderFieldSpecified;
            }
            set {
                this.coderFieldSpecified = value;
            }
        }

        /// <remarks/>
        public uint Level {
            get {
                return this.levelField;
            }
            set {
                this.levelField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LevelSpecified {
            get {
                return this.levelFieldSpecified;
            }
            set {
                this.levelFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool RequiresAccompanyingAudio {
            get {
                return this.requiresAccompanyingAudioField;
            }
            set {
                this.requiresAccompanyingAudioField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RequiresAccompanyingAudioSpecified {
            get {
                return this.requiresAccompanyingAudioFieldSpecified;
            }
            set {
                this.requiresAccompanyingAudioFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool RenderPadding {
            get {
                return this.renderPaddingField;
            }
            set {
                this.renderPaddingField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RenderPaddingSpecified {
            get {
                return this.renderPaddingFieldSpecified;
            }
            set {
                this.renderPaddingFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlInclude(typeof(ImageEncodeProfile))]
    [System.Xml.Serialization.XmlInclude(typeof(AudioEncodeProfile))]
    [System.Xml.Serialization.XmlInclude(typeof(VideoEncodeProfile))]
    public partial class EncodeProfile {
        
        private string idField;
        
        private string nameField;

        /// <remarks/>
        public string Id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }

        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }

        public override string ToString() {
            if (this is AudioEncodeProfile) {
                return AudioProfileToString(this as AudioEncodeProfile);
            } else if (this is VideoEncodeProfile) {
                return VideoProfileToString(this as VideoEncodeProfile);
            } else if (this is ImageEncodeProfile) {
                return ImageProfileToString(this as ImageEncodeProfile);
            }
            throw new System.ArgumentOutOfRangeException("Name");
        }

        private static string AudioProfileToString(AudioEncodeProfile audioEncodeProfile) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat("[{0}]Audio:", audioEncodeProfile.Name);

            sb.Append(System.Enum.GetName(typeof(FileFormat), audioEncodeProfile.FileFormat));
            sb.Append("/");

            if (audioEncodeProfile.AudioSettings != null) {
                AppendAudioSettings(sb, audioEncodeProfile.AudioSettings);
            }

            _.RemoveTrailing(sb);

            return sb.ToString();
        }

        private static string VideoProfileToString(VideoEncodeProfile videoEncodeProfile) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat("[{0}]Video:", videoEncodeProfile.Name);

            sb.Append(System.Enum.GetName(typeof(FileFormat), videoEncodeProfile.FileFormat));
            sb.Append("/");

            if (videoEncodeProfile.VideoSettings != null) {
                VideoEncodeSettings video = videoEncodeProfile.VideoSettings;

                sb.Append(System.Enum.GetName(typeof(VideoEncoding), video.Encoding));
                sb.Append("/");
                if (video.WidthSpecified && video.HeightSpecified) {
                    sb.AppendFormat("size:{0}x{1}/", video.Width, video.Height);
                }
                if (video.Bitrate != null) {
                    sb.AppendFormat("br:{0}/", video.Bitrate.Default);
                }
                if (video.FrameRate > 0)
                {
                    sb.AppendFormat("fr:{0}/", video.FrameRate);
                }
            }

            if (videoEncodeProfile.AudioSettings != null) {
                sb.AppendFormat("Audio:");
                AppendAudioSettings(sb, videoEncodeProfile.AudioSettings);
            }

            _.RemoveTrailing(sb);

            return sb.ToString();
        }

        private static void AppendAudioSettings(System.Text.StringBuilder sb, AudioEncodeSettings audioEncodeSettings) {
            sb.Append(System.Enum.GetName(typeof(AudioEncoding), audioEncodeSettings.Encoding));
            sb.Append("/");
            if (audioEncodeSettings.Bitrate != null) {
                sb.AppendFormat("br:{0}/", audioEncodeSettings.Bitrate.Default);
            }

            if (audioEncodeSettings.SampleRate > 0) {
                sb.AppendFormat("sr:{0}/", audioEncodeSettings.SampleRate);
            }
        }

        private static string ImageProfileToString(ImageEncodeProfile imageEncodeProfile) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat("[{0}]Image:", imageEncodeProfile.Name);
            if (imageEncodeProfile.ImageSettings != null) {
                ImageEncodeSettings image = imageEncodeProfile.ImageSettings;
                sb.Append(System.Enum.GetName(typeof(ImageEncoding), image.Encoding));
                sb.Append("/");
                if (image.WidthSpecified && image.HeightSpecified) {
                    sb.AppendFormat(", size:{0}x{1}/", image.Width, image.Height);
                }
            }

            _.RemoveTrailing(sb);

            return sb.ToString();
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ImageEncodeProfile : EncodeProfile {
        
        private ImageEncodeSettings imageSettingsField;

        /// <remarks/>
        public ImageEncodeSettings ImageSettings {
            get {
                return this.imageSettingsField;
            }
            set {
                this.imageSettingsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AudioEncodeProfile : EncodeProfile {
        
        private FileFormat fileFormatField;
        
        private AudioEncodeSettings audioSettingsField;

        /// <remarks/>
        public FileFormat FileFormat {
            get {
                return this.fileFormatField;
            }
            set {
                this.fileFormatField = value;
            }
        }

        /// <remarks/>
        public AudioEncodeSettings AudioSettings {
            get {
                return this.audioSettingsField;
            }
            set {
                this.audioSettingsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class VideoEncodeProfile : EncodeProfile {
        
        private FileFormat fileFormatField;
        
        private VideoEncodeSettings videoSettingsField;
        
        private AudioEncodeSettings audioSettingsField;

        /// <remarks/>
        public FileFormat FileFormat {
            get {
                return this.fileFormatField;
            }
            set {
                this.fileFormatField = value;
            }
        }

        /// <remarks/>
        public VideoEncodeSettings VideoSettings {
            get {
                return this.videoSettingsField;
            }
            set {
                this.videoSettingsField = value;
            }
        }

        /// <remarks/>
        public AudioEncodeSettings AudioSettings {
            get {
                return this.audioSettingsField;
            }
            set {
                this.audioSettingsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ImageCapabilities {
        
        private ImageEncoding[] encodingsField;
        
        private UIntRange widthsField;
        
        private UIntRange heightsField;

        /// <remarks/>
        public ImageEncoding[] Encodings {
            get {
                return this.encodingsField;
            }
            set {
                this.encodingsField = value;
            }
        }

        /// <remarks/>
        public UIntRange Widths {
            get {
                return this.widthsField;
            }
            set {
                this.widthsField = value;
            }
        }

        /// <remarks/>
        public UIntRange Heights {
            get {
                return this.heightsField;
            }
            set {
                this.heightsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class UIntRange {
        
        private uint minField;
        
        private uint maxField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Min {
            get {
                return this.minField;
            }
            set {
                this.minField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint Max {
            get {
                return this.maxField;
            }
            set {
                this.maxField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ImageDecoder {
        
        private ImageCapabilities imageField;

        /// <remarks/>
        public ImageCapabilities Image {
            get {
                return this.imageField;
            }
            set {
                this.imageField = value;
            }
        }

        public override string ToString() {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (this.Image != null) {
                if (this.Image.Encodings != null) {
                    foreach (ImageEncoding encoding in this.Image.Encodings) {
                        sb.Append(System.Enum.GetName(typeof(ImageEncoding), encoding));
                        sb.Append(",");
                    }
                    _.RemoveTrailing(sb);
                    sb.Append("/");
                }
                if (this.Image.Widths != null) {
                    sb.AppendFormat("w:{0}-{1}/", this.Image.Widths.Min, this.Image.Widths.Max);
                }
                if (this.Image.Heights != null) {
                    sb.AppendFormat("h:{0}-{1}/", this.Image.Heights.Min, this.Image.Heights.Max);
                }
            }

            _.RemoveTrailing(sb);

            if (sb.Length <= 0) {
                sb.Append(_.EmptyValue);
            }

            return sb.ToString();
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class FloatRange {
        
        private float minField;
        
        private float maxField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Min {
            get {
                return this.minField;
            }
            set {
                this.minField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Max {
            get {
                return this.maxField;
            }
            set {
                this.maxField = value;
            }
        }
    }
}

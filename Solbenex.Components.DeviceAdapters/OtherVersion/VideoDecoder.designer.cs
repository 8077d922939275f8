namespace Solbenex.Components.DeviceAdapters {
    using System;
    using System.Text;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class VideoDecoder {
        
        private FileFormat[] fileFormatsField;
        
        private VideoCapabilities videoField;
        
        private AudioCapabilities audioField;
        
        public FileFormat[] FileFormats {
            get {
                return this.fileFormatsField;
            }
            set {
                this.fileFormatsField = value;
            }
        }
        
        public VideoCapabilities Video {
            get {
                return this.videoField;
            }
            set {
                this.videoField = value;
            }
        }
        
        public AudioCapabilities Audio {
            get {
                return this.audioField;
            }
            set {
                this.audioField = value;
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            if (FileFormats != null)
            {
                foreach (FileFormat ff in FileFormats)
                {
                    sb.Append(Enum.GetName(typeof(FileFormat), ff));
                    sb.Append(",");
                }
                sb.RemoveTrailing();
                sb.Append("/");
            }

            if (Video != null)
            {
                if (Video.Encodings != null)
                {
                    foreach (VideoEncoding encoding in Video.Encodings)
                    {
                        sb.Append(Enum.GetName(typeof(VideoEncoding), encoding));
                        sb.Append(",");
                    }
                    sb.RemoveTrailing();
                    sb.Append("/");
                }

                if (Video.Widths != null)
                {
                    sb.AppendFormat("w:{0}-{1}/", Video.Widths.Min, Video.Widths.Max);
                }
                if (Video.Heights != null)
                {
                    sb.AppendFormat("h:{0}-{1}/", Video.Heights.Min, Video.Heights.Max);
                }
                if (Video.Bitrates != null)
                {
                    sb.AppendFormat("br:{0}-{1}/", Video.Bitrates.Min, Video.Bitrates.Max);
                }
            }

            sb.RemoveTrailing();

            if (sb.Length <= 0)
            {
                sb.Append(Constants.EmptyValue);
            }

            return sb.ToString();
        }
    }
}

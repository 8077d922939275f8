using System;
using System.Xml.Serialization;

namespace LanviRo.PodcastClient
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanviro.com/opml")]
	[System.Xml.Serialization.XmlRootAttribute("opml", Namespace="http://www.lanviro.com/opml", IsNullable=false)]
	public class Opml {
		
		private Head headField;
		
		private Outline[] bodyField;
		
		private string versionField;
		
        public Head head {
			get {
				return this.headField;
			}
			set {
				this.headField = value;
			}
		}
		
		[System.Xml.Serialization.XmlArrayItemAttribute("outline", IsNullable=false)]
        public Outline[] body {
			get {
				return this.bodyField;
			}
			set {
				this.bodyField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
        public string version {
			get {
				return this.versionField;
			}
			set {
				this.versionField = value;
			}
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanviro.com/opml")]
	public class Head {
		
		private string titleField;
		
		private string dateCreatedField;
		
		private string dateModifiedField;
		
		private string ownerNameField;
		
		private string ownerEmailField;
		
		private string ownerIdField;
		
		private string docsField;
		
		private string expansionStateField;
		
		private string vertScrollStateField;
		
		private string windowTopField;
		
		private string windowLeftField;
		
		private string windowBottomField;
		
		private string windowRightField;
		
        public string title {
			get {
				return this.titleField;
			}
			set {
				this.titleField = value;
			}
		}
		
        public string dateCreated {
			get {
				return this.dateCreatedField;
			}
			set {
				this.dateCreatedField = value;
			}
		}
		
        public string dateModified {
			get {
				return this.dateModifiedField;
			}
			set {
				this.dateModifiedField = value;
			}
		}
		
        public string ownerName {
			get {
				return this.ownerNameField;
			}
			set {
				this.ownerNameField = value;
			}
		}
		
        public string ownerEmail {
			get {
				return this.ownerEmailField;
			}
			set {
				this.ownerEmailField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string ownerId {
			get {
				return this.ownerIdField;
			}
			set {
				this.ownerIdField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string docs {
			get {
				return this.docsField;
			}
			set {
				this.docsField = value;
			}
		}
		
        public string expansionState {
			get {
				return this.expansionStateField;
			}
			set {
				this.expansionStateField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
        public string vertScrollState {
			get {
				return this.vertScrollStateField;
			}
			set {
				this.vertScrollStateField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string windowTop {
			get {
				return this.windowTopField;
			}
			set {
				this.windowTopField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string windowLeft {
			get {
				return this.windowLeftField;
			}
			set {
				this.windowLeftField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string windowBottom {
			get {
				return this.windowBottomField;
			}
			set {
				this.windowBottomField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string windowRight {
			get {
				return this.windowRightField;
			}
			set {
				this.windowRightField = value;
			}
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanviro.com/opml")]
    [System.Xml.Serialization.XmlInclude(typeof(SubOutline))]
	public class Outline {
		
		private string textField;
		
		private bool isCommentField;
		
		private bool isBreakpointField;
		
		private string createdField;
		
		private string categoryField;
		
		private string descriptionField;
		
		private string urlField;
		
		private string htmlUrlField;
		
		private string xmlUrlField;
		
		private string titleField;
		
		private string versionField;
		
		private string languageField;
		
		private string typeField;
		
		private string[] textField1;
		
		public Outline() {
			this.isCommentField = false;
			this.isBreakpointField = false;
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string text {
			get {
				return this.textField;
			}
			set {
				this.textField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool isComment {
			get {
				return this.isCommentField;
			}
			set {
				this.isCommentField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		[System.ComponentModel.DefaultValueAttribute(false)]
		public bool isBreakpoint {
			get {
				return this.isBreakpointField;
			}
			set {
				this.isBreakpointField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string created {
			get {
				return this.createdField;
			}
			set {
				this.createdField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string category {
			get {
				return this.categoryField;
			}
			set {
				this.categoryField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string description {
			get {
				return this.descriptionField;
			}
			set {
				this.descriptionField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
		public string url {
			get {
				return this.urlField;
			}
			set {
				this.urlField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
		public string htmlUrl {
			get {
				return this.htmlUrlField;
			}
			set {
				this.htmlUrlField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
		public string xmlUrl {
			get {
				return this.xmlUrlField;
			}
			set {
				this.xmlUrlField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string title {
			get {
				return this.titleField;
			}
			set {
				this.titleField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string version {
			get {
				return this.versionField;
			}
			set {
				this.versionField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string language {
			get {
				return this.languageField;
			}
			set {
				this.languageField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string type {
			get {
				return this.typeField;
			}
			set {
				this.typeField = value;
			}
		}
		
		[System.Xml.Serialization.XmlTextAttribute()]
		public string[] Text {
			get {
				return this.textField1;
			}
			set {
				this.textField1 = value;
			}
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.lanviro.com/opml")]
	public class SubOutline : Outline {
		
		private SubOutline[] outlineField;

        [System.Xml.Serialization.XmlElementAttribute("outline")]
        public SubOutline[] outline
        {
			get {
				return this.outlineField;
			}
			set {
				this.outlineField = value;
			}
		}
	}
}

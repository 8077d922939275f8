/*
 * Keeps adapter bindings keyed by device guid in a form that can be serialized. AdapterBinding
 * carries a guid, a manual flag and three encode-profile names, and its equality and hashing cover
 * all five. AdapterBindings stores these records in a SerializableDictionary alongside a version
 * number. AddBinding reports whether the stored entry changed.
 */
using System;
using System.Collections.Generic;
using Solbenex.Components.Common;

namespace Solbenex.Components.DeviceAdapters
{
	[Serializable]
	public class AdapterBinding : IEquatable<AdapterBinding>
	{
		private string guid;
		private bool manualBinding;
		private string audioEncodeProfile;
		private string videoEncodeProfile;
		private string imageEncodeProfile;
		
		public string Guid
		{
			get
			{
				return this.guid;
			}
			set
			{
				this.guid = value;
			}
		}
		
		public bool ManualBinding
		{
			get
			{
				return this.manualBinding;
			}
			set
			{
				this.manualBinding = value;
			}
		}
		
		public string AudioEncodeProfile
		{
			get
			{
				return this.audioEncodeProfile;
			}
			set
			{
				this.audioEncodeProfile = value;
			}
		}
		
		public string VideoEncodeProfile
		{
			get
			{
				return this.videoEncodeProfile;
			}
			set
			{
				this.videoEncodeProfile = value;
			}
		}
		
		public string ImageEncodeProfile
		{
			get
			{
				return this.imageEncodeProfile;
			}
			set
			{
				this.imageEncodeProfile = value;
			}
		}

		public AdapterBinding ()
		{
		}

		public AdapterBinding(string guid, bool manualBinding)
		{
			this.guid = guid;
			this.manualBinding = manualBinding;
		}
		
		public bool Equals(AdapterBinding other)
		{
			if (object.ReferenceEquals(null, other)) 
			{
				return false;
			}
			if (object.ReferenceEquals(this, other)) 
			{
				return true;
			}
			// object.Equals counts two nulls as equal, so unset profiles match each other.
			return object.Equals(other.guid, this.guid) 
				&& other.manualBinding.Equals(this.manualBinding)
				&& object.Equals(other.AudioEncodeProfile, this.AudioEncodeProfile)
				&& object.Equals(other.VideoEncodeProfile, this.VideoEncodeProfile)
				&& object.Equals(other.ImageEncodeProfile, this.ImageEncodeProfile);
		}

		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(null, obj)) 
			{
				return false;
			}
			if (object.ReferenceEquals(this, obj)) 
			{
				return true;
			}
			// This is an exact type test, so an instance of a subclass never equals a plain
			// AdapterBinding.
			if (obj.GetType() != typeof(AdapterBinding)) 
			{
				return false;
			}
			return this.Equals((AdapterBinding)obj);
		}

		/// <summary>
		/// Hashes the same five fields that Equals compares, with null strings counting as 0, so
		/// equal bindings hash alike. unchecked lets the multiply by 397 wrap on overflow.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int result = (this.guid != null ? this.guid.GetHashCode() : 0);
				result = (result * 397) ^ this.manualBinding.GetHashCode();
				result = (result * 397) ^ (this.AudioEncodeProfile != null ? this.AudioEncodeProfile.GetHashCode() : 0);
				result = (result * 397) ^ (this.VideoEncodeProfile != null ? this.VideoEncodeProfile.GetHashCode() : 0);
				result = (result * 397) ^ (this.ImageEncodeProfile != null ? this.ImageEncodeProfile.GetHashCode() : 0);
				return result;
			}
		}
    }

	[Serializable]
	public class AdapterBindings
	{
		private int version = 1;
        private SerializableDictionary<string, AdapterBinding> bindings = new SerializableDictionary<string, AdapterBinding>();

		public bool AddBinding(string deviceGuid, AdapterBinding adapterBinding)
		{
			// has it changed at all?
			if (this.HasBinding(deviceGuid) && (object.ReferenceEquals(this.GetBinding(deviceGuid), adapterBinding))) {
				return false;
			}
			
			this.bindings[deviceGuid] = adapterBinding;

			return true;
		}
		
		public void RemoveBinding(string deviceGuid)
		{
			this.bindings.Remove(deviceGuid);
		}

        /// <summary>
        /// Reads through the dictionary indexer, so call HasBinding first for a guid that may be
        /// absent.
        /// </summary>
        public AdapterBinding GetBinding(string deviceGuid)
		{
			return this.bindings[deviceGuid];
		}

		public bool HasBinding(string deviceGuid)
		{
			return this.bindings.ContainsKey(deviceGuid);
		}
		
		public int Version
		{
			get
			{
				return this.version;
			}
			set
			{
				this.version = value;
			}
		}

		public SerializableDictionary<string, AdapterBinding> Bindings
		{
			get
			{
				return this.bindings;
			}
			// Replaces the whole dictionary, and the four binding methods then act on the new
			// instance.
			set
			{
				this.bindings = value;
			}
		}
	}
}

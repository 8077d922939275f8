using System;
using Solbenex.Components.Common.Properties;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Names the string resource (in this assembly's resources) that describes an enum member to
	/// the user.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class EnumDescriptionAttribute : Attribute
	{
		private readonly string resourceName;

		public EnumDescriptionAttribute(string resourceName)
		{
			this.resourceName = resourceName;
		}

		/// <summary>
		/// Gets the description in the current UI culture; the resource name when there is none.
		/// </summary>
		public string Description
		{
			get { return Resources.ResourceManager.GetString(resourceName, Resources.Culture) ?? resourceName; }
		}
	}
}

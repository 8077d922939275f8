namespace Solbenex.Components.Common.Properties
{
	/// <summary>
	/// A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCode]
	public class Resources
	{
		private static System.Resources.ResourceManager resourceMan;

		private static System.Globalization.CultureInfo resourceCulture;

		internal Resources()
		{
		}

		/// <summary>
		/// Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		public static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Solbenex.Components.Common.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		/// <summary>
		/// Overrides the current thread's CurrentUICulture property for all
		/// resource lookups using this strongly typed resource class.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		public static System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		public static string AdditionalInformation
		{
			get { return ResourceManager.GetString("AdditionalInformation", resourceCulture); }
		}

		public static string DateTime
		{
			get { return ResourceManager.GetString("DateTime", resourceCulture); }
		}

		public static string ErrorDetail
		{
			get { return ResourceManager.GetString("ErrorDetail", resourceCulture); }
		}

		public static string Exception
		{
			get { return ResourceManager.GetString("Exception", resourceCulture); }
		}

		public static string FuzzyTimeAboutAMinute
		{
			get { return ResourceManager.GetString("FuzzyTimeAboutAMinute", resourceCulture); }
		}

		public static string FuzzyTimeAboutAMonth
		{
			get { return ResourceManager.GetString("FuzzyTimeAboutAMonth", resourceCulture); }
		}

		public static string FuzzyTimeAboutAnHour
		{
			get { return ResourceManager.GetString("FuzzyTimeAboutAnHour", resourceCulture); }
		}

		public static string FuzzyTimeAboutAYear
		{
			get { return ResourceManager.GetString("FuzzyTimeAboutAYear", resourceCulture); }
		}

		public static string FuzzyTimeAboutXHours
		{
			get { return ResourceManager.GetString("FuzzyTimeAboutXHours", resourceCulture); }
		}

		public static string FuzzyTimeADay
		{
			get { return ResourceManager.GetString("FuzzyTimeADay", resourceCulture); }
		}

		public static string FuzzyTimeAgo
		{
			get { return ResourceManager.GetString("FuzzyTimeAgo", resourceCulture); }
		}

		public static string FuzzyTimeFromNow
		{
			get { return ResourceManager.GetString("FuzzyTimeFromNow", resourceCulture); }
		}

		public static string FuzzyTimeJustNow
		{
			get { return ResourceManager.GetString("FuzzyTimeJustNow", resourceCulture); }
		}

		public static string FuzzyTimeXDays
		{
			get { return ResourceManager.GetString("FuzzyTimeXDays", resourceCulture); }
		}

		public static string FuzzyTimeXMinutes
		{
			get { return ResourceManager.GetString("FuzzyTimeXMinutes", resourceCulture); }
		}

		public static string FuzzyTimeXMonths
		{
			get { return ResourceManager.GetString("FuzzyTimeXMonths", resourceCulture); }
		}

		public static string FuzzyTimeXYears
		{
			get { return ResourceManager.GetString("FuzzyTimeXYears", resourceCulture); }
		}

		public static string InvaildErrorDirPathMessage
		{
			get { return ResourceManager.GetString("InvaildErrorDirPathMessage", resourceCulture); }
		}

		public static string KB
		{
			get { return ResourceManager.GetString("KB", resourceCulture); }
		}

		public static string OneKB
		{
			get { return ResourceManager.GetString("OneKB", resourceCulture); }
		}

		public static System.Drawing.Bitmap PersonMissing
		{
			get
			{
				object obj = ResourceManager.GetObject("PersonMissing", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string SystemRootNotFound
		{
			get { return ResourceManager.GetString("SystemRootNotFound", resourceCulture); }
		}

		public static string UpdateStrategyKeepAll
		{
			get { return ResourceManager.GetString("UpdateStrategyKeepAll", resourceCulture); }
		}

		public static string UpdateStrategyKeepLastMonth
		{
			get { return ResourceManager.GetString("UpdateStrategyKeepLastMonth", resourceCulture); }
		}

		public static string UpdateStrategyKeepLastWeek
		{
			get { return ResourceManager.GetString("UpdateStrategyKeepLastWeek", resourceCulture); }
		}

		public static string UpdateStrategyKeepOnly3
		{
			get { return ResourceManager.GetString("UpdateStrategyKeepOnly3", resourceCulture); }
		}

		public static string UpdateStrategyKeepOnly7
		{
			get { return ResourceManager.GetString("UpdateStrategyKeepOnly7", resourceCulture); }
		}

		public static string UpdateStrategyKeepOnlyLatest
		{
			get { return ResourceManager.GetString("UpdateStrategyKeepOnlyLatest", resourceCulture); }
		}

		public static string UpdateStrategyKeepUnplayed
		{
			get { return ResourceManager.GetString("UpdateStrategyKeepUnplayed", resourceCulture); }
		}
	}
}

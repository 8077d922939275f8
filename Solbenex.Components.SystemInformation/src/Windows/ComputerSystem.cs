/*
 * Exposes machine, operating system, processor and video controller data gathered through WMI
 * queries. Each result row is flattened into a string-to-string dictionary, which the Processor,
 * VideoController and OperatingSystem wrappers read by property name. Only the machine row is
 * captured once, in the constructor; the other members run their query again on each access.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace Solbenex.Components.SystemInformation.Windows
{
	internal class ComputerSystem : IComputerSystem
	{
		protected Dictionary<string, string> _Properties;

		public ComputerSystem()
		{
			// Keeps only the first Win32_ComputerSystem row; construction throws if the query
			// returns none.
			_Properties = RequireProperties( "SELECT * FROM Win32_ComputerSystem" )[ 0 ];
		}

		public string Name
		{
			get { return _Properties[ "Name" ]; }
		}

		public IOperatingSystem OperatingSytem
		{
			get
			{
				return new OperatingSystem( RequireProperties( "SELECT * FROM Win32_OperatingSystem" )[ 0 ] );
			}
		}

		/// <summary>
		/// Builds one Processor per returned row, in the order the query yields them.
		/// </summary>
		public IList<IProcessor> Processors
		{
			get
			{
				List<IProcessor> processors = new List<IProcessor>();
				
				IList<Dictionary<string, string>> properties =
					RequireProperties( "SELECT * FROM Win32_Processor" );
				
				foreach( Dictionary<string, string> props in properties )
				{
					processors.Add( new Processor( props ) );
				}
				
				return processors;
			}
		}
		
		public IList<IVideoController> VideoControllers
		{
			get
			{
				List<IVideoController> vidControllers = new List<IVideoController>();
				
				IList<Dictionary<string, string>> properties =
					RequireProperties( "SELECT * FROM Win32_VideoController" );

				foreach( Dictionary<string, string> props in properties )
				{
					vidControllers.Add( new VideoController( props ) );
				}
				
				return vidControllers;
			}
		}

		/// <summary>
		/// Throws InvalidOperationException on an empty result, so callers may index [0] without a
		/// check.
		/// </summary>
		private static IList<Dictionary<string, string>> RequireProperties( string query )
		{
			IList<Dictionary<string, string>> properties = QueryProperties( query );
			
			if( properties.Count == 0 )
			{
				throw new InvalidOperationException();
			}
			
			return properties;
		}

		private static IList<Dictionary<string, string>> QueryProperties( string query )
		{
			List<Dictionary<string, string>> properties = new List<Dictionary<string, string>>();

			ManagementObjectSearcher searcher = new ManagementObjectSearcher( query );

			foreach( ManagementObject managementObject in searcher.Get() )
			{
				properties.Add( AsDictionary( managementObject ) );
			}

			return properties;
		}

		/// <summary>
		/// Null property values become empty strings, so every property of the object has a key;
		/// VideoController.ToInt treats "" as 0.
		/// </summary>
		private static Dictionary<string, string> AsDictionary( ManagementObject managementObject )
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			
			foreach( PropertyData property in managementObject.Properties )
			{
				if( property.Value != null )
				{
					dictionary[ property.Name ] = property.Value.ToString();
				}
				else
				{
					dictionary[ property.Name ] = "";
				}
			}

			return dictionary;
		}
	}
}

/*
 * Walks the current user's chosen AutoPlay handlers in the registry. Each value name is split at
 * '+' into a vendor and an event-type string, and the event type is matched against a fixed name
 * table. Each value's data names a handler, whose key is opened under the machine-wide Handlers
 * key so its Provider value can be read.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Solbenex.Components.SystemInformation.Windows
{
	internal class AutoPlay : IAutoPlay
	{
		public IList<IAutoPlayDefault> Defaults
		{
			get
			{
				// Initialize the list.
				List<IAutoPlayDefault> defaults = new List<IAutoPlayDefault>();

				// Open the appropriate registry subkey.
				RegistryKey defaultsKey = Registry.CurrentUser.OpenSubKey(
					"Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\AutoplayHandlers\\UserChosenExecuteHandlers" );

				// If the key does not exist, no values are read and the empty list is returned.
				if( defaultsKey != null )
				{
					string[] valueNames = defaultsKey.GetValueNames();

					foreach( string valueName in valueNames )
					{
						// Skips the key's unnamed default value.
						if( valueName != "" )
						{
							string handlerName = defaultsKey.GetValue( valueName ) as string;

							// The valuename starts with the vendor portion of a UPnP ID string,
							// followed by a plus sign (+) and the product portion of the string.
							// The detailed string type denotes what event causes the auto play.
							string[] idPieces = valueName.Split( new char[] { '+' } );

							// Names without a '+' give one piece and are skipped. For
							// "X+PlayMusicFilesOnArrival", vendor is "X" and the type is
							// "PlayMusicFilesOnArrival".
							if( idPieces.Length >= 2 )
							{
								string vendor = idPieces[ 0 ];
								string detailedDataType = idPieces[ 1 ];

								// Keys must match the enum member names exactly, case included;
								// Unknown has no entry, so no type maps to it.
								Dictionary<string, AutoPlayEvent> eventNames = new Dictionary<string, AutoPlayEvent>();
								eventNames.Add( "HandleCDBurningOnArrival", AutoPlayEvent.HandleCDBurningOnArrival );
								eventNames.Add( "ShowPicturesOnArrival", AutoPlayEvent.ShowPicturesOnArrival );
								eventNames.Add( "PlayMusicFilesOnArrival", AutoPlayEvent.PlayMusicFilesOnArrival );
								eventNames.Add( "PlayVideoFilesOnArrival", AutoPlayEvent.PlayVideoFilesOnArrival );
								eventNames.Add( "PlayCDAudioOnArrival", AutoPlayEvent.PlayCDAudioOnArrival );
								eventNames.Add( "PlayDVDMovieOnArrival", AutoPlayEvent.PlayDVDMovieOnArrival );
								eventNames.Add( "MixedContentOnArrival", AutoPlayEvent.MixedContentOnArrival );

								// The handler name comes from the value's data, not from its name.
								RegistryKey handlerKey = Registry.LocalMachine.OpenSubKey(
									"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\AutoplayHandlers\\Handlers\\" +
									handlerName );

								if( handlerKey != null )
								{
									object provider = handlerKey.GetValue( "Provider" );
								}

								if( eventNames.ContainsKey( detailedDataType ) )
								{
									AutoPlayEvent autoPlayEvent = eventNames[ detailedDataType ];
								}
							}
						}
					}
				}

				return defaults;
			}
		}
	}
}

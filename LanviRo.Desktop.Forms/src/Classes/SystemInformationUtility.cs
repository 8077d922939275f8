/*
 * Builds an XML description of the local machine from the IComputerSystem object that
 * Factory.CreateComputerSystem returns and hands it back as a string. XmlHelper has one ToXml
 * overload per component kind; the root overload calls the others, which nest further, so the
 * element tree follows the object graph. Every overload creates nodes through the same XmlDocument
 * and returns a detached element for its caller to append. Numbers and booleans are written with
 * the invariant culture, so the text does not change with the user's locale.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Solbenex.Components.SystemInformation;
using LanviRo.Desktop.Controllers;
using System.Globalization;
using Ninject.Core;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Classes
{
    /// <summary>
    /// Not meant to be instantiated; its public entry point is static.
    /// </summary>
    class SystemInformationUtility
    {

        /// <summary>
        /// Each call gathers fresh data into a new XmlDocument. The root ComputerSystem element is
        /// never added to the document; its own OuterXml already holds the whole tree.
        /// </summary>
        public static string GetSystemInformationXml()
        {
            IComputerSystem system = Factory.CreateComputerSystem();
            var doc = new XmlDocument();
            return XmlHelper.ToXml(doc, system).OuterXml;
        }
        
        /// <summary>
        /// Private, so code outside the class cannot create an instance.
        /// </summary>
        SystemInformationUtility()
        {
        }
        static class XmlHelper
        {
            /// <summary>
            /// Returns IConvertible so that counts and statistics of different numeric types can
            /// share one dictionary and all be formatted through ToString(IFormatProvider).
            /// </summary>
            delegate IConvertible FieldExtractor();

            /// <summary>
            /// Names with the Elem_ prefix become container elements, Node_ ones become text
            /// leaves, and Event_ ones are text values, not element names. The extension names
            /// begin with '.', which is not allowed to start an XML name.
            /// </summary>
            static class NodeNames
            {
                public const string Elem_ComputerSystem = "ComputerSystem";
                public const string Node_Name = "Name";
                public const string Elem_OperatingSystem = "OperatingSystem";
                public const string Node_Version = "Version";
                public const string Elem_iTunes = "iTunes";
                public const string Node_Present = "Present";
                public const string Node_MusicCount = "MusicCount";
                public const string Node_MusicVideoCount = "MusicVideoCount";
                public const string Node_MovieCount = "MovieCount";
                public const string Node_TvShowCount = "TVShowCount";
                public const string Node_ProtectedMusicCount = "ProtectedMusicCount";
                public const string Node_ProtectedMusicVideoCount = "ProtectedMusicVideoCount";
                public const string Node_ProtectedTvShowCount = "ProtectedTvShowCount";
                public const string Node_PurchasedMusicCount = "PurchasedMusicCount";
                public const string Node_PurchasedMusicVideoCount = "PurchasedMusicVideoCount";
                public const string Node_PurchasedMovieCount = "PurchasedMovieCount";
                public const string Node_PurchasedTvShowCount = "PurchasedTvShowCount";
                public const string Node_PodcastSubscriptionCount = "PodcastSubscriptionCount";
                public const string Node_PodcastEpisodesPerSubscriptionMean = "PodcastEpisodesPerSubscriptionMean";
                public const string Node_PodcastEpisodesPerSubscriptionStdDev = "PodcastEpisodesPerSubscriptionStdDev";
                public const string Node_PodcastEpisodeDurationMean = "PodcastEpisodeDurationMean";
                public const string Node_PodcastEpisodeDurationStdDev = "PodcastEpisodeDurationStdDev";
                public const string Node_PodcastAVRatio = "PodcastAVRatio";
                public const string Node_Software = "Software";
                public const string Elem_Processor = "Processor";
                public const string Node_MaxClockSpeed = "MaxClockSpeed";
                public const string Elem_VideoController = "VideoController";
                public const string Node_HorizontalResolution = "HorizontalResolution";
                public const string Node_VerticalResolution = "VerticalResolution";
                public const string Elem_Windows = "Windows";
                public const string Elem_AutoPlay = "AutoPlay";
                public const string Elem_Default = "Default";
                public const string Node_Event = "Event";
                public const string Event_HandleCDBurningOnArrival = "HandleCDBurningOnArrival";
                public const string Event_ShowPicturesOnArrival = "ShowPicturesOnArrival";
                public const string Event_PlayMusicFilesOnArrival = "PlayMusicFilesOnArrival";
                public const string Event_PlayVideoFilesOnArrival = "PlayVideoFilesOnArrival";
                public const string Event_PlayCDAudioOnArrival = "PlayCDAudioOnArrival";
                public const string Event_PlayDVDMovieOnArrival = "PlayDVDMovieOnArrival";
                public const string Event_MixedContentOnArrival = "MixedContentOnArrival";
                public const string Elem_FileClasses = "FileClasses";
                public const string Elem_3gp = ".3gp";
                public const string Elem_mp4 = ".mp4";
                public const string Elem_m4p = ".m4p";
                public const string Elem_m4v = ".m4v";
                public const string Elem_mp3 = ".mp3";
                public const string Elem_aac = ".aac";
                public const string Elem_jpg = ".jpg";
            }
            /// <summary>
            /// Child order is Name, OperatingSystem, then one Processor element per processor and
            /// one VideoController per controller. An empty collection simply adds none.
            /// </summary>
            public static XmlElement ToXml(XmlDocument doc, IComputerSystem computer)
            {
                var computerElement = doc.CreateElement(NodeNames.Elem_ComputerSystem);
                computerElement.AppendChild(CreateTextNode(doc, NodeNames.Node_Name, computer.Name));
                IOperatingSystem os = computer.OperatingSytem;
                computerElement.AppendChild(ToXml(doc, os));
                var procs = computer.Processors;
                foreach (var proc in procs)
                {
                    computerElement.AppendChild(ToXml(doc, proc));
                }
                var videos = computer.VideoControllers;
                foreach (var video in videos)
                {
                    computerElement.AppendChild(ToXml(doc, video));
                }
                return computerElement;
            }
            /// <summary>
            /// Output order is Name, Version, iTunes, one element per .NET framework, then a
            /// Windows element for Windows systems only.
            /// </summary>
            static XmlElement ToXml(XmlDocument doc, IOperatingSystem os)
            {
                var osElement = doc.CreateElement(NodeNames.Elem_OperatingSystem);
                osElement.AppendChild(CreateTextNode(doc, NodeNames.Node_Name, os.Name));
                osElement.AppendChild(CreateTextNode(doc, NodeNames.Node_Version, os.Version));
                {
                    var itunes = os.iTunes;
                    var itunesElement = osElement.AppendChild(doc.CreateElement(NodeNames.Elem_iTunes));
                    // Present is always written, as "True" or "False". The other iTunes counts are
                    // read and written only when it is true.
                    itunesElement.AppendChild(CreateTextNode(doc, NodeNames.Node_Present, itunes.Present.ToString(CultureInfo.InvariantCulture)));
                    if (itunes.Present)
                    {
                        // Each entry pairs an element name with a lambda that reads one property,
                        // so properties are read only inside the loop below. Elements appear in
                        // the dictionary's enumeration order.
                        var itunesFields = new Dictionary<string, FieldExtractor>();
                        itunesFields.Add(NodeNames.Node_MusicCount, () => itunes.MusicCount);
                        itunesFields.Add(NodeNames.Node_MusicVideoCount, () => itunes.MusicVideoCount);
                        itunesFields.Add(NodeNames.Node_MovieCount, () => itunes.MovieCount);
                        itunesFields.Add(NodeNames.Node_TvShowCount, () => itunes.TVShowCount);
                        itunesFields.Add(NodeNames.Node_ProtectedMusicCount, () => itunes.ProtectedMusicCount);
                        itunesFields.Add(NodeNames.Node_ProtectedMusicVideoCount, () => itunes.ProtectedMusicVideoCount);
                        itunesFields.Add(NodeNames.Node_ProtectedTvShowCount, () => itunes.ProtectedTvShowCount);
                        itunesFields.Add(NodeNames.Node_PurchasedMusicCount, () => itunes.PurchasedMusicCount);
                        itunesFields.Add(NodeNames.Node_PurchasedMusicVideoCount, () => itunes.PurchasedMusicVideoCount);
                        itunesFields.Add(NodeNames.Node_PurchasedMovieCount, () => itunes.PurchasedMovieCount);
                        itunesFields.Add(NodeNames.Node_PurchasedTvShowCount, () => itunes.PurchasedTvShowCount);
                        itunesFields.Add(NodeNames.Node_PodcastSubscriptionCount, () => itunes.PodcastSubscriptionCount);
                        itunesFields.Add(NodeNames.Node_PodcastEpisodesPerSubscriptionMean, () => itunes.PodcastEpisodesPerSubscriptionMean);
                        itunesFields.Add(NodeNames.Node_PodcastEpisodesPerSubscriptionStdDev, () => itunes.PodcastEpisodesPerSubscriptionStdDev);
                        itunesFields.Add(NodeNames.Node_PodcastEpisodeDurationMean, () => itunes.PodcastEpisodeDurationMean);
                        itunesFields.Add(NodeNames.Node_PodcastEpisodeDurationStdDev, () => itunes.PodcastEpisodeDurationStdDev);
                        itunesFields.Add(NodeNames.Node_PodcastAVRatio, () => itunes.PodcastAVRatio);
                        foreach (var capabilityField in itunesFields)
                        {
                            itunesElement.AppendChild(CreateTextNode(doc, capabilityField.Key, capabilityField.Value().ToString(CultureInfo.InvariantCulture)));
                        }
                    }
                }
                var dotnetFrameworks  = os.DotNetFrameworks;
                foreach (var dotnetFramework in dotnetFrameworks)
                {
                    osElement.AppendChild(ToXml(doc, dotnetFramework));
                }
                // Operating systems that do not implement IWindowsOperatingSystem get no Windows
                // element, so no AutoPlay and FileClasses data.
                var windowsOs = os as IWindowsOperatingSystem;
                if (windowsOs != null)
                {
                    var winElement = doc.CreateElement(NodeNames.Elem_Windows);
                    osElement.AppendChild(winElement);

                    var autoplay = windowsOs.AutoPlay;
                    var events = autoplay.Defaults;
                    var autoPlayElement = doc.CreateElement(NodeNames.Elem_AutoPlay);
                    winElement.AppendChild(autoPlayElement);
                    // Each AutoPlay default becomes a Default element holding its handler and then
                    // an Event text node.
                    foreach (var i in events)
                    {
                        var defaultElement = doc.CreateElement(NodeNames.Elem_Default);
                        autoPlayElement.AppendChild(defaultElement);
                        // Maps each known AutoPlay event to its output text. The map is rebuilt on
                        // every pass; an event missing from it makes the indexer below throw
                        // KeyNotFoundException.
                        var eventNames = new Dictionary<AutoPlayEvent, string>
                        {
                            {AutoPlayEvent.HandleCDBurningOnArrival, NodeNames.Event_HandleCDBurningOnArrival},
                            {AutoPlayEvent.ShowPicturesOnArrival, NodeNames.Event_ShowPicturesOnArrival},
                            {AutoPlayEvent.PlayMusicFilesOnArrival, NodeNames.Event_PlayMusicFilesOnArrival},
                            {AutoPlayEvent.PlayVideoFilesOnArrival, NodeNames.Event_PlayVideoFilesOnArrival},
                            {AutoPlayEvent.PlayCDAudioOnArrival, NodeNames.Event_PlayCDAudioOnArrival},
                            {AutoPlayEvent.PlayDVDMovieOnArrival, NodeNames.Event_PlayDVDMovieOnArrival},
                            {AutoPlayEvent.MixedContentOnArrival, NodeNames.Event_MixedContentOnArrival}
                        };

                        defaultElement.AppendChild(ToXml(doc, i.Handler));
                        defaultElement.AppendChild(CreateTextNode(doc, NodeNames.Node_Event, eventNames[i.Event]));
                    }
                    var fileClassesElement = doc.CreateElement(NodeNames.Elem_FileClasses);
                    winElement.AppendChild(fileClassesElement);
                    // Only these seven extensions are examined. An extension with no registered
                    // software, where null is returned, adds no element.
                    string[] extensions = { NodeNames.Elem_3gp, NodeNames.Elem_mp4, NodeNames.Elem_m4p, NodeNames.Elem_m4v, NodeNames.Elem_mp3, NodeNames.Elem_aac, NodeNames.Elem_jpg };
                    foreach (var ext in extensions)
                    {
                        var software = windowsOs.GetSoftwareForExtension(ext);
                        if (software != null)
                        {
                            // EncodeLocalName escapes the leading dot that XML names cannot start
                            // with, so ".mp3" becomes "_x002E_mp3".
                            var softwareExt = doc.CreateElement(XmlConvert.EncodeLocalName(ext));
                            fileClassesElement.AppendChild(softwareExt);
                            softwareExt.AppendChild(ToXml(doc, software));
                        }
                    }
                }
                return osElement;
            }
            /// <summary>
            /// MaxClockSpeed is written unchanged, formatted with the invariant culture.
            /// </summary>
            static XmlElement ToXml(XmlDocument doc, IProcessor processor)
            {
                var procElement = doc.CreateElement(NodeNames.Elem_Processor);
                procElement.AppendChild(CreateTextNode(doc, NodeNames.Node_Name, processor.Name));
                procElement.AppendChild(CreateTextNode(doc, NodeNames.Node_MaxClockSpeed, processor.MaxClockSpeed.ToString(CultureInfo.InvariantCulture)));
                return procElement;
            }
            /// <summary>
            /// Each controller reports its own horizontal and vertical resolution as separate text
            /// leaves.
            /// </summary>
            static XmlElement ToXml(XmlDocument doc, IVideoController videoController)
            {
                var videoElement = doc.CreateElement(NodeNames.Elem_VideoController);
                videoElement.AppendChild(CreateTextNode(doc, NodeNames.Node_Name, videoController.Name));
                videoElement.AppendChild(CreateTextNode(doc, NodeNames.Node_HorizontalResolution, videoController.HorizontalResolution.ToString(CultureInfo.InvariantCulture)));
                videoElement.AppendChild(CreateTextNode(doc, NodeNames.Node_VerticalResolution, videoController.VerticalResolution.ToString(CultureInfo.InvariantCulture)));
                return videoElement;
            }
            /// <summary>
            /// Writes a Software element with Name and Version. It also serves for the software
            /// found for each file extension.
            /// </summary>
            static XmlElement ToXml(XmlDocument doc, ISoftware software)
            {
                var swElement = doc.CreateElement(NodeNames.Node_Software);
                swElement.AppendChild(CreateTextNode(doc, NodeNames.Node_Name, software.Name));
                swElement.AppendChild(CreateTextNode(doc, NodeNames.Node_Version, software.Version));
                return swElement;
            }
            /// <summary>
            /// Returns an element, not a bare text node: an element named name whose only child is
            /// a text node with content. XmlDocument escapes markup characters in the text when it
            /// is written out.
            /// </summary>
            static XmlElement CreateTextNode(XmlDocument doc, string name, string content)
            {
                var elem = doc.CreateElement(name);
                var txtNode = doc.CreateTextNode(content);
                elem.AppendChild(txtNode);
                return elem;
            }
        }

    }
}

/*
 * Maps each publish type to a publishing plugin taken from a Ninject container, then returns that
 * plugin's attributes, authenticator or publisher. The module binds the manager as a singleton and
 * picks plugin and authenticator classes by a named context variable. The manager's constructor
 * asks the container for the "YouTube" and "Flickr" plugins and keys them by PublishType. Any
 * lookup for a type with no entry, such as Unknown, throws PublishingPluginNotFoundException.
 */
using System;
using System.Collections.Generic;
using LanviRo.Model.Interfaces;
using Ninject.Core;
using Ninject.Core.Binding;
using LanviRo.Plugins.Common;
using LanviRo.Publishing.FlickrPlugin;
using LanviRo.Publishing.YouTubePlugin;
using System.Runtime;
using System.Runtime.Serialization;
using Ninject.Conditions;
using Ninject.Core.Parameters;
using Ninject.Core.Infrastructure;
using Ninject.Core.Binding.Syntax;
using Ninject.Core.Behavior;

namespace LanviRo.Publishing.Plugins
{
    [Serializable]
    public class PublishingPluginNotFoundException : Exception
    {
        public PublishingPluginNotFoundException() { }

        public PublishingPluginNotFoundException(string message) : base(message) { }

        public PublishingPluginNotFoundException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Rebuilds the exception from serialized data, as the Serializable attribute requires.
        /// </summary>
        protected PublishingPluginNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    public interface IPublishingPluginManager
    {
        IAttributes GetAttributes(PublishType publishType);
        IAuthenticator GetAuthentication(PublishType publishType);
        IPublisher GetPublisher(PublishType publishType);
    }

    public enum PublishType
    {
        Unknown, // Unknown
        YouTube, // YouTube
        Flickr // Flickr
    }
    
    public class PublishingPluginManager : IPublishingPluginManager
    {
        /// <summary>
        /// Filled only in the constructor with two entries, so Unknown never has a plugin.
        /// </summary>
        private Dictionary<PublishType, IPublishingPlugin> plugins = new Dictionary<PublishType, IPublishingPlugin>();
        
        [Inject]
        public PublishingPluginManager(IContainer container)
        {
            // The value must match the string in one of the module's Only conditions exactly, or
            // no conditional IPublishingPlugin binding applies.
            IPublishingPlugin publisher1 = container.Get<IPublishingPlugin>(With.Parameters.ContextVariable("PublishingPlugin", "YouTube"));
            IPublishingPlugin publisher2 = container.Get<IPublishingPlugin>(With.Parameters.ContextVariable("PublishingPlugin", "Flickr"));

            // Dictionary.Add throws on a duplicate key, so each type may be added only once.
            plugins.Add(PublishType.YouTube, publisher1);
            plugins.Add(PublishType.Flickr, publisher2);
        }

        public IAttributes GetAttributes(PublishType publishType)
        {
            // For example, Unknown has no key, so this throws with the message "Could not find the
            // plugin: Unknown".
            if (!plugins.ContainsKey(publishType))
                throw new PublishingPluginNotFoundException("Could not find the plugin: " + publishType);

            return plugins[publishType].Attributes;
        }

        public IAuthenticator GetAuthentication(PublishType publishType)
        {
            if (!plugins.ContainsKey(publishType))
                throw new PublishingPluginNotFoundException("Could not find the plugin: " + publishType);

            return plugins[publishType].Authenticator;
        }

        public IPublisher GetPublisher(PublishType publishType)
        {
            if (!plugins.ContainsKey(publishType))
                throw new PublishingPluginNotFoundException("Could not find the plugin: " + publishType);

            return plugins[publishType].Publisher;
        }        
    }

    public class PublishingPluginModule : StandardModule
    {
        public override void Load()
        {
            // The same manager is returned on every request, so its constructor resolves both
            // plugins only once.
            Bind<IPublishingPluginManager>().To<PublishingPluginManager>().Using<SingletonBehavior>();
            
            Bind<IPublishingPlugin>().To<YouTubeUploadPlugin>().Only(When.Context.Variable("PublishingPlugin").EqualTo("YouTube"));
            Bind<IPublishingPlugin>().To<FlickrUploadPlugin>().Only(When.Context.Variable("PublishingPlugin").EqualTo("Flickr"));

            // Authenticators depend on a separate "Authenticator" context variable, which the
            // manager's constructor does not set.
            Bind<IAuthenticator>().To<YouTubeAuthenticator>().Only(When.Context.Variable("Authenticator").EqualTo("YouTube"));
            Bind<IAuthenticator>().To<FlickrAuthenticator>().Only(When.Context.Variable("Authenticator").EqualTo("Flickr"));
        }        
    }
}

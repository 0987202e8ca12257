// Stand-in for Spring.NET written for this project (Spring.NET is not served here): the process-wide
// context, built from the program's configuration file as Spring.NET users write it:
//
//   <configSections>
//     <sectionGroup name="spring">
//       <section name="context" type="Spring.Context.Support.ContextHandler, Spring.Core"/>
//       <!-- only for config://spring/objects: -->
//       <section name="objects" type="Spring.Context.Support.DefaultSectionHandler, Spring.Core"/>
//     </sectionGroup>
//   </configSections>
//   <spring>
//     <context>
//       <resource uri="file://~/Objects.xml"/>
//       <resource uri="file://~/ObjectsForAudting.xml"/>
//     </context>
//   </spring>
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;

namespace Spring.Context.Support
{
    /// <summary>Holds the one context of the process.</summary>
    public static class ContextRegistry
    {
        private static readonly object Sync = new object();
        private static volatile XmlApplicationContext current;
        private static XmlApplicationContext inCreation;

        /// <summary>
        /// Returns the process-wide context, creating it on the first call from the resources listed in the
        /// configuration file's spring/context section (its non-lazy singletons are created then). Once that
        /// context is disposed, the next call creates a new one. A call made on the creating thread while the
        /// context is still being created (from an object's constructor or AfterPropertiesSet) gets the
        /// context under creation.
        /// </summary>
        /// <exception cref="ConfigurationErrorsException">The configuration file has no spring/context section,
        /// or it lists no resource.</exception>
        public static IApplicationContext GetContext()
        {
            XmlApplicationContext context = current;
            if (context != null)
            {
                return context;
            }

            lock (Sync)
            {
                if (current != null)
                {
                    return current;
                }

                if (inCreation != null)
                {
                    return inCreation; // same thread (the lock is held by the creating thread)
                }

                context = new XmlApplicationContext(false, ReadResourceUris());
                context.Disposed += OnContextDisposed;
                inCreation = context;
                try
                {
                    context.Refresh();
                }
                finally
                {
                    inCreation = null;
                }

                current = context;
                return context;
            }
        }

        private static void OnContextDisposed(object sender, EventArgs e)
        {
            lock (Sync)
            {
                if (ReferenceEquals(current, sender))
                {
                    current = null;
                }
            }
        }

        private static string[] ReadResourceUris()
        {
            object section;
            try
            {
                section = ConfigurationManager.GetSection("spring/context");
            }
            catch (ConfigurationErrorsException ex)
            {
                throw new ConfigurationErrorsException("The spring/context section of the configuration file cannot be read: " + ex.Message, ex);
            }

            string file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            if (section == null)
            {
                throw new ConfigurationErrorsException(
                    "No Spring context is configured: configuration file '" + file + "' has no <spring><context> section. Declare it with "
                    + "<configSections><sectionGroup name=\"spring\"><section name=\"context\" type=\"Spring.Context.Support.ContextHandler, Spring.Core\"/>"
                    + "</sectionGroup></configSections> and list the object definition files as <spring><context><resource uri=\"file://~/Objects.xml\"/></context></spring>.");
            }

            if (!(section is ContextSection context))
            {
                throw new ConfigurationErrorsException("Section spring/context of configuration file '" + file + "' must be declared with type "
                                                       + "\"Spring.Context.Support.ContextHandler, Spring.Core\" (it gave a " + section.GetType() + ").");
            }

            if (context.ResourceUris.Length == 0)
            {
                throw new ConfigurationErrorsException("Section spring/context of configuration file '" + file + "' lists no <resource uri=\"...\"/>.");
            }

            return context.ResourceUris;
        }
    }

    /// <summary>What the spring/context section says: the object definition resources, in order.</summary>
    internal sealed class ContextSection
    {
        public ContextSection(string[] resourceUris)
        {
            ResourceUris = resourceUris;
        }

        public string[] ResourceUris { get; }
    }

    /// <summary>Reads the &lt;spring&gt;&lt;context&gt; configuration section: its &lt;resource uri="..."/&gt; children.</summary>
    public class ContextHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            var uris = new List<string>();
            foreach (XmlNode child in section.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                if (child.LocalName != "resource")
                {
                    throw new ConfigurationErrorsException("Element <" + child.LocalName + "> is not supported in the spring/context section (only <resource uri=\"...\"/>).", child);
                }

                string uri = child.Attributes?["uri"]?.Value;
                if (string.IsNullOrWhiteSpace(uri))
                {
                    throw new ConfigurationErrorsException("A <resource> of the spring/context section has no uri attribute.", child);
                }

                uris.Add(uri.Trim());
            }

            return new ContextSection(uris.ToArray());
        }
    }

    /// <summary>Reads a section that holds object definitions itself (&lt;spring&gt;&lt;objects&gt;...), for the
    /// resource uri "config://spring/objects".</summary>
    public class DefaultSectionHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            return section;
        }
    }
}

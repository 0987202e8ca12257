// Stand-in for Spring.NET written for this project (Spring.NET is not served here): the process-wide
// context, built from the program's configuration file as Spring.NET users write it:
//
//   <configSections>
//     <sectionGroup name="spring">
//       <section name="context" type="Spring.Context.Support.ContextHandler, Spring.Core"/>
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
        private static XmlApplicationContext current;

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
            lock (Sync)
            {
                if (current == null || current.IsDisposed)
                {
                    current = new XmlApplicationContext(ReadResourceUris());
                    current.Refresh(); // on failure the context disposes itself, so the next call starts again
                }

                return current;
            }
        }

        private static string[] ReadResourceUris()
        {
            string file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            var uris = ConfigurationManager.GetSection("spring/context") as string[];
            if (uris == null)
            {
                throw new ConfigurationErrorsException(
                    "No Spring context is configured: configuration file '" + file + "' has no <spring><context> section declared with "
                    + "<configSections><sectionGroup name=\"spring\"><section name=\"context\" type=\"Spring.Context.Support.ContextHandler, Spring.Core\"/>"
                    + "</sectionGroup></configSections>.");
            }

            if (uris.Length == 0)
            {
                throw new ConfigurationErrorsException("Section spring/context of configuration file '" + file + "' lists no <resource uri=\"...\"/>.");
            }

            return uris;
        }
    }

    /// <summary>Reads the &lt;spring&gt;&lt;context&gt; configuration section: the uris of its
    /// &lt;resource uri="..."/&gt; children, in order.</summary>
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

                string uri = child.Attributes?["uri"]?.Value;
                if (child.LocalName != "resource" || string.IsNullOrWhiteSpace(uri))
                {
                    throw new ConfigurationErrorsException("The spring/context section may only hold <resource uri=\"...\"/> elements.", child);
                }

                uris.Add(uri.Trim());
            }

            return uris.ToArray();
        }
    }
}

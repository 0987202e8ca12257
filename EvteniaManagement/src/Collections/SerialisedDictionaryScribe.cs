/*
 * Reads and writes SerialisedDictionary documents as UTF-16 XML, validated against an XSD embedded
 * in the assembly. The static constructor loads and compiles that schema once, and every instance
 * shares the compiled set and passes no XSLT constraints.
 */
namespace Evtenia.Management.Collections {
	using System;
	using System.Text;
	using System.Resources;
	using System.Reflection;
	using System.Xml.Schema;
	using System.Xml.Serialization;
	using Evtenia.Management.Utils;
	using Evtenia.Management;
	
	public class SerialisedDictionaryScribe : DocumentScribe<SerialisedDictionary> {
		static SerialisedDictionaryScribe() {
			// Obtain schema
			Assembly assembly = Assembly.GetExecutingAssembly();
			System.IO.Stream schemaStream = assembly.GetManifestResourceStream( typeof(SerialisedDictionaryScribe).Namespace + ".SerialisedDictionary.xsd" );
			Contract.Assert( schemaStream != null );

			// A schema read error throws here, so it surfaces on first use of the type, wrapped in
			// a TypeInitializationException.
			XmlSchema schema = XmlSchema.Read( schemaStream, delegate( object sender, ValidationEventArgs e ) {
				throw new InvalidOperationException( "Error loading schema: " + e.Message );
			} );
			Contract.Assert( schema != null );

			schemas = new XmlSchemaSet();
			schemas.Add( schema );
			schemas.Compile();
		}

		public SerialisedDictionaryScribe() : base( schemas, Encoding.Unicode ) {
			// Empty
		}

		private static readonly XmlSchemaSet schemas;
	}
}

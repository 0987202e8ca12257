/*
 * Converts between XML and objects of a serialisable type, validating input against a schema set.
 * The base class builds reader settings, where any reported validation event throws, and writer
 * settings for a full document with an XML declaration in the chosen encoding. The generic class
 * uses XmlSerializer for TopLevelNode. It can also run input through an XSLT whose non-empty text
 * output counts as constraint errors. Writing to a stream always reads the result back as a check,
 * so write targets must also be readable and seekable.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.Xsl;

namespace Evtenia.Management.Utils {
	using Evtenia.Management;

	public abstract class DocumentScribe {
		protected DocumentScribe( XmlSchemaSet schemas, System.Text.Encoding encoding, ValidationType validationType ) {
			Contract.Requires( schemas != null );

            m_readerSettings = new XmlReaderSettings();
            m_readerSettings.Schemas = schemas;
            m_readerSettings.ValidationType = validationType;
            // Throwing from the handler turns the first reported validation problem into an
            // InvalidOperationException during reading instead of letting reading continue.
            m_readerSettings.ValidationEventHandler += delegate( object sender, ValidationEventArgs e ) {
                throw new InvalidOperationException( "Error validating instance against schema: " + e.Message );
            };

            m_writerSettings = new XmlWriterSettings();
            m_writerSettings.ConformanceLevel = ConformanceLevel.Document;
            m_writerSettings.OmitXmlDeclaration = false;
            m_writerSettings.Encoding = encoding;
		}

		protected DocumentScribe( XmlSchemaSet schemas, System.Text.Encoding encoding )
            : this( schemas, encoding, ValidationType.Schema ) {}

		protected DocumentScribe( XmlSchemaSet schemas ) : this( schemas, DefaultEncoding ) {}

        #region Public properties
        public System.Text.Encoding Encoding {
            get {
                Contract.Ensures( WriterSettings.Encoding != null );
                return WriterSettings.Encoding;
            }
        }

        #endregion

        #region Protected properties
        protected string EncodingPreamble {
            get {
                // Decodes the encoding's byte-order mark into text, giving the leading characters
                // that FromXml(string) checks for and prepends.
                string preamble = WriterSettings.Encoding.GetString( WriterSettings.Encoding.GetPreamble() );
                Contract.Ensures( preamble != null );
                return preamble;
            }
        }

        protected XmlReaderSettings ReaderSettings {
            get {
                Contract.Ensures( m_readerSettings != null );
                return m_readerSettings;
            }
        }

        protected XmlWriterSettings WriterSettings {
            get {
                Contract.Ensures( m_writerSettings != null );
                return m_writerSettings;
            }
        }
        #endregion

        #region Private fields
        private static readonly System.Text.Encoding DefaultEncoding = System.Text.Encoding.UTF8;

        private XmlReaderSettings m_readerSettings;
        private XmlWriterSettings m_writerSettings;
        #endregion
    }

    public class DocumentScribe<TopLevelNode> : DocumentScribe where TopLevelNode : new() {
		public DocumentScribe( XmlSchemaSet schemas, System.Text.Encoding encoding, XslCompiledTransform constraints )
            : base( schemas, encoding ) {
            m_Constraints = constraints;
        }

        public DocumentScribe( XmlSchemaSet schemas, System.Text.Encoding encoding, XslCompiledTransform constraints, ValidationType validationType )
            : base( schemas, encoding, validationType ) {
            m_Constraints = constraints;
        }

		public DocumentScribe( XmlSchemaSet schemas, System.Text.Encoding encoding )
            : this( schemas, encoding, null ) { }

		public TopLevelNode FromXml( Stream input ) {
			// A byte-order mark at the start of the stream overrides the configured encoding.
			StreamReader streamReader = new StreamReader( input, Encoding, detectEncodingFromByteOrderMarks:true );

			XmlReader xmlReader = XmlReader.Create( streamReader, ReaderSettings );
			TopLevelNode node = (TopLevelNode)m_serialiser.Deserialize( xmlReader );

			if( m_Constraints != null ) {
				// The constraint pass reads the raw stream again from offset 0, so the stream must
				// be seekable and the document must start at its beginning.
				input.Seek( 0, SeekOrigin.Begin );
				StringWriter errorWriter = new StringWriter();
				m_Constraints.Transform( XmlReader.Create( input ), new XsltArgumentList(), errorWriter );

				string errors = errorWriter.ToString();
				if( ! string.IsNullOrEmpty( errors ) ) {
					throw new InvalidOperationException( "Constraint error: " + errors );
				}
			}

			return node;
		}

		/// <summary>
		/// Prepends the preamble only when it is missing, so the bytes carry a byte-order mark for
		/// the stream reader without gaining a second one.
		/// </summary>
		public TopLevelNode FromXml( string input ) {
			string full = input;
			if( ! full.StartsWith( EncodingPreamble ) ) full = EncodingPreamble + full;
			byte[] bytes = Encoding.GetBytes( full );

			TopLevelNode node = default(TopLevelNode);
			using( MemoryStream memoryStream = new MemoryStream( bytes ) ) {
				node = FromXml( memoryStream );
			}

			return node;
		}

		public TopLevelNode FromXml( StringReader input ) {
			return FromXml( input.ReadToEnd() );
		}

		public void ToXml( TopLevelNode node, Stream output ) {
			// Remembers where writing began, so the read-back check can start there and the
			// position can be restored afterwards.
			long start = output.Position;
			StreamWriter streamWriter = new StreamWriter( output, Encoding );

			XmlWriter xmlWriter = XmlWriter.Create( streamWriter, WriterSettings );
			m_serialiser.Serialize( xmlWriter, node );

			// Check
			long end = output.Position;
			output.Seek( start, SeekOrigin.Begin );
			// Round-trip check: the document just written is deserialised again, with validation
			// and any constraints, and the stream is then left at the end of the output.
			Contract.Assert( FromXml( output ) != null );
			output.Seek( end, SeekOrigin.Begin );
		}

		public string ToXml( TopLevelNode node ) {
			Contract.Requires( ! node.Equals( default(TopLevelNode) ) );

			// Serialises into memory, then decodes every written byte, including any preamble the
			// writer emitted, with the same encoding.
			using( MemoryStream memoryStream = new MemoryStream() ) {
				ToXml( node, memoryStream );
				memoryStream.Seek( 0, SeekOrigin.Begin );

				string xml = Encoding.GetString( memoryStream.ToArray() );
				Contract.Ensures( ! string.IsNullOrEmpty( xml ) );
				
				return xml;
			}
		}

		public void ToXml( TopLevelNode node, StringWriter output ) {
			// The text comes from ToXml(node), so its declaration reflects this scribe's Encoding
			// rather than the StringWriter's.
			output.Write( ToXml( node ) );
		}
		
		private readonly XmlSerializer m_serialiser = new XmlSerializer( typeof( TopLevelNode ) );
		/// <summary>
		/// Optional; when null, FromXml skips the constraint pass.
		/// </summary>
		private readonly XslCompiledTransform m_Constraints;
	}
}

using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.Security
{
	/// <summary>
	/// An interface that describes objects that transform, if possible, secret tickets into secrets.
	/// </summary>
	[Guid("059409EF-205D-4bc8-96AE-CDDB92D7021A")]
    [ComVisible(true)]
	public interface ISecretRenderer
	{
		/// <summary>
		/// Renders the XML document.
		/// </summary>
		/// <param name="xmlArg">The XML arg.</param>
		/// <returns></returns>
		String TransformXml( String xmlArg );
		
		/// <summary>
		/// Renders the text.
		/// </summary>
		String Transform( String textArg );
	}
}

using System;
using System.Runtime.InteropServices;

namespace Evtenia.Management.DataControl
{

	/// <summary>This interface declares all methods that are needed to work with rules.</summary>	
	[ComVisible(true), Guid("39B662B0-77B7-47df-9EA8-53020272124A")]	
	public interface IRuleService 
	{
		/// <summary>This method copies an existing rule with a given name and stores the result under the second given name.</summary>
		/// <param name="nameOfOriginalArg">Name of orignal</param>
		/// <param name="nameOfCopyArg">Name of copy</param>
		/// <returns>Returns a copy of the rule with the given name.</returns>
		IRule CopyRule(String nameOfOriginalArg, String nameOfCopyArg);

		/// <summary>This method creates a new content rule instance and returns it.</summary>
		/// <returns>Returns a new content rule instance.</returns>
		IContentRule CreateContentRule();

		/// <summary>This method creates a new file rule instance and returns it.</summary>
		/// <returns>Returns a new file rule instance.</returns>
		IFileRule CreateFileRule();

		/// <summary>This method creates a new rule instance from XML encoded string and returns it.</summary>
		/// <param name="xmlArg">XML encoded string with a rule.</param>
		/// <returns>Returns a new rule instance.</returns>
		IRule CreateRuleFromXml(String xmlArg);

        /// <summary>This method creates a new rule instance from XML encoded bytes and returns it.</summary>
        /// <param name="xmlArg">XML encoded bytes with a rule.</param>
        /// <returns>Returns a new rule instance.</returns>
        IRule CreateRuleFromXmlBytes(byte[] xmlArg);

		/// <summary>This method deletes a rule with a given name.</summary>
		/// <param name="nameArg">Name of the rule.</param>
		void DeleteRule(String nameArg);

		/// <summary>This method gets the file types.</summary>
		/// <returns>Returns all file types.</returns>
		IFileTypeCollection GetFileTypes();

		/// <summary>This method returns a collection of device types.</summary>
		/// <returns>Returns a collection of device types.</returns>
		IDeviceTypeDefnCollection GetDeviceTypes();

		/// <summary>This method returns a collection of application categories.</summary>
		/// <returns>Returns a collection of application categories.</returns>
		IApplicationCategoryCollection GetApplicationCategories();

		/// <summary>This method gets the rule with a given name.</summary>
		/// <param name="nameArg">Name of the rule.</param>
		/// <returns>Returns the rule with the given name.</returns>
		IRule GetRule(String nameArg);

		/// <summary>This method gets the rule descriptions.</summary>
		/// <returns>Returns the rule descriptions.</returns>
		IRuleDescriptionCollection GetRuleDescriptions();
	}
}

using System;
using System.Collections.Generic;

namespace B1ServerEnabler.B1ObjectXMLProcessor
{
	/**<summary>
	 * This interface has been created to enable programmers to override
	 * the standard functionality of the B1 service layer. The
	 * B1ObjectXMLProcessorHandler installed by this application will
	 * check for a config file entry in the appSettings. The config
	 * setting name is <coderef>B1ObjectXMLProcessor.[Whatever programmers
	 * want to call it]</coderef>.
	 * </summary>
	 */
	public interface IB1ObjectProcessor 
	{
		/**<summary>
			 * This method handles the pre-processing of a B1 object that is being created or updated through the service layer with the use of an input
			 * XML stream.
			 * </summary>
			 * <param name="xml">The XML content to be processed. Will contain the B1 object type as the root element followed by the content of the XML used
			 * for object creation or update.
			 * <param name="b1Type">The B1 object type string.</param>
			 * <param name="company">The current B1 company.</param>
			 * <returns>A string containing the XML after processing.
			 */
		string ProcessInboundXML(string xml, string b1Type, SAPbobsCOM.Company company);

		/// <summary>
		/// Removes Element Wrappers.
		/// </summary>
		/// <param name="xml"></param>
		/// <returns></returns>
		string CleanupInboundXML(string xml);

		/**<summary>
		 * This method handles the post-processing of a B1 object that is being created or updated through the service layer with the use of an input
		 * XML stream.
		 * </summary>
		 * <param name="xml">The XML content to be processed. Will contain the B1 object type as the root element followed by the content of the XML used
		 * for object creation or update.
		 * <param name="b1Type">The B1 object type string.</param>
		 * <param name="company">The current B1 company.</param>
		 * <returns>A string containing the XML after processing.
		 */
		string ProcessOutboundXML(string xml, string b1Type, SAPbobsCOM.Company company);

		/**<summary>
		 * This method handles the de-normalized pre-processing of a B1 object that is being created or updated through the service layer with the use of an input
		 * XML stream. The object has already been created for B1 and has had all standard processing applied.
		 * </summary>
		 * <param name="xml">The XML content to be processed. Will contain the B1 object type as the root element followed by the content of the XML used
		 * for object creation or update.
		 * <param name="b1Type">The B1 object type string.</param>
		 * <param name="company">The current B1 company.</param>
		 * <returns>A string containing the XML after processing.
		 */
		string ProcessXMLForNew(string xml, string b1Type, SAPbobsCOM.Company company);

		/// <summary>
		/// Handles the post-processing of the Object (response dataset) before it is sent back to the caller.
		/// </summary>
		/// <param name="obj"></param>
		void ProcessInboundObject(object obj);

		/// <summary>
		/// Handles the post-processing of the Object (response dataset) before it is sent back to the caller.
		/// </summary>
		/// <param name="obj"></param>
		void ProcessOutboundObject(object obj);

		/// <summary>
		/// Handles the Denomrmalization for a new query.
		/// </summary>
		/// <param name="obj"></param>
		void ProcessNewObject(object obj);

		/**<summary>
		 * The B1 object types this processor handles.
		 * </summary>
		 * <returns>..</returns>
		 */
		List<string> SupportedObjects();
	}

	/// <summary>
	/// Optional extension. The manager checks for it with a cast, so plain IB1ObjectProcessor
	/// implementations still work.
	/// </summary>
	public interface IB1ObjectProcessorEx : IB1ObjectProcessor
	{
		/// <summary>
		/// Handles the pre-processing of the inbound Object.
		/// </summary>
		/// <param name="obj"></param>
		void PreProcessInboundObject(object obj);

		/// <summary>
		/// Instructs the caller to use this method name instead of Update when calling update.
		/// </summary>
		/// <returns></returns>
		string GetUpdateMethodName();
	}
}

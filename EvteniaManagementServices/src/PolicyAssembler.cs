using System;

using Evtenia.Management.Common.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Utils;

namespace Evtenia.Management.Services
{
	/// <summary>
	/// This class is responsible for creating policies from data transfer objects and serializing policies
	/// into XML blobs using a dedicated policy serializer.
	/// </summary>
	/// <typeparam name="P">A policy instance type (derived from <see cref="Policy"/>).</typeparam>
	/// <typeparam name="S">A serializer instance type (derived from <see cref="IPolicySerializer&lt;P&gt;"/>).</typeparam>
	public class PolicyAssembler<P, S> :
		IAssembler<P, IPolicyDto>
		where P : Policy
		where S : IPolicySerializer<P>, new()
	{
		private readonly S serializer;

		/// <summary>
		/// Initializes a new instance of the <see cref="PolicyAssembler&lt;P,S&gt;"/> class.
		/// </summary>
		public PolicyAssembler()
		{
			this.serializer = new S();
		}

		/// <summary>
		/// Creates a domain object from a data transfer object.
		/// </summary>
		/// <param name="dataTransferObject">
		/// The data transfer object from which the domain object is to be created.
		/// </param>
		/// <returns>
		/// A domain object created from the data transfer object.
		/// </returns>
		/// <exception cref="XmlException">
		/// The data transfer object argument is an invalid policy XML blob, and hence unable to be bring serialized
		/// to create the domain object.
		/// </exception>
		public P CreateDomainObject(IPolicyDto dataTransferObject)
		{
			Contract.Requires(dataTransferObject != null);
			Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.Name));

			// The serializer may throw on an invalid XML blob; Id, tag and revision are applied
			// only after the content parses.
			P policy = this.serializer.CreatePolicyFromContent(dataTransferObject.ContentXml, dataTransferObject.Name);
			// The id is set through a helper, which implies the domain object does not expose a
			// public id setter.
			DomainObjectHelper.SetObjectId(policy, dataTransferObject.Id);
			policy.IdentityTag = dataTransferObject.IdentityTag;
			// The DTO's CorrelationId carries the policy's RevisionId in both directions.
			policy.RevisionId = dataTransferObject.CorrelationId;

			Contract.Ensures(policy != null);
			Contract.Ensures(policy.Id == dataTransferObject.Id);
			return policy;
		}

		/// <summary>
		/// Updates a data transfer object from a domain object.
		/// </summary>
		/// <param name="domainObject">The domain object from which to update.</param>
		/// <param name="dataTransferObject">The data transfer object to be updated.</param>
		public void UpdateDataTransferObject(P domainObject, IPolicyDto dataTransferObject)
		{
			Contract.Requires(dataTransferObject != null);
			Contract.Requires(domainObject != null);

			dataTransferObject.Name = domainObject.Name;
			dataTransferObject.IdentityTag = domainObject.IdentityTag;
			dataTransferObject.Type = (int)domainObject.PolicyType;
			// The content XML is regenerated from the domain object on every update, not copied
			// from any stored blob.
			dataTransferObject.ContentXml = this.serializer.GenerateContentFromPolicy(domainObject);
			dataTransferObject.CorrelationId = domainObject.RevisionId;
		}

		/// <summary>
		/// Updates a domain object from a data transfer object.
		/// </summary>
		/// <param name="dataTransferObject">The data transfer object from which to update.</param>
		/// <param name="domainObject">The domain object to be updated.</param>
		/// <exception cref="XmlException">
		/// The data transfer object argument is an invalid policy XML blob, and hence unable to be bring serialized
		/// to create the domain object.
		/// </exception>
		public void UpdateDomainObject(IPolicyDto dataTransferObject, P domainObject)
		{
			Contract.Requires(dataTransferObject != null);
			// This precondition reads domainObject before the null check on the next line, so a
			// null domain object fails here first.
			Contract.Requires(dataTransferObject.Type == (int)domainObject.PolicyType);
			Contract.Requires(domainObject != null);
			Contract.Requires(domainObject.Id == dataTransferObject.Id);
			Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.Name));
			Contract.Requires(dataTransferObject.Name == domainObject.Name);
			Contract.Requires(!String.IsNullOrEmpty(dataTransferObject.ContentXml));

			// Content is applied first so a parse failure leaves id, tag and revision unchanged.
			this.serializer.UpdatePolicyFromContent(dataTransferObject.ContentXml, domainObject);
			domainObject.RevisionId = dataTransferObject.CorrelationId;

			DomainObjectHelper.SetObjectId(domainObject, dataTransferObject.Id);
			domainObject.IdentityTag = dataTransferObject.IdentityTag;
			domainObject.RevisionId = dataTransferObject.CorrelationId;

			Contract.Ensures(domainObject != null);
			Contract.Ensures(domainObject.Id == dataTransferObject.Id);
		}
	}
}

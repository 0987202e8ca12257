/*
 * Converts between Group domain objects and group DTOs in both directions. The DTO's ExternalTag
 * and ParentID map to the group's IdentityTag and ParentId. The update methods require both sides
 * to already carry the same Id.
 */
using log4net;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.SubEstates;
using Evtenia.Management.SubEstates.Dali;
using Evtenia.Management.Utils;


namespace Evtenia.Management.Services.SubEstates
{
    internal sealed class GroupAssembler : IGroupAssembler
    {
        public Group CreateDomainObject(IGroupDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null);


            // The constructor receives name, tag and parent, but not the Id.
            var group = new Group(dataTransferObject.Name, dataTransferObject.ExternalTag, dataTransferObject.ParentID);
            // The Id is assigned afterwards through the helper, so a new group keeps the DTO's Id,
            // which the update methods then check.
            DomainObjectHelper.SetObjectId(group, dataTransferObject.Id);
            return group;
        }

        public void UpdateDataTransferObject(Group domainObject, IGroupDto dataTransferObject)
        {
            Contract.Requires(domainObject != null);
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(dataTransferObject.Id == domainObject.Id);

            dataTransferObject.Name = domainObject.Name;
            dataTransferObject.ExternalTag = domainObject.IdentityTag;
            dataTransferObject.ParentID = domainObject.ParentId;
            // Flagging the DTO as modified here means every caller that copies a group into a DTO
            // marks it changed.
            dataTransferObject.ModifiedFlag = true;
        }

        public void UpdateDomainObject(IGroupDto dataTransferObject, Group domainObject)
        {
            Contract.Requires(dataTransferObject != null);
            Contract.Requires(domainObject != null);
            Contract.Requires(domainObject.Id == dataTransferObject.Id);

            domainObject.Name = dataTransferObject.Name;
            domainObject.IdentityTag = dataTransferObject.ExternalTag;
            domainObject.ParentId = dataTransferObject.ParentID;
        }

    }
}

/*
 * Converts sub-estates between domain objects and DTOs, resolving their group and user members.
 * Going to the domain object, groups are looked up by tag through the group repository, and users
 * become a plain array of names. Going to the DTO, groups are fetched from the group DAO by tag,
 * and users by name from the user DAO, which creates a new user DTO for any name it cannot find.
 * Both conversions clear the target's collections and rebuild them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using Evtenia.Management.Dali;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.SubEstates;
using Evtenia.Management.SubEstates.DomainInfrastructure;
using Evtenia.Management.SubEstates.Dali;
using Evtenia.Management.Utils;


namespace Evtenia.Management.Services.SubEstates
{
    internal sealed class SubEstateAssembler : ISubEstateAssembler
    {
        public SubEstateAssembler(IGroupRepository groupRepository, IGroupDao groupDao,
                                   IUserDao userDao)
        {
            Contract.Requires(groupRepository != null);
            Contract.Requires(groupDao != null);
            Contract.Requires(userDao != null);
            this.groupRepository = groupRepository;
            this.groupDao = groupDao;
            this.userDao = userDao;
        }

        public SubEstate CreateDomainObject(ISubEstateDto dataTransferObject)
        {
            Contract.Requires(dataTransferObject != null,"Data transfer object is null");
            Contract.Requires(dataTransferObject.Groups != null, "Data transfer object Groups property is null");
            Contract.Requires(dataTransferObject.Users != null, "Data transfer object Users property is null");
            log.DebugFormat("Creating sub-estate with name {0}, id {1} and identity-Tag {2}", dataTransferObject.Name, dataTransferObject.Id, dataTransferObject.IdentityTag);      
            
            SubEstate subEstate = new SubEstate(dataTransferObject.Name);
            subEstate.IdentityTag = dataTransferObject.IdentityTag;

            Contract.Requires(subEstate != null, "Created sub-estate is null");

            // The Id must be set before the call below, because UpdateDomainObject requires the
            // domain object's Id to equal the DTO's Id.
            DomainObjectHelper.SetObjectId(subEstate, dataTransferObject.Id);
            UpdateDomainObject(dataTransferObject, subEstate);

            return subEstate;
        }

        public void UpdateDomainObject(ISubEstateDto dataTransferObject, SubEstate domainObject)
        {
            Contract.Requires(domainObject != null, "Domain object is null");
            Contract.Requires(dataTransferObject != null, "Data transfer object is null");
            Contract.Requires(domainObject.Id == dataTransferObject.Id, "Domain object id does not match data transfer object id");
            Contract.Requires(dataTransferObject.Groups != null, "Data transfer object Groups property is null");
            Contract.Requires(dataTransferObject.Users != null, "Data transfer object Users property is null");



            log.DebugFormat("Updating sub-estate with name {0}", dataTransferObject.Name);            
            domainObject.Name = dataTransferObject.Name;
            domainObject.IdentityTag = dataTransferObject.IdentityTag;

            // Groups are cleared and rebuilt rather than merged. A DTO with two groups leaves
            // exactly two entries, whatever the object held before.
            domainObject.Groups.Clear();
            log.DebugFormat("Updating sub-estate with name {0}: number of groups {1}", domainObject.Name, dataTransferObject.Groups.Count);            
            foreach (var groupDto in dataTransferObject.Groups)
            {
                // Resolving through the repository rather than the DAO returns an instance already
                // held by the unit of work when there is one. A repeated tag is looked up again
                // and added again, so duplicates are not collapsed.
                IGroup group = this.groupRepository.GetByIdentityTag(groupDto.ExternalTag);
                domainObject.Groups.Add(group);
            }

            var userNames = new List<string>();
            foreach (var groupDto in dataTransferObject.Users)
            {
                userNames.Add(groupDto.Name);
            }

            log.DebugFormat("Updating sub-estate with name {0}: number of users {1}", domainObject.Name, userNames.Count);            
            // The whole Users array is replaced. For example, a DTO with three users yields an
            // array of three names, and an empty list yields an empty array.
            domainObject.Users = userNames.ToArray();
        }

        /// <summary>
        /// Unlike UpdateDomainObject, this method does not compare Ids, so
        /// SubEstatePersister.Insert can use it to fill a freshly created DTO.
        /// </summary>
        public void UpdateDataTransferObject(SubEstate domainObject, ISubEstateDto dataTransferObject)
        {
            Contract.Requires(domainObject != null, "Domain object is null");
            Contract.Requires(dataTransferObject != null, "Data transfer object is null");

            log.DebugFormat("Updating sub-estate dto with name {0}", domainObject.Name);
            dataTransferObject.Name = domainObject.Name;
            dataTransferObject.IdentityTag = domainObject.IdentityTag;

            dataTransferObject.Groups.Clear();
            foreach (var group in domainObject.Groups)
            {
                // Each group is matched to its stored DTO by identity tag.
                IGroupDto adGroupDto = this.groupDao.FetchByIdentityTag(group.IdentityTag);
                Contract.Assert(null != adGroupDto);
                dataTransferObject.Groups.Add(adGroupDto);
            }

            dataTransferObject.Users.Clear();
            foreach (var userName in domainObject.Users)
            {
                IUserDto adUserDto;
                try
                {
                    // Only ObjectNotFoundException is handled below. Any other failure from the
                    // DAO propagates to the caller.
                    adUserDto = this.userDao.FetchByName(userName);
                    Contract.Assert(null != adUserDto);
                }
                catch (ObjectNotFoundException)
                {
                    // A name with no stored user gets a new user DTO from CreateNew carrying that
                    // name, so saving a sub-estate can also create user records.
                    adUserDto = this.userDao.CreateNew();
                    adUserDto.Name = userName;
                }
                dataTransferObject.Users.Add(adUserDto);
            }
        }


        /* DAOs */
        private readonly IGroupRepository groupRepository;
        private readonly IGroupDao groupDao;
        private readonly IUserDao userDao;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}

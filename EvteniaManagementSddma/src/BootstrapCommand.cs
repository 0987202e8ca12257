/*
 * Holds the settings of one bootstrap command as a value object: where its targets are, the
 * distribution and bootstrapper addresses, the file to run with its arguments, the product
 * instance and a subscription group. Every property except SubscriptionGroup guards its setter
 * with a precondition and its getter with a matching postcondition. As a result, the location,
 * both addresses, the file name and the product instance must be set before they are read.
 * GetObjectHash combines all seven fields into one digest.
 */
using System;
using Evtenia.Management.DomainInfrastructure;

namespace Evtenia.Management.Sddma
{
    public class BootstrapCommand : ValueObject, IBootstrapCommand
    {
        /// <summary>
        /// Feeds every backing field into the hasher; a field added to the class but not here would
        /// not change the digest of two commands that differ only in that field.
        /// </summary>
        public override Hash GetObjectHash()
        {
            return Hasher.Create()
                .With(sourceLocation)
                .With(distributionSiteAddress)
                .With(bootstrapperAddress)
                .With(fileName)
                .With(commandLineArguments)
                .With(productInstance)
                .With(subscriptionGroup)
                .Digest();
        }
        
        public ILocation SourceLocation
        {
            get
            {
                Contract.Ensures(sourceLocation != null);

                return sourceLocation;
            }
            set
            {
                Contract.Requires(value != null);
                
                sourceLocation = value;
            }
        }

        public string DistributionSiteAddress
        {
            get
            {
                // The field starts as an empty string, so reading this before the setter has run
                // breaks the postcondition.
                Contract.Ensures(!String.IsNullOrEmpty(distributionSiteAddress));

                return distributionSiteAddress;
            }
            set
            {
                Contract.Requires(!String.IsNullOrEmpty(value));

                distributionSiteAddress = value;
            }
        }

        public string BootstrapperAddress
        {
            get
            {
                Contract.Ensures(!String.IsNullOrEmpty(bootstrapperAddress));

                return bootstrapperAddress;
            }
            set
            {
                Contract.Requires(!String.IsNullOrEmpty(value));

                bootstrapperAddress = value;
            }
        }
        
        public string FileName
        {
            get
            {
                Contract.Ensures(!String.IsNullOrEmpty(fileName));

                return fileName;
            }
            set
            {
                Contract.Requires(!String.IsNullOrEmpty(value));

                fileName = value;
            }
        }
        
        public string CommandLineArguments
        {
            get
            {
                // Empty arguments are allowed and only null is ruled out, which is why the updater
                // maps missing arguments to an empty string.
                Contract.Ensures(commandLineArguments != null);

                return commandLineArguments;
            }
            set
            {
                Contract.Requires(value != null);

                commandLineArguments = value;
            }
        }

        /// <summary>
        /// Unlike its siblings this property has no contract, so it may hold null or an empty
        /// string; BootstrapData reads it to decide visibility and subscription-policy matches.
        /// </summary>
        public string SubscriptionGroup
        {
            get { return subscriptionGroup; }
            set { subscriptionGroup = value; }
        }

        public IProductInstance ProductInstance
        {
            get
            {
                Contract.Ensures(productInstance != null);

                return productInstance;
            }
            set
            {
                Contract.Requires(value != null);

                productInstance = value;
            }
        }
        
        /// <summary>
        /// Starts null, as does productInstance, so their getters' postconditions hold only after
        /// the setters have run.
        /// </summary>
        private ILocation sourceLocation;
        private string distributionSiteAddress = String.Empty;
        private string bootstrapperAddress = String.Empty;
        private string fileName = String.Empty;
        private string commandLineArguments = String.Empty;
        private string subscriptionGroup = String.Empty;
        private IProductInstance productInstance;
    }
}

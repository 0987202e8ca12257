/*
 * Keeps an ordered, in-memory list of bootstrap commands and offers views over it. Commands yields
 * the whole list, while VisibleCommands drops commands whose subscription group
 * Distribution.IsHiddenTag reports as hidden. GetCommandsBySubscriptionPolicy builds on that
 * filtered view, whereas GetCommandsByServer walks the full list. All the views are lazy iterators
 * over the same private list, so the list must not be changed through AddCommand, RemoveCommand or
 * RemoveAllCommands while one of them is being enumerated. The hash is built from the commands in
 * list order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evtenia.Management.DomainInfrastructure;
using Evtenia.Management.Protocol.Parser;

namespace Evtenia.Management.Sddma
{
    public class BootstrapData : DomainObject, IBootstrapData
    {
        public const string BootstrapDataSourceName = "BootstrapData";

        public BootstrapData()
            : this(new List<IBootstrapCommand>())
        {

        }

        public BootstrapData(IList<IBootstrapCommand> bootstrapCommands)
        {
            Contract.Requires(bootstrapCommands != null);

            // Copies the caller's list, so later changes to that list do not reach this object and
            // changes here do not reach the caller.
            this.bootstrapCommands = new List<IBootstrapCommand>(bootstrapCommands);
        }

        public IEnumerable Commands
        {
            get
            {
                foreach(IBootstrapCommand bootstrapCommand in bootstrapCommands)
                {
                    Contract.Assert(bootstrapCommand != null);
                    
                    Contract.Ensures(bootstrapCommand != null);
                    yield return bootstrapCommand;
                }
            }
        }

        public IEnumerable VisibleCommands
        {
            get
            {
                foreach(IBootstrapCommand bootstrapCommand in bootstrapCommands)
                {
                    Contract.Assert(bootstrapCommand != null);

                    // don't return internally used commands
                    if(Distribution.IsHiddenTag(bootstrapCommand.SubscriptionGroup))
                    {
                        continue;
                    }

                    Contract.Ensures(bootstrapCommand != null);
                    yield return bootstrapCommand;
                }
            }
        }

        public void AddCommand(IBootstrapCommand bootstrapCommandArg)
        {
            Contract.Requires(bootstrapCommandArg != null);
            // Duplicates are refused as a precondition, judged by the list's own Contains equality
            // check.
            Contract.Requires(!bootstrapCommands.Contains(bootstrapCommandArg));
            
            bootstrapCommands.Add(bootstrapCommandArg);
        }

        public void RemoveCommand(IBootstrapCommand bootstrapCommandArg)
        {
            Contract.Requires(bootstrapCommandArg != null);
            // The command must already be present; Remove deletes only the first matching entry.
            Contract.Requires(bootstrapCommands.Contains(bootstrapCommandArg));
            
            bootstrapCommands.Remove(bootstrapCommandArg);
        }

        public void RemoveAllCommands()
        {
            bootstrapCommands.Clear();
        }

        public IEnumerable GetCommandsByServer(IServer serverArg)
        {
            Contract.Requires(serverArg != null);
            Contract.Requires(!String.IsNullOrEmpty(serverArg.IdentityTag));
            
            foreach(IBootstrapCommand bootstrapCommand in bootstrapCommands)
            {
                Contract.Assert(bootstrapCommand != null);
                Contract.Assert(bootstrapCommand.SourceLocation != null);
                Contract.Assert(!String.IsNullOrEmpty(bootstrapCommand.SourceLocation.PublisherIdentityTag));
                
                // Compares the publisher tag of the command's location with the server's tag as an
                // exact, case-sensitive string match; hidden commands are included because the
                // full list is walked.
                if(bootstrapCommand.SourceLocation.PublisherIdentityTag != serverArg.IdentityTag)
                {
                    continue;
                }
                
                Contract.Ensures(bootstrapCommand != null);
                yield return bootstrapCommand;
            }
        }

        public IEnumerable GetCommandsBySubscriptionPolicy(ISubscriptionPolicy subscriptionPolicyArg)
        {
            Contract.Requires(subscriptionPolicyArg != null);
            Contract.Requires(!String.IsNullOrEmpty(subscriptionPolicyArg.IdentityTag));

            // Iterating VisibleCommands here means hidden commands are never returned, even when
            // their subscription group equals the policy tag.
            foreach(IBootstrapCommand bootstrapCommand in VisibleCommands)
            {
                Contract.Assert(bootstrapCommand != null);
                
                if(bootstrapCommand.SubscriptionGroup != subscriptionPolicyArg.IdentityTag)
                {
                    continue;
                }
                
                yield return bootstrapCommand;
            }
        }
        
        public override Hash GetObjectHash()
        {
            Hasher hasher = Hasher.Create();
            
            foreach(IBootstrapCommand bootstrapCommand in bootstrapCommands)
            {
                Contract.Assert(bootstrapCommand != null);
                
                hasher.With(bootstrapCommand);
            }


            return hasher.Digest();
        }

        /// <summary>
        /// Never null, because both constructors assign a fresh copy and nothing replaces it.
        /// </summary>
        private List<IBootstrapCommand> bootstrapCommands;
    }
}

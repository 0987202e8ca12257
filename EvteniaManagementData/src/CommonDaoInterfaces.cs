/*
 * Declares the contracts the data layer uses to reach SQL Server. A connection context hands out
 * open-connection and transaction scopes and holds a map from Type to persister factory. Its SQL
 * variant binds the connection or transaction to individual commands and exposes a unit-of-work
 * cache and shared access configuration. Each factory in that map creates a persister for a given
 * SQL context and carries the CRUD command metadata. That metadata type is what the persister's
 * fetch and persist methods take, and command entries are looked up by name through
 * ICommandInterfaceMetadata.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Evtenia.Management.Dali;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Evtenia.Management.Utils;
using Evtenia.Management;
using Evtenia.Management.Auditing.Interfaces;


namespace Evtenia.Management.Data
{
    public interface IDatabaseConnectionContext
    {
        /// <summary>
        /// Utils.FetchEntriesReferencedByRelation holds the returned scope in a using block and
        /// attaches the connection to its command inside it, so the scope is disposed only after
        /// the adapter has filled the table.
        /// </summary>
        IOpenConnectionScope CreateOpenConnectionScope();
        ITransactionScope CreateNestedTransactionScope();
        ITransactionScope CreateBusinessTransactionScope();
        /// <summary>
        /// Utils.ExecuteAndHandleTransientErrors sets its retry countdown to zero when this is
        /// true, so an operation inside a transaction runs once and a transient error is rethrown
        /// at once.
        /// </summary>
        bool TransactionIsActive();
        bool BusinessTransactionIsActive();

        IPersisterFactoryMap PersisterFactoryMap
        {
            get;
        }
    }

    #region Interfaces SqlConnectionContext
    public interface ISqlConnectionContext : IDatabaseConnectionContext
    {
        void AttachSqlConnection(SqlCommand cmd);
        void AttachSqlTransaction(SqlCommand cmd);
        IUnitOfWorkCache UnitOfWorkCache { get; }
        /// <summary>
        /// This collection holds the relevant configuration to access the database shared among all these objects
        /// related to the same contex
        /// </summary>
        DatabaseAccessConfiguration DatabaseAccessConfiguration { get; }
    }


    #endregion // Interfaces SqlConnectionContext


    #region Interfaces ICommandInterfaceMetadata
    public interface ICommandInterfaceMetadata
    {
        string InterfaceName { get; }
        CommandMetadataEntry this[string commandName] { get; }
        void AddEntry(CommandMetadataEntry entry);
    }
    #endregion //Interfaces ICommandInterfaceMetadata

    #region Interfaces CrudCommandMetadata
    public interface ICrudCommandMetadata
    {
        string SelectCommandName { get; }
        string InsertCommandName { get; }
        string UpdateCommandName { get; }
        string DeleteCommandName { get; }
        IMemberToColumnMap MemberToColumnMap { get; }
        /// <summary>
        /// Entries are keyed by Type, so there is at most one relation update or fetch entry per
        /// type. RelationUpdateMetadata is the type PersistRelation takes.
        /// </summary>
        IDictionary<Type, RelationUpdateMetadata> RelationUpdateCommands { get; }
        IDictionary<Type, RelationCommandMetadata> RelationFetchCommands { get; }
    }
    #endregion //Interfaces CrudCommandMetadata

    #region Interfaces IDaoImplementation
    public interface IDaoImplementation
    {
        ISqlConnectionContext SqlContext { get; set; }
        Type DtoInterfaceType { get; }
        Type DtoImplementationType { get; }
    }
    #endregion //Interfaces IDaoImplementation

    #region Interfaces IPersister
    public interface IPersister
    {
        DataRow FetchByID(int id, ICrudCommandMetadata ccm);
        void PersistAll(DataTable dt, ICrudCommandMetadata ccm);
        void PersistRelation(int parentId, string objectIdList, RelationUpdateMetadata relationUpdateMetadata);
        ISqlConnectionContext SqlConnectionContext { get; set; }
    }
    #endregion //Interfaces IPersister

    #region Interfaces IPersisterFactory
    public interface IPersisterFactory
    {
        /// <summary>
        /// A persister is created per SQL context. The factory's CrudCommandMetadata is the same
        /// interface type that FetchByID and PersistAll take as ccm.
        /// </summary>
        IPersister Create(ISqlConnectionContext cc);
        ICrudCommandMetadata CrudCommandMetadata { get; }
    }
    #endregion //Interfaces IPersisterFactory

    #region IPersisterFactoryMap
    public interface IPersisterFactoryMap
    {
        void Add(Type key, IPersisterFactory factory);
        [SuppressMessage("Microsoft.Design", "CA1043:UseIntegralOrStringArgumentForIndexers")]
        IPersisterFactory this[Type key]
        {
            get;
        }
        void Remove(Type key);
    }
    #endregion // IPersisterFactoryMap
}

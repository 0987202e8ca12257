using System;
using Evtenia.Management.Common.Dali;
using Evtenia.Management.Dali;
using Evtenia.Management.Data;
using Evtenia.Management.Data.Common.Dali;
using Xunit;

namespace Evtenia.Tests
{
    /// <summary>
    /// The CRUD path of the data layer (Evtenia.Management.Data) that every DAO rests on: TDao, BusinessTransaction, CrudPersister and
    /// SqlDataAdapter.Update, through the SQL Server stand-in of scripts/database.sh (run the tests through
    /// `scripts/database.sh run dotnet test ...`).
    /// </summary>
    public class DataLayerTests
    {
        [Fact]
        public void DataSourceEntryIsAddedUpdatedFetchedByNameAndDeletedThroughItsDao()
        {
            string connectionString = Environment.GetEnvironmentVariable("EVTENIA_CONNECTION_STRING");
            Assert.False(string.IsNullOrEmpty(connectionString), "EVTENIA_CONNECTION_STRING is not set: run the tests through scripts/database.sh run");
            string name = "Settings/DataLayerTests " + Guid.NewGuid().ToString("N");
            // Longer than 4000 characters: sent and read back as nvarchar(max).
            string data = "<settings>" + new string('x', 5000) + "</settings>";

            // As Evtenia.Management.Services's DaoFactoryHolder gets its DAO: a TDaoFactory over the persist session of a configuration.
            var session = (PersistSession)new PersistSessionFactory(new DatabaseAccessConfiguration(connectionString)).Create();
            using (session)
            {
                IDataSourceDao dao = new TDaoFactory<IDataSourceDao>(session).Create();

                IDataSourceEntryDto entry = dao.CreateNew();
                entry.DataSourceName = name;
                entry.Version = "1.0";
                entry.Data = "<settings/>";
                dao.Submit(entry);
                Assert.True(entry.Id > 0);

                entry.Version = "1.1";
                entry.Data = data;
                entry.ModifiedFlag = true;
                dao.Submit(entry);

                IDataSourceEntryDto fetched;
                Assert.True(dao.TryGetByName(name, out fetched));
                Assert.Equal(entry.Id, fetched.Id);
                Assert.Equal("1.1", fetched.Version);
                Assert.Equal(data, fetched.Data);
                Assert.Equal(fetched, dao.GetById(entry.Id));

                int id = fetched.Id;
                fetched.DeletedFlag = true;
                dao.Submit(fetched);

                Assert.False(dao.TryGetByName(name, out fetched));
                Assert.Null(fetched);
                Assert.Throws<ObjectNotFoundException>(() => dao.GetById(id));
            }
        }
    }
}

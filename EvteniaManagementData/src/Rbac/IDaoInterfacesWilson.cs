/*
 * Declares contracts built on the Wilson.ORMapper library: a generic DAO that creates, fetches,
 * updates and deletes objects of type IT by int id, and a factory producing objects that expose an
 * ORMapper ObjectSpace engine.
 */
using Evtenia.Management.Dali;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Wilson.ORMapper;

namespace Evtenia.Management.Data.Rbac
{
	#region IDaoWithWilson
	public interface IDaoWithWilson<IT, T, Twrapper> {
		IT CreateNew();
		IList<IT> FetchAll();
		IT FetchById(int id);
		void Delete(IT obj);
		void Update(IT obj);
		Type DataObjectWrapperType();
	}
	#endregion // IDaoWithWilson
}

namespace Evtenia.Management.Data
{
	#region IWilsonObjectSpace
	public interface IWilsonObjectSpace {
		Wilson.ORMapper.ObjectSpace Engine {get;}
	}
	#endregion // IWilsonObjectSpace

	#region IWilsonObjectSpaceFactory
	public interface IWilsonObjectSpaceFactory {
		IWilsonObjectSpace Create();
	}
	#endregion // IWilsonObjectSpaceFactory
}

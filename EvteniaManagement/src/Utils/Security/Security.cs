// IHashableObject.cs imports Evtenia.Management.Utils.Security, but no type of the tree is declared
// in it (the hash types are Evtenia.Management.Hash and Hasher). This declaration makes the
// namespace exist so that the import compiles.
namespace Evtenia.Management.Utils.Security
{
}

/*
 * Supplies the three data access objects: one each for sub-estates, groups and users.
 */
namespace Evtenia.Management.SubEstates.Dali
{
    public interface IDaoFactory
    {
        ISubEstateDao CreateSubEstateDao();

        IGroupDao CreateGroupDao();

        IUserDao CreateUserDao();
    }
}

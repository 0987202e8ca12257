namespace Evtenia.Management.Utils
{
    public class DomainObjectHelper
    {
        /// <summary>
        /// Sets the id of a DomainObject. Only works with the internal setter so
        /// a reference type field must be passed in.
        /// </summary>
        /// <param name="obj">The object in which the Id will be changed.</param>
        /// <param name="id">The new Id.</param>
        public static void SetObjectId(DomainObject obj, int id)
        {
            // Ids must be positive; zero or a negative id fails the precondition.
            Contract.Requires(id > 0);

            obj.Id = id;

            // Stated after the assignment, this documents that the setter stores the value
            // unchanged.
            Contract.Ensures(obj.Id == id);
        }
    }
}

/*
 * Creates event viewers and empty filters; before each viewer is built, a user session set through
 * UserSession is passed to the shared DAO factory holder.
 */
using Evtenia.Management.Common;
using Evtenia.Management.Common.Dali;

namespace Evtenia.Management.Services.EventViewer
{
    internal class EventViewerService : IEventViewerService, IUserSessionAware
    {
        private IDaoFactoryHolder<IDaoFactory<IEventDao>> m_eventViewerDaoFactoryHolder;
        private IUserSession m_userSession;

        public EventViewerService(IDaoFactoryHolder<IDaoFactory<IEventDao>> eventViewerDaoFactoryHolder)
        {
            m_eventViewerDaoFactoryHolder = eventViewerDaoFactoryHolder;
        }

        /// <summary>
        /// Each call makes a new viewer with its own DAO. A null session leaves whatever session
        /// the holder already has.
        /// </summary>
        public IEventViewer CreateEventViewer(EventType eventType)
        {
            if(m_userSession != null)
            {
                m_eventViewerDaoFactoryHolder.UserSession = UserSession;
            }
            return new EventViewer(eventType, m_eventViewerDaoFactoryHolder.DaoFactory);
        }

        public IEventFilter CreateFilter()
        {
            return new EventFilter();
        }

        public IUserSession UserSession
        {
            get
            {
                return m_userSession;
            }
            set
            {
                m_userSession = value;
            }
        }
    }
}

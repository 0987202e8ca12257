/*
 * Counts ticks for a named clock: increments are serialised by locking the instance, while reads
 * of Ticks take no lock.
 */
namespace Evtenia.Management {
	public class Clock : IClock {
		public Clock( ClockName clockName ) {
			m_ClockName = clockName;
			m_Ticks = 0;
		}

		public void Tick() {
			lock( this ) {
				++m_Ticks;
			}
		}

		public ClockName Name {
			get { return m_ClockName; }
		}

		public int Ticks {
			get { return m_Ticks; }
		}

		private readonly ClockName m_ClockName;
		private int m_Ticks;
	}
}

using System.Reflection;

namespace Evtenia.PurgeDB {
	public static class AssemblyInformation {
		public static string Copyright {
			get {
				Assembly thisExe = Assembly.GetExecutingAssembly();
				object[] attributes = thisExe.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                return attributes.Length > 0 ? ((AssemblyCopyrightAttribute)attributes[0]).Copyright : null;
			}
		}
	}
}

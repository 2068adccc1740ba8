// Stand-in for java.util.Locale: the default locale is the machine's culture.
using System.Globalization;

namespace java.util
{
	public class Locale
	{
		readonly string m_name;
		Locale(string name) { m_name = name; }

		public static Locale getDefault() { return new Locale(CultureInfo.CurrentCulture.Name.Replace('-', '_')); }
		public string toString() { return m_name; }
	}
}

// Stand-in for the campaign service plugin (com.evvator.a.a) and its operation (com.evvator.a.b). The
// server's answers come from the data file the CAMPAIGN_DATA setting names, one record a line, fields
// split by '|':
//   maintenance|<message>                                     every call answers maintenance (6)
//   campaign|<id>|<name>|<status>|<type>|<msg1>|<msg2>|<msg3>  the campaigns b lists
//   dist|<campaign id>|<dist id>|<status>|<code>               the code c hands out for a campaign
//   verify|<code>|<status>|<restype>|<info1>|<info2>|<info3>   what d answers for an entered code
// A reply is the fields of the matching records, one a line, in the order UnityGALBELIA's Parse reads
// (a verify record without its code). With no file every call fails (9); an unknown code is refused (9).
using System;
using System.Collections.Generic;
using System.IO;

namespace com.evvator.a
{
	// C# allows no member named as its class, so a's calls and b's fields sit in these bases; the bridge
	// finds them by name as Java finds inherited members.
	public class Service
	{
		public static void a() { }
		public static b b(int listType) { return Answer("campaign", null, 1); }
		public static b c(string campaignId) { return Answer("dist", campaignId, 1); }
		public static b d(string campaignId, string passCode)
		{
			b op = Answer("verify", passCode, 2);
			if (op.b && op.d == string.Empty)
				op.d = "9\n0\n\n\n";
			return op;
		}

		// The records of this kind whose first field is key (every one for a null key), from field from on.
		static b Answer(string kind, string key, int from)
		{
			string path = Environment.GetEnvironmentVariable("CAMPAIGN_DATA");
			if (path == null || !File.Exists(path))
				return new b { a = true, c = 9 };
			List<string> reply = new List<string>();
			foreach (string line in File.ReadAllLines(path)) {
				string[] f = line.Split('|');
				if (f[0] == "maintenance")
					return new b { a = true, c = 6, d = f[1] };
				if (f[0] == kind && (key == null || f[1] == key))
					reply.AddRange(f[from..]);
			}
			return new b { a = true, b = true, d = string.Join("\n", reply) };
		}
	}

	public class a : Service
	{
	}

	// isDone, success, responseCode, resultMessage.
	public class Operation
	{
		public bool a;
		public bool b;
		public int c;
		public string d;
	}

	public class b : Operation
	{
	}
}

// Stand-in for the DevExpress class DevExpress.DataAccess.Native.PrefixNameGenerator.
using System;
using System.Drawing;
using DevExpress.DataAccess.Sql;

namespace DevExpress.DataAccess.Native {
	public class PrefixNameGenerator {
		readonly string prefix;
		readonly string separator;
		readonly int startIndex;
		public PrefixNameGenerator(string prefix, int startIndex) : this(prefix, string.Empty, startIndex) {
		}
		public PrefixNameGenerator(string prefix, string separator, int startIndex) {
			this.prefix = prefix;
			this.separator = separator;
			this.startIndex = startIndex;
		}
		public string GenerateName(Predicate<string> nameExists) {
			for(int i = startIndex; ; i++) {
				var name = prefix + separator + i;
				if(!nameExists(name))
					return name;
			}
		}
	}
}

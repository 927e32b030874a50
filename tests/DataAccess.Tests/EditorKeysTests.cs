/*
 * Checks two things about query builder connector keys: that names which would join to the same
 * text stay apart, and that equal column connectors compare and hash alike.
 */
using DevExpress.Xpf.DataAccess.Native.Editors;
using DevExpress.Xpf.DataAccess.QueryBuilder;
using Xunit;

namespace DataAccess.Tests {
	public class EditorKeysTests {
		[Fact]
		public void ConnectorEndsOfDifferentQueryAndColumnNamesDiffer() {
			// "AB"+"C" and "A"+"BC" both join to "ABC", so a key built by plain concatenation
			// would make these two connectors collide.
			var first = new ConnectorInfo("Relation", "AB", "C", "Detail", "Id");
			var second = new ConnectorInfo("Relation", "A", "BC", "Detail", "Id");
			Assert.NotEqual(first.MasterName, second.MasterName);
			Assert.NotEqual(first, second);
		}

		[Fact]
		public void EqualColumnConnectorsHashAlike() {
			var first = new QueryBuilderColumnsConnector(1, 2);
			var second = new QueryBuilderColumnsConnector(1, 2);
			Assert.Equal(first, second);
			Assert.Equal(first.GetHashCode(), second.GetHashCode());
			// Order matters: (2, 1) is not the same connector as (1, 2).
			Assert.NotEqual(first, new QueryBuilderColumnsConnector(2, 1));
		}
	}
}

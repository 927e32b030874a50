// Stand-in for the DevExpress struct DevExpress.Utils.PointFloat.
using System.Drawing;
using DevExpress.DataAccess.Sql;

namespace DevExpress.Utils {
	public struct PointFloat {
		public PointFloat(float x, float y) {
			X = x;
			Y = y;
		}
		public float X { get; set; }
		public float Y { get; set; }
		public void Offset(float dx, float dy) {
			X += dx;
			Y += dy;
		}
	}
}

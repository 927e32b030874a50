// Stand-in for the DevExpress class DevExpress.Mvvm.Native.IDataErrorInfoHelper.
using System.ComponentModel;
using System.Linq;
using DevExpress.Data;

namespace DevExpress.Mvvm.Native {
	public static class IDataErrorInfoHelper {
		public static bool HasErrors(this object owner) {
			var info = owner as IDataErrorInfo;
			if(info == null)
				return false;
			if(!string.IsNullOrEmpty(info.Error))
				return true;
			return TypeDescriptor.GetProperties(owner).Cast<PropertyDescriptor>().Any(x => !string.IsNullOrEmpty(info[x.Name]));
		}
	}
}

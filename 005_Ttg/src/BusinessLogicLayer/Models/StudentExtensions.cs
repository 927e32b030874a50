/*
 * Finds the string property of StudentStrings whose current value equals a given localized name,
 * using reflection over the class's public properties.
 */
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Engine;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;
using Jalbebex.Ttg.Engine.Core;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.Text;
using Jalbebex.Ttg.Text;
using System;
using System.Linq;
using System.Reflection;

namespace Jalbebex.Ttg.BusinessLogicLayer.Models
{
	public static class StudentExtensions
	{
		public static PropertyInfo GetProperty(this Student student, string localizedName)
		{
			Release.Validate<ArgumentNullException>(localizedName != null);

			// Each property is read with a null target, which only works for static properties;
			// non-string properties are skipped, and the result is null when no value matches
			// exactly.
			return typeof(StudentStrings).GetProperties().FirstOrDefault(p => p.PropertyType == typeof(string) && (string)p.GetValue(null, null) == localizedName);
		}
	}
}

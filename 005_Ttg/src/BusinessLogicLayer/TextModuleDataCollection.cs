/*
 * Lists TextModuleData items under the name "Textbausteine". Column aliases come from the
 * AliasAttribute on the same-named TextModule property, and the base aliases for the school and
 * term keys are used otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.BusinessLogicLayer.VirtualModels;
using Jalbebex.Ttg.Engine.BusinessLogicLayer;

namespace Jalbebex.Ttg.BusinessLogicLayer
{
	public class TextModuleDataCollection : DynamicModelCollection<TextModuleData>
	{
		public TextModuleDataCollection(IEnumerable<TextModuleData> textModules = null)
			: base(textModules)
		{
		}

		protected override string ListName
		{
			get { return "Textbausteine"; }
		}

		protected override string GetPropertyNameAlias(string propertyName)
		{
			// The alias comes from TextModule, not TextModuleData. A name with no such property,
			// or with no attribute, falls through to the base aliases.
			PropertyInfo propertyInfo = typeof(TextModule).GetProperty(propertyName);
			if (propertyInfo != null)
			{
				AliasAttribute aliasAttribute = (AliasAttribute) propertyInfo.GetCustomAttributes(typeof(AliasAttribute), true).FirstOrDefault();
				if (aliasAttribute != null)
				{
					return aliasAttribute.Text;
				}
			}

			return base.GetPropertyNameAlias(propertyName);
		}
	}
}

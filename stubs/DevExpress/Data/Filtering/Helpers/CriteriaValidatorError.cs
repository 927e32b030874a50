// Stand-in for the DevExpress class DevExpress.Data.Filtering.Helpers.CriteriaValidatorError.
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Data.Filtering;

namespace DevExpress.Data.Filtering.Helpers {
	public class CriteriaValidatorError {
		public CriteriaValidatorError(string text) {
			Text = text;
		}
		public string Text { get; private set; }
	}

	public class ErrorsEvaluatorCriteriaValidator {
		readonly List<IBoundProperty> properties;
		readonly List<CriteriaValidatorError> errors = new List<CriteriaValidatorError>();
		public ErrorsEvaluatorCriteriaValidator(List<IBoundProperty> properties) {
			this.properties = properties;
		}
		public int Count { get { return errors.Count; } }
		public CriteriaValidatorError this[int index] { get { return errors[index]; } }
		public void Validate(CriteriaOperator criteria) {
			Validate(CriteriaOperator.ToString(criteria));
		}
		public void Validate(string criteria) {
			errors.Clear();
			foreach(System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(criteria, @"\[([^\]]+)\]"))
				if(!properties.Any(x => x.Name == match.Groups[1].Value))
					errors.Add(new CriteriaValidatorError(string.Format("The '{0}' property does not exist.", match.Groups[1].Value)));
			foreach(System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(criteria, @"\?(\w+)"))
				if(!properties.Any(x => x.Name == match.Groups[1].Value))
					errors.Add(new CriteriaValidatorError(string.Format("The '{0}' parameter does not exist.", match.Groups[1].Value)));
		}
	}
}

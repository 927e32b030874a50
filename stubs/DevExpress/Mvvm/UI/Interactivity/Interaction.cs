// Stand-in for the DevExpress class DevExpress.Mvvm.UI.Interactivity.Interaction.
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.Mvvm.UI.Interactivity {
	public static class Interaction {
		public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached("BehaviorsInternal", typeof(List<Behavior>), typeof(Interaction), new PropertyMetadata(null));
		/// <summary>
		/// Adding to this list never attaches the behavior to d, unlike DevExpress.
		/// </summary>
		public static IList<Behavior> GetBehaviors(DependencyObject d) {
			var behaviors = (List<Behavior>)d.GetValue(BehaviorsProperty);
			if(behaviors == null)
				d.SetValue(BehaviorsProperty, behaviors = new List<Behavior>());
			return behaviors;
		}
	}
}

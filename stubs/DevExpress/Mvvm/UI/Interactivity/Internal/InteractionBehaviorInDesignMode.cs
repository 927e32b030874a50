// Stand-in for the DevExpress enum DevExpress.Mvvm.UI.Interactivity.Internal.InteractionBehaviorInDesignMode.
using System.Windows;

namespace DevExpress.Mvvm.UI.Interactivity.Internal {
	public enum InteractionBehaviorInDesignMode {
		Default,
		AsWellAsNotInDesignMode
	}

	public static class InteractionHelper {
		public static readonly DependencyProperty BehaviorInDesignModeProperty = DependencyProperty.RegisterAttached("BehaviorInDesignMode", typeof(InteractionBehaviorInDesignMode), typeof(InteractionHelper), new PropertyMetadata(InteractionBehaviorInDesignMode.Default));
		public static readonly DependencyProperty EnableBehaviorsInDesignTimeProperty = DependencyProperty.RegisterAttached("EnableBehaviorsInDesignTime", typeof(bool), typeof(InteractionHelper), new PropertyMetadata(false));
		public static void SetBehaviorInDesignMode(DependencyObject d, InteractionBehaviorInDesignMode value) {
			d.SetValue(BehaviorInDesignModeProperty, value);
		}
		public static void SetEnableBehaviorsInDesignTime(DependencyObject d, bool value) {
			d.SetValue(EnableBehaviorsInDesignTimeProperty, value);
		}
	}
}

/*
 * A WPF control for editing joins: it exposes its join settings as dependency properties and gives
 * message-box access to callers that reach it through IJoinEditorUI. The static constructor
 * registers every property once per type and stores the service-template accessor delegate in a
 * static field. The instance constructor wraps DoWithMessageBoxService in a MessageBoxAccessor. A
 * caller's action therefore runs through that static delegate against the service associated with
 * MessageBoxServiceTemplate.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI.Native;
using DevExpress.Xpo.DB;

namespace DevExpress.Xpf.DataAccess.Native.Editors {
    public class JoinEditorControl : Control, IJoinEditorUI {
        public static readonly DependencyProperty ItemsSourceProperty;
        public static readonly DependencyProperty JoinTypeProperty;
        public static readonly DependencyProperty AllowAddItemsProperty;
        public static readonly DependencyProperty AllowRemoveItemsProperty;
        public static readonly DependencyProperty MessageBoxServiceTemplateProperty;

        /// <summary>
        /// Assigned by the registration call in the static constructor. It takes the target control
        /// as its first argument, so one delegate serves all instances.
        /// </summary>
        static readonly Action<JoinEditorControl, Action<IMessageBoxService>> messageBoxServiceAccessor;
        static JoinEditorControl() {
            ServiceTemplatePropertyRegistrator.RegisterServiceTemplateProperty<JoinEditorControl, IMessageBoxService>(
                DependencyPropertyRegistrator<JoinEditorControl>.New()
                    .Register(d => d.ItemsSource, out ItemsSourceProperty, null)
                    .Register(d => d.JoinType, out JoinTypeProperty, JoinType.Inner,
                        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
                    .Register(d => d.AllowAddItems, out AllowAddItemsProperty, false)
                    .Register(d => d.AllowRemoveItems, out AllowRemoveItemsProperty, false)
                    , d => d.MessageBoxServiceTemplate, out MessageBoxServiceTemplateProperty, out messageBoxServiceAccessor
                    ).OverrideDefaultStyleKey();
        }

        readonly IMessageBoxAccessor messageBoxAccessor;

        public JoinEditorControl() {
            // Safe to bind here because the static constructor, which assigns
            // messageBoxServiceAccessor, always runs before any instance constructor.
            messageBoxAccessor = new MessageBoxAccessor(DoWithMessageBoxService);
        }

        public object ItemsSource {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        public JoinType JoinType {
            get { return (JoinType)GetValue(JoinTypeProperty); }
            set { SetValue(JoinTypeProperty, value); }
        }
        public bool AllowAddItems {
            get { return (bool)GetValue(AllowAddItemsProperty); }
            set { SetValue(AllowAddItemsProperty, value); }
        }
        public bool AllowRemoveItems {
            get { return (bool)GetValue(AllowRemoveItemsProperty); }
            set { SetValue(AllowRemoveItemsProperty, value); }
        }
        protected void DoWithMessageBoxService(Action<IMessageBoxService> action) {
            messageBoxServiceAccessor(this, action);
        }
        public DataTemplate MessageBoxServiceTemplate {
            get { return (DataTemplate)GetValue(MessageBoxServiceTemplateProperty); }
            set { SetValue(MessageBoxServiceTemplateProperty, value); }
        }
        /// <summary>
        /// Explicit implementation, so the accessor is reachable only through the IJoinEditorUI
        /// interface, not as a public member of the control.
        /// </summary>
        IMessageBoxAccessor IJoinEditorUI.MessageBoxAccessor { get { return messageBoxAccessor; } }
    }
}

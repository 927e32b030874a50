using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Jalbebex.Launcher.Core;

namespace Jalbebex.Launcher.UserControls {
/// <summary>
/// Interaktionslogik für GroupedButtons.xaml
/// </summary>
public partial class GroupedButtons : UserControl {

    /// <summary>
    /// This wraps the routed ClickEvent. Because the event bubbles, handlers may also be attached
    /// on ancestor elements. Each raise carries the clicked button's Content as text, so the
    /// reported name is whatever the button displays.
    /// </summary>
    public event GroupButtonClickHandler ButtonClick {
        add { AddHandler(ClickEvent, value); }
        remove { RemoveHandler(ClickEvent, value); }
        }

    /// <summary>
    /// Registered once per type under "ButtonClick". Handlers must have the GroupButtonClickHandler
    /// signature, and the event is raised with GroupButtonClickArgs.
    /// </summary>
    public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("ButtonClick", RoutingStrategy.Bubble, typeof(GroupButtonClickHandler), typeof(GroupedButtons));
    public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(GroupedButtons));
    public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register("TextColor", typeof(Brush), typeof(GroupedButtons));
    public static readonly DependencyProperty HighlightColorProperty = DependencyProperty.Register("HighlightColor", typeof(Brush), typeof(GroupedButtons));
    public static readonly DependencyProperty HighlightTextColorProperty = DependencyProperty.Register("HighlightTextColor", typeof(Brush), typeof(GroupedButtons));
    public static readonly DependencyProperty IsPrimaryGroupProperty = DependencyProperty.Register("IsPrimaryGroup", typeof(bool), typeof(GroupedButtons));
    public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(ImageSource), typeof(GroupedButtons));
    /// <summary>
    /// Registered without a default value. A default collection in the metadata would be a single
    /// instance shared by every control.
    /// </summary>
    public static readonly DependencyProperty ButtonsProperty = DependencyProperty.Register("Buttons", typeof(ObservableCollection<string>), typeof(GroupedButtons));

    /// <summary>
    /// Die Farbe des Buttons.
    /// </summary>
    public Brush Color { get { return (Brush) GetValue(ColorProperty); } set { SetValue(ColorProperty, value); } }

    /// <summary>
    /// Die Textfarbe des Buttons.
    /// </summary>
    public Brush TextColor { get { return (Brush) GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }

    /// <summary>
    /// Die Farbe des Buttons, wenn der Mauszeiger darüber ist.
    /// </summary>
    public Brush HighlightColor { get { return (Brush) GetValue(HighlightColorProperty); } set { SetValue(HighlightColorProperty, value); } }

    /// <summary>
    /// Die Textfarbe des Buttons, wenn der Mauszeiger darüber ist.
    /// </summary>
    public Brush HighlightTextColor { get { return (Brush) GetValue(HighlightTextColorProperty); } set { SetValue(HighlightTextColorProperty, value); } }

    /// <summary>
    /// Gibt an, ob die Buttonleiste als die Primäre im Fenster gilt.
    /// </summary>
    public bool IsPrimaryGroup { get { return (bool) GetValue(IsPrimaryGroupProperty); } set { SetValue(IsPrimaryGroupProperty, value); } }

    /// <summary>
    /// Das Bild des Klick-Buttons.
    /// </summary>
    public ImageSource Image { get { return (ImageSource) GetValue(ImageProperty); } set { SetValue(ImageProperty, value); } }

    /// <summary>
    /// Die Schaltflächen Liste.
    /// </summary>
    public ObservableCollection<string> Buttons { get { return (ObservableCollection<string>) GetValue(ButtonsProperty); } set { SetValue(ButtonsProperty, value); } }

        /// <summary>
        /// Initialisiert eine neue Instanz dieser Benutzersteuerung.
        /// </summary>
        public GroupedButtons() {
            InitializeComponent();
            // Each instance gets its own empty list here. A collection assigned later by a user of
            // the control replaces it.
            Buttons = new ObservableCollection<string>();
            }

        /// <summary>
        /// Behandelt den Klick-Eingang eines der Buttons, die zu dieser Benutzersteuerung gehören.
        /// </summary>
        private void GroupButtonClick(object sender, RoutedEventArgs args) {
            // Sender verpacken
            string name = ((Button) sender).Content.ToString();

            // Event-Argumente bereitstellen
            GroupButtonClickArgs eventArgs = new GroupButtonClickArgs(ClickEvent, name);

            // Event umleiten
            RaiseEvent(eventArgs);
            }
        }
    }

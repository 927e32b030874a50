/*
 * Sets up the WPF application: it merges the generic style dictionary, hooks unhandled exceptions,
 * and fills six themed brush resources plus a lighter variant and a black or white foreground for
 * each. Colors come from a Skin.xml palette in the dynamic data folder when present, otherwise
 * from values stored in AppConfig. The static helpers convert RGB to HSL, shift lightness and
 * convert back. Unhandled exceptions are logged and shown in an error window, falling back to a
 * message box and process exit.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Media;
using System.Xaml;
using System.Xml.Linq;

using Newtonsoft.Json;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.IO;
using S = Jalbebex.Ttg.Text.Resources.Strings;

namespace Jalbebex.Ttg.Engine.Core
{
    public sealed class JalbebexApplication : Application
    {
        public JalbebexApplication()
        {
            // Subscribed first so exceptions thrown while loading styles or the skin below can
            // already reach OnUnhandledException.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            var resourceDictionary = new ResourceDictionary {Source = new Uri("/Ttg;component/Engine/Styles/Generic.xaml", UriKind.RelativeOrAbsolute)};
            Resources.MergedDictionaries.Add(resourceDictionary);
            var skinFile = Path.Combine(Folder.DynamicData, "Skin.xml");
            if(File.Exists(skinFile))
            {
                // Expects palette/colorset/color elements with id and rgb attributes, rgb being
                // six hex digits without '#', since "#FF" is prepended below to make an opaque
                // color; a missing element or id makes this lookup throw.
                var colors = XDocument.Load(skinFile).Element("palette").Element("colorset").Elements("color");
                // Indices follow BrushResources: FrameBrush gets primary-3, BackgroundBrush a
                // fixed value, LightBrush primary-4, DarkBrush primary-2, HighlightBrush
                // primary-1, and ForegroundBrush the same value as DarkBrush.
                var defaultColors = new string[BrushResources.Length];
                defaultColors[0] = colors.Where(c => c.Attribute("id").Value == "primary-3").Select(c => c.Attribute("rgb").Value).First();
                defaultColors[1] = "E5E5E5";
                defaultColors[2] = colors.Where(c => c.Attribute("id").Value == "primary-4").Select(c => c.Attribute("rgb").Value).First();
                defaultColors[3] = colors.Where(c => c.Attribute("id").Value == "primary-2").Select(c => c.Attribute("rgb").Value).First();
                defaultColors[4] = colors.Where(c => c.Attribute("id").Value == "primary-1").Select(c => c.Attribute("rgb").Value).First();
                defaultColors[5] = defaultColors[3];
                for(var i = 0; i < BrushResources.Length; i++)
                {
                    var resourceKey = BrushResources[i];
                    var defaultColor = defaultColors[i];
                    var brush = new SolidColorBrush((Color) ColorConverter.ConvertFromString("#FF" + defaultColor));
                    Resources[resourceKey] = brush;
                    // Each base key K also yields LightK and KForeground, e.g. FrameBrush produces
                    // LightFrameBrush and FrameBrushForeground.
                    Resources["Light" + resourceKey] = GetLightColor(brush);
                    Resources[resourceKey + "Foreground"] = GetForegroundColor(brush);
                }
            }
            else
            {
                foreach(var resourceKey in BrushResources)
                {
                    // Only keys already in Resources are overridden, and only when AppConfig holds
                    // a color for them; otherwise existing values stay and no derived Light or
                    // Foreground brushes are written for that key.
                    if(Resources.Contains(resourceKey))
                    {
                        var color = (Color?) AppConfig.GetValue(resourceKey);
                        if(color.HasValue)
                        {
                            var brush = new SolidColorBrush(color.Value);
                            Resources[resourceKey] = brush;
                            Resources["Light" + resourceKey] = GetLightColor(brush);
                            Resources[resourceKey + "Foreground"] = GetForegroundColor(brush);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lightens by a quarter of the distance to white; when that step would be under 0.05 the
        /// color is near white, so it darkens by a tenth of its lightness instead. Example: l = 0.4
        /// gives delta 0.15 and l = 0.55; l = 0.9 gives delta 0.025, so delta becomes -0.09 and l =
        /// 0.81.
        /// </summary>
        public static SolidColorBrush GetLightColor(SolidColorBrush brush)
        {
            RgbToHsl(brush.Color, out var h, out var s, out var l);
            var delta = (1.0m - l)*0.25m;
            var min = 0.05m;
            if(delta < min) delta = l*-0.1m;
            l += delta;
            // Clamping keeps l within 0..1 so the channels computed by HslToRgb fit in a byte.
            if(l < 0.0m) l = 0.0m;
            if(l > 1.0m) l = 1.0m;
            HslToRgb(h, s, l, out var color);
            return new SolidColorBrush(color);
        }

        /// <summary>
        /// System.Drawing reports hue in degrees 0 to 360, scaled here to 0..1 to match HslToRgb;
        /// brightness and saturation are already 0..1.
        /// </summary>
        private static void RgbToHsl(Color color, out decimal h, out decimal s, out decimal l)
        {
            var rgb = System.Drawing.Color.FromArgb(color.R, color.G, color.B);
            h = Convert.ToDecimal(rgb.GetHue()) / 360.0m;
            l = Convert.ToDecimal(rgb.GetBrightness());
            s = Convert.ToDecimal(rgb.GetSaturation());
        }

        /// <summary>
        /// All inputs are 0..1. Zero lightness gives black and zero saturation a gray of that
        /// lightness; otherwise each channel uses the hue shifted by +1/3 (red), 0 (green) and -1/3
        /// (blue), wrapped into 0..1, and placed on one of four segments between temp2 and temp1.
        /// </summary>
        private static void HslToRgb(decimal h, decimal s, decimal l, out Color color)
        {
            decimal r, g, b, temp2;
            if(l == 0.0m)
            {
                r = g = b = 0.0m;
            }
            else if(s == 0.0m)
            {
                r = g = b = l;
            }
            else
            {
                var temp1 = l <= 0.5m ? l*(1.0m + s) : l + s - (l*s);
                temp2 = (2.0m*l) - temp1;
                var t3 = new[] {h + (1 / 3m), h, h - (1 / 3m)};
                var clr = new[] {0.0m, 0.0m, 0.0m};
                for(var i = 0; i < 3; i++)
                {
                    if(t3[i] < 0)
                        t3[i] += 1.0m;

                    if(t3[i] > 1)
                        t3[i] -= 1.0m;

                    if(6.0m*t3[i] < 1.0m)
                        clr[i] = temp2 + ((temp1 - temp2)*t3[i]*6.0m);
                    else if(2.0m*t3[i] < 1.0m)
                        clr[i] = temp1;
                    else if(3.0m*t3[i] < 2.0m)
                        clr[i] = temp2 + ((temp1 - temp2)*((2.0m/3.0m) - t3[i])*6.0m);
                    else
                        clr[i] = temp2;
                }

                r = clr[0];
                g = clr[1];
                b = clr[2];
            }

            // Scaling by 255 and casting truncates, so 0.999 becomes 254 while exactly 1 gives
            // 255.
            color = Color.FromRgb((byte) (255m*r), (byte) (255m*g), (byte) (255m*b));
        }

        /// <summary>
        /// Weights the channels 0.3, 0.59 and 0.11 and picks black above 127, white otherwise.
        /// Example: pure red scores 76.5 and gets white; yellow (255, 255, 0) scores 226.95 and
        /// gets black.
        /// </summary>
        public static SolidColorBrush GetForegroundColor(SolidColorBrush brush)
        {
            var color = brush.Color;
            var r = color.R;
            var g = color.G;
            var b = color.B;
            var luminance = 0.3f*r + 0.59f*g + 0.11f*b;
            var forecolor = luminance > 127 ? Colors.Black : Colors.White;
            return new SolidColorBrush(forecolor);
        }

        /// <summary>
        /// Order must match the defaultColors indices in the constructor, which also takes its
        /// array size from this length.
        /// </summary>
        private static readonly string[] BrushResources = {"FrameBrush", "BackgroundBrush", "LightBrush", "DarkBrush", "HighlightBrush", "ForegroundBrush"};

        /// <summary>
        /// Declared before the two flags because static initializers run in textual order; the
        /// flags compare against this value.
        /// </summary>
        private static string MachineId = ErrorReport.GetFirstMachineId();

        /// <summary>
        /// True only when the machine id equals one of these fixed values; the next flag works the
        /// same way with its own set.
        /// </summary>
        public static bool IsMark = MachineId == "03aa02fc-0414-0527-8e06-830700080009"
                                    || MachineId == "b89fbb12-5a66-fe55-0e9d-85084be70336"
                                    || MachineId == "f1976c76-69c8-c1cb-a75c-d45d6450fb90"
                                    || MachineId == "03560274-043c-05b4-0406-c20700080009"
                                    || MachineId == "2ac7252d-f762-3c71-5c46-60cf8464f02b";

        public static bool IsRoland = MachineId == "d6a74d6d-35a2-6417-a680-704d7b6568ae"
                                      || MachineId == "30ad018b-46f6-5f56-4368-3bc8e5aebc01"
                                      || MachineId == "ebe868c0-c952-11df-9d27-20cf30cc9813";

        public void Restart()
        {
            // Settings are saved first so they are persisted before Program.Restart runs.
            AppConfig.Save();
            Program.Restart(2);
        }

        /// <summary>
        /// Only IOException is swallowed, so a failing log write does not keep OnUnhandledException
        /// from showing the dialog; other exceptions propagate.
        /// </summary>
        public static void LogException(Exception ex)
        {
            try
            {
                Event.LogException(ex);
            }
            catch(IOException)
            {
            }
        }

        public static void ShowErrorDialog(Exception ex, bool failFast)
        {
            // XAML parse failures skip the dialog: the report is sent synchronously by waiting on
            // SendAsync, then the process exits with code 1.
            if(ex is XamlParseException || ex is System.Windows.Markup.XamlParseException)
            {
                ErrorReport.SendAsync(ex).Wait();
                System.Environment.Exit(1);
            }
            try
            {
                var errorDialog = new Dialogs.ErrorWindow(ex, failFast) {Topmost = true};
                errorDialog.ShowDialog();
            }
            catch
            {
                // Reached when building or showing the error window throws; a message box reports
                // the error and the process exits with code 1 regardless of failFast.
                MessageBox.Show(ex.Message + "\n\n" + S.ApplicationShutsDown, EntryAssembly.Product, MessageBoxButton.OK, MessageBoxImage.Error);
                System.Environment.Exit(1);
            }
        }

        /// <summary>
        /// Logs before showing the dialog and passes IsTerminating as failFast, so the error window
        /// learns whether the runtime is ending the process.
        /// </summary>
        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = (Exception) e.ExceptionObject;
            if (ex == null) return;
            LogException(ex);
            ShowErrorDialog(ex, e.IsTerminating);
        }
    }
}

/*
 * Keeps bindable current-weather properties filled by polling a web weather feed and parsing its
 * XML reply. The constructor runs one fetch at once, on the calling thread, before starting a
 * timer that repeats it. The queried place comes from a stored setting and falls back to a
 * built-in default. Failed downloads or unparsable replies keep the previous values.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Timers;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using Jalbebex.Ttg.BusinessLogicLayer;
using Jalbebex.Ttg.BusinessLogicLayer.Models;
using Jalbebex.Ttg.DataAccessLayer;
using Jalbebex.Ttg.Engine.Diagnostics;
using Jalbebex.Ttg.Engine.Xml;

namespace Jalbebex.Ttg.Framework
{
	public sealed class Weather : INotifyPropertyChanged, IDisposable
	{
		public const string Place = "Schneverdingen";
		private const string Address = "http://www.google.de/ig/api?weather={0}";

		private readonly Timer timer;
		private string condition;
		private string temperature;
		private string humidity;
		private string wind;
		private BitmapImage image;
		private bool isDisposed;

		public Weather()
		{
			// The timer starts at one second, but the direct call below raises the interval to one
			// minute before Start, so the first timer tick comes a minute after construction.
			timer = new Timer(1000);
			TimerElapsed(this, null);
			// After the first call, updates run on the System.Timers.Timer thread-pool thread, so
			// PropertyChanged is raised off the calling thread.
			timer.Elapsed += TimerElapsed;
			timer.Start();
		}

		private void TimerElapsed(object sender, ElapsedEventArgs e)
		{
			if (timer.Interval < 60000)
			{
				timer.Interval = 60000;
			}

			using (var client = new WebClient())
			{
				try
				{
					var weatherPlace = (string)Setting.Get("School.Place");
					// A null, empty or whitespace-only setting falls back to the Place constant.
					var place = string.IsNullOrWhiteSpace(weatherPlace) ? Place : weatherPlace;
					var xml = client.DownloadString(string.Format(Address, place));

					try
					{
						var root = XDocument.Parse(xml).Root;

						// Each value is taken from the "data" attribute at a dotted path; a
						// missing attribute leaves that property at its previous value.
						var conditionAttribute = root.GetAttribute("weather.current_conditions.condition", "data");
						if (conditionAttribute != null)
						{
							Condition = conditionAttribute.Value;
						}

						var temperatureCAttribute = root.GetAttribute("weather.current_conditions.temp_c", "data");
						if (temperatureCAttribute != null)
						{
							Temperature = temperatureCAttribute.Value + " °C";
						}

						var humidityAttribute = root.GetAttribute("weather.current_conditions.humidity", "data");
						if (humidityAttribute != null)
						{
							Humidity = humidityAttribute.Value;
						}

						var windConditionAttribute = root.GetAttribute("weather.current_conditions.wind_condition", "data");
						if (windConditionAttribute != null)
						{
							Wind = windConditionAttribute.Value;
						}

						var iconDataAttribute = root.GetAttribute("weather.current_conditions.icon", "data");
						if (iconDataAttribute != null)
						{
							// The icon attribute holds only a path, so it is joined to a host
							// prefix to form an absolute image URI.
							Image = new BitmapImage(new Uri("http://www.google.de" + iconDataAttribute.Value));
						}
					}
					catch (XmlException)
					{
					}
				}
				catch (WebException)
				{
				}
			}
		}

		public string Title
		{
			get { return "Wetter in Schneverdingen"; }
		}

		public string Condition
		{
			get { return condition; }
			private set
			{
				condition = value;
				RaisePropertyChanged("Condition");
			}
		}

		public string Temperature
		{
			get { return temperature; }
			private set
			{
				temperature = value;
				RaisePropertyChanged("Temperature");
			}
		}

		public string Humidity
		{
			get { return humidity; }
			private set
			{
				humidity = value;
				RaisePropertyChanged("Humidity");
			}
		}

		public string Wind
		{
			get { return wind; }
			private set
			{
				wind = value;
				RaisePropertyChanged("Wind");
			}
		}

		public BitmapImage Image
		{
			get { return image; }
			private set
			{
				image = value;
				RaisePropertyChanged("Image");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void RaisePropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public void Dispose()
		{
			// A second call does nothing, so Dispose may be called more than once.
			if (isDisposed)
			{
				return;
			}

			timer.Dispose();

			isDisposed = true;
		}
	}
}

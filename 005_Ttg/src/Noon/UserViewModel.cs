/*
 * Represents one school account by title and public key, plus UI state (favorite, selected, group)
 * whose setters raise PropertyChanged only on a real change.
 */
using Jalbebex.Ttg.Engine.UI;

namespace Jalbebex.Ttg.Noon
{
	/// <summary>
	/// Ein Teamwork-Konto der Schule: Bezeichnung und öffentlicher Schlüssel.
	/// </summary>
	public sealed class UserViewModel : ViewModelBase
	{
		private bool isFavorite;
		private bool isSelected;
		/// <summary>
		/// Group is a plain int with no range check here, so any value is stored.
		/// </summary>
		private int group;

		public UserViewModel(string title, byte[] publicKey)
		{
			Title = title;
			PublicKey = publicKey;
		}

		public byte[] PublicKey { get; private set; }

		/// <summary>
		/// Unlike the other state, LongTitle raises no change notification, so bindings only pick
		/// up the value they read when they are evaluated.
		/// </summary>
		public string LongTitle { get; set; }

		public bool IsFavorite
		{
			get { return isFavorite; }
			set
			{
				if (isFavorite != value)
				{
					isFavorite = value;
					RaisePropertyChanged("IsFavorite");
				}
			}
		}

		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				if (isSelected != value)
				{
					isSelected = value;
					RaisePropertyChanged("IsSelected");
				}
			}
		}

		public int Group
		{
			get { return group; }
			set
			{
				if (group != value)
				{
					group = value;
					RaisePropertyChanged("Group");
				}
			}
		}
	}
}

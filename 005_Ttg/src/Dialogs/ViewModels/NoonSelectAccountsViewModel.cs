/*
 * Fetches the accounts registered for the school from the Noon server and offers them for multiple
 * selection. Selection is driven by the select-all and select-none commands, and the dialog can
 * proceed only while at least one account is ticked.
 */
namespace Jalbebex.Ttg.Dialogs.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Windows.Input;
	using Jalbebex.Ttg.BusinessLogicLayer.Models;
	using Jalbebex.Ttg.Engine.UI;
	using Jalbebex.Ttg.Framework;
	using Jalbebex.Ttg.Noon.Engine.Core;

	public sealed class NoonSelectAccountsViewModel : ViewModelBase, IProceedControl
	{
		/// <summary>
		/// Mutable backing list, exposed only through the read-only Accounts wrapper, which shows
		/// each addition.
		/// </summary>
		private readonly ObservableCollection<SelectableObject<KeyValuePair<string, byte[]>>> accounts;
		private NoonServer noonServer;
		private ICommand selectAllCommand;
		private ICommand selectNoneCommand;

		public NoonSelectAccountsViewModel()
		{
			this.noonServer = new NoonServer();
			this.accounts = new ObservableCollection<SelectableObject<KeyValuePair<string, byte[]>>>();
			this.Accounts = new ReadOnlyObservableCollection<SelectableObject<KeyValuePair<string, byte[]>>>(this.accounts);
		}

		public ReadOnlyObservableCollection<SelectableObject<KeyValuePair<string, byte[]>>> Accounts { get; private set; }

		public async Task LoadUsers()
		{
			// Missing settings become empty strings, so the request is still sent and its failure
			// is left to the server's response.
			string no = (string)Setting.Get("School.Number") ?? string.Empty;
			string key = (string)Setting.Get("School.RegistrationKey") ?? string.Empty;

			var accounts = await this.noonServer.GetAccountsAsync(no, key);

			// Any code other than Success goes to NoonService.HandleFailure, and the list stays
			// unchanged.
			if (accounts.Code != NoonServerResponseCode.Success)
			{
				NoonService.HandleFailure(accounts);
				return;
			}

			// Each result's Value becomes the pair's key, and its Key is decoded from Base64 into
			// the pair's bytes. An invalid Base64 string throws FormatException. The list is not
			// cleared first, so a second call appends the accounts again.
			foreach (var account in accounts.Result)
				this.accounts.Add(new SelectableObject<KeyValuePair<string, byte[]>>(new KeyValuePair<string, byte[]>(account.Value, Convert.FromBase64String(account.Key))));
		}


		#region IProceedControl members

		/// <summary>
		/// Evaluated on every read, so no stored state needs to be kept in sync with the
		/// selections.
		/// </summary>
		public bool CanProceed => this.Accounts.Any(a => a.IsSelected);

		public bool Proceed()
		{
			return true;
		}

		#endregion

		#region Commands

		public ICommand SelectAllCommand => this.selectAllCommand ?? (this.selectAllCommand = new RelayCommand(this.SelectAll));
		public ICommand SelectNoneCommand => this.selectNoneCommand ?? (this.selectNoneCommand = new RelayCommand(this.SelectNone));

		private void SelectAll(object parameter)
		{
			foreach (var user in this.Accounts)
				user.IsSelected = true;
		}

		private void SelectNone(object parameter)
		{
			foreach (var user in this.Accounts)
				user.IsSelected = false;
		}

		#endregion
	}
}

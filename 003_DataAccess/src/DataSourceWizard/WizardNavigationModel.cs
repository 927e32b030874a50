/*
 * Bridges the wizard framework's IWizardView to bindable commands. The framework subscribes to the
 * explicitly implemented Cancel, Finish, Next and Previous events and enables or disables the
 * buttons through the Enable methods. User commands raise those events back, and SetPageContent
 * swaps the page shown as CurrentPage.
 */
using System;
using System.ComponentModel;
using DevExpress.Data.WizardFramework;
using DevExpress.Mvvm;
using DevExpress.Data;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;

namespace DevExpress.Xpf.DataAccess.DataSourceWizard {
	[POCOViewModel]
	public class WizardNavigationModel : ViewModelBase, IWizardView {
		public static WizardNavigationModel Create() {
			return ViewModelSource.Create(() => new WizardNavigationModel());
		}

		bool canFinish;
		bool canNext;
		bool canPrevious;

		event EventHandler cancel;

		event EventHandler finish;

		event EventHandler next;

		event EventHandler previous;

		event EventHandler IWizardView.Cancel {
			add { cancel += value; }
			remove { cancel -= value; }
		}

		event EventHandler IWizardView.Finish {
			add { finish += value; }
			remove { finish -= value; }
		}

		event EventHandler IWizardView.Next {
			add { next += value; }
			remove { next -= value; }
		}

		event EventHandler IWizardView.Previous {
			add { previous += value; }
			remove { previous -= value; }
		}


		/// <summary>
		/// These commands bypass the WPF command manager, so this explicit CanExecuteChanged is
		/// what refreshes the button state.
		/// </summary>
		void IWizardView.EnableFinish(bool enable) {
			canFinish = enable;
			RaiseCanExecuteChanged(() => Finish());
		}

		void IWizardView.EnableNext(bool enable) {
			canNext = enable;
			RaiseCanExecuteChanged(() => Next());
		}

		void IWizardView.EnablePrevious(bool enable) {
			canPrevious = enable;
			RaiseCanExecuteChanged(() => Previous());
		}

		public virtual object CurrentPage { get; protected set; }

		protected WizardNavigationModel() { }
		[Command(UseCommandManager = false)]
		public void Cancel() {
			// Do does nothing when no handler is attached.
			cancel.Do(x => x.Invoke(this, EventArgs.Empty));
		}
		/// <summary>
		/// FinishCommand runs the finish handlers synchronously, then cancels the event unless
		/// CanComplete was set to true meanwhile; CanComplete starts false, so without that step
		/// the event is cancelled.
		/// </summary>
		[Command(true, UseCommandManager = false, Name = "FinishCommand")]
		protected void FinishCore(CancelEventArgs e) {
			Finish();
			e.Cancel = !CanComplete;
		}
		/// <summary>
		/// Paired with FinishCore by name as the command's CanExecute, it mirrors the flag set by
		/// EnableFinish.
		/// </summary>
		protected bool CanFinishCore(CancelEventArgs e) {
			return CanFinish();
		}
		/// <summary>
		/// No command is generated for Finish; it is reached through FinishCommand.
		/// </summary>
		[Command(false)]
		public void Finish() {
			finish.Do(x => x.Invoke(this, EventArgs.Empty));
		}
		public bool CanFinish() {
			return canFinish;
		}
		[Command(UseCommandManager = false)]
		public void Next() {
			next.Do(x => x.Invoke(this, EventArgs.Empty));
		}
		public bool CanNext() {
			return canNext;
		}
		[Command(UseCommandManager = false)]
		public void Previous() {
			previous.Do(x => x.Invoke(this, EventArgs.Empty));
		}

		public bool CanPrevious() {
			return canPrevious;
		}

		void IWizardView.SetPageContent(object content) {
			CurrentPage = content;
		}

		void IWizardView.ShowError(string error) {
		}
		internal bool CanComplete;
	}
}

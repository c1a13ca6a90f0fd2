/*
 * Hosts the main fragment after login and, on wide layouts, swaps the right-hand pane between a
 * placeholder, a new-transaction list and a process list. _fragmentName records which right-pane
 * fragment is current, so each swap removes it in the same transaction that adds the next. Process
 * and new-transaction choices load data through the shared WorkflowBase view models and then open
 * another activity; failures go to a managed error dialog built from
 * GlobalHelper._lastErrorMessage. A settings result restarts the activity through reload.
 */
using System;
using Android.App;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Content;
using Android.Widget;
using WFAndroidMobile.Fragments;
using Xamarin.Essentials;
using WFAndroidMobile.Helpers;
using WFCoreLib;
using WFCoreLib.DataModels.Workflow;
using Android;
using WFCoreLib.DataModels.Generic;
using WFAndroidMobile.Adapters;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace WFAndroidMobile.Activities
{
	[Activity(Label = "@string/ApplicationName", MainLauncher = false, Icon = "@drawable/ic_logo_eworkflow_small")]
	public class MainActivity : FragmentActivity
	{
		/// <summary>
		/// Starts as the placeholder because OnCreate adds one in split mode; the Load methods keep
		/// this name in step with the fragment actually in layoutRight.
		/// </summary>
		string _fragmentName = "PlaceHolderFragment";

		/// <summary>
		/// Request code matched in OnActivityResult to trigger reload.
		/// </summary>
		const int ResultSettings = 500;

		FormFactor _formFactor;
		FormSDK _formSDK;

		public bool _isSplitScreen;
		
		MainFragment _frgMain;
		PlaceHolderFragment _frgPlaceHolder;
		TransactionNewSelectFragment _frgTrxNewList;
		ProcessFragment _frgInboxList;

		public void LoadInboxListFragment()
		{
			FragmentTransaction fragTransaction = SupportFragmentManager.BeginTransaction();

			// Removes whichever fragment is current, even another ProcessFragment, so the pane
			// always ends up holding one new instance.
			switch (_fragmentName)
			{
				case "PlaceHolderFragment":
					fragTransaction.Remove(_frgPlaceHolder);
					_frgPlaceHolder = null;
					break;
				case "TransactionNewSelectFragment":
					fragTransaction.Remove(_frgTrxNewList);
					_frgTrxNewList = null;
					break;
				case "ProcessFragment":
					fragTransaction.Remove(_frgInboxList);
					_frgInboxList = null;
					break;
			}

			_frgInboxList = new ProcessFragment();
			_fragmentName = "ProcessFragment";

			fragTransaction.Add(Resource.Id.layoutRight, _frgInboxList);
			fragTransaction.Commit();
		}

		public async void OnLoadProcessDetails(long processId, string processName, long documentCount)
		{
			try
			{
				GlobalHelper.ShowProgressDialog(this);

				// Stored in shared GlobalHelper fields before loading, so they are set even if the
				// load fails.
				GlobalHelper._currentProcessID = processId;
				GlobalHelper._currentProcessName = processName;
				GlobalHelper._currentInboxCount = documentCount;

				brivoNorUserCredentials usercreds = WorkflowBase.ViewModel_UserProfile.UserCredentials;

				// Awaited so that the document headers are loaded before InboxActivity starts.
				await WorkflowBase.ViewModel_WFDocumentHeaders.LoadData(usercreds, processId.ToString());

				//call inbox activity
				StartActivity(typeof(InboxActivity));
			}
			catch (Exception ex)
			{
				GlobalHelper.HideProgressDialog();

				GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + ": " + ex.Message;
				if (ex.InnerException != null)
				{
					GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + " InnerEx: " + ex.InnerException.Message;
				}

				ShowDialog(GlobalHelper._error_Dialog);
			}

			// Runs after both the success path and the catch, so the progress dialog is hidden
			// either way.
			GlobalHelper.HideProgressDialog();
		}

		public void LoadNewListFragment()
		{
			FragmentTransaction fragTransaction = SupportFragmentManager.BeginTransaction();

			switch (_fragmentName)
			{
				case "PlaceHolderFragment":
					fragTransaction.Remove(_frgPlaceHolder);
					_frgPlaceHolder = null;
					break;
				case "TransactionNewSelectFragment":
					fragTransaction.Remove(_frgTrxNewList);
					_frgTrxNewList = null;
					break;
				case "ProcessFragment":
					fragTransaction.Remove(_frgInboxList);
					_frgInboxList = null;
					break;
			}

			_frgTrxNewList = new TransactionNewSelectFragment();
			_fragmentName = "TransactionNewSelectFragment";

			fragTransaction.Add(Resource.Id.layoutRight, _frgTrxNewList);
			fragTransaction.Commit();
		}

		public async void ShowNewTrx(brivoNorNewTransactionType TransactionProcessItem, int childPosition)
		{
			try
			{
				GlobalHelper.ShowProgressDialog(this);

				brivoNorUserCredentials userCredentials = WorkflowBase.CurrentUserCredentials;

				// childPosition picks one role from ListOfRoles, and the same role is passed to
				// LoadTrx below; for example, position 1 of roles [A, B] uses role B.
				brivoNorTransaction transaction = await WorkflowBase.ViewModel_WFTransaction.CreateTransaction(userCredentials, TransactionProcessItem.ProcessID.ToString(),
					TransactionProcessItem.ActivityID.ToString(), TransactionProcessItem.ListOfRoles[childPosition],
					TransactionProcessItem.FormID.ToString());

				string ret = TrxHelper.LoadTrx(TransactionProcessItem.ProcessID, TransactionProcessItem.ActivityID, TransactionProcessItem.FormID, TransactionProcessItem.ListOfRoles[childPosition], transaction);

				// LoadTrx reports failure as non-empty text; text made only of spaces counts as
				// success after Trim.
				if (ret.Trim() != "")
				{
					throw new Exception("New transaction could not be loaded.");
				}

				// Split screen opens the selection activity; single-pane mode opens the
				// transaction activity directly.
				if (_isSplitScreen)
				{
					StartActivity(typeof(TransactionNewSelectActivity));
				}
				else
				{
					StartActivity(typeof(TransactionNewActivity));
				}

			}
			catch (Exception ex)
			{
				GlobalHelper.HideProgressDialog();

				GlobalHelper._lastErrorMessage = ex.Message;

				if (ex.InnerException != null)
				{
					GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + " InnerEx: " + ex.InnerException.Message;
				}

				ShowDialog(GlobalHelper._error_Dialog);
			}

			GlobalHelper.HideProgressDialog();
		}



		#region Override F&S

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			Platform.Init(this, bundle);


			GlobalThemeHelper.SetTheme(this, this);


			SetContentView(Resource.Layout.LoginFragment);

			_formFactor = GlobalHelper.GetFormFactor(this);
			_formSDK = GlobalHelper.GetSDK();

			
			//if the right frame is not on screen, then we are in small screen mode
			_frgMain = new MainFragment();

			FragmentTransaction fragTransaction = SupportFragmentManager.BeginTransaction();

			// Same pane test as the login screen: when layoutRight is missing the activity runs
			// single-pane with no placeholder.
			if (FindViewById<RelativeLayout>(Resource.Id.layoutRight) == null)
			{
				fragTransaction.Add(Resource.Id.layoutLeft, _frgMain);
				fragTransaction.Commit();
				_isSplitScreen = false;
			}
			else
			{
				_isSplitScreen = true;

				_frgPlaceHolder = new PlaceHolderFragment();

				//Load placeholder
				fragTransaction.Add(Resource.Id.layoutLeft, _frgMain);
				fragTransaction.Add(Resource.Id.layoutRight, _frgPlaceHolder);
				fragTransaction.Commit();
			}
		}

        protected override Dialog OnCreateDialog(int id)
		{
			Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);

			switch (id)
			{
				// Only the error dialog is built here; other ids fall through to the base
				// implementation.
				case GlobalHelper._error_Dialog:
					return alert.SetTitle(Resource.String.error)
						.SetMessage(GlobalHelper._lastErrorMessage)
						.SetCancelable(false)
						.SetNeutralButton(Resource.String.OK, ReturnToPrevScreen)
						.Create();
			}

			return base.OnCreateDialog(id);
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{

			base.OnActivityResult(requestCode, resultCode, data);

			if (requestCode == ResultSettings)
			{
				reload();
			}

		}

		public void reload()
		{
			// Restarts with the same intent and no animation, so OnCreate runs again with new
			// fragments.
			Intent intent = this.Intent;
			this.OverridePendingTransition(0, 0);
			intent.AddFlags(ActivityFlags.NoAnimation);
			this.Finish();

			this.OverridePendingTransition(0, 0);
			this.StartActivity(intent);
		}
		#endregion

		#region Events Selected Dialogs
		void ReturnToPrevScreen(object sender, System.EventArgs e)
		{
			// Removing the dialog makes the next ShowDialog rebuild it with whatever message is
			// current; the activity itself stays open.
			RemoveDialog(GlobalHelper._error_Dialog);
			GlobalHelper._lastErrorMessage = "";
		}

		#endregion

		
	}
}

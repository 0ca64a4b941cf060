/*
 * Dialog fragment that shows a policy page in a WebView with accept and cancel buttons. The page
 * address depends on the device's info value: a non-empty value selects an enterprise-specific
 * address built from it, otherwise a default path under WebConnectionBase.CLOUDTIME is used. Each
 * button dismisses the dialog and then raises mOnTermsUserResponse with 1 for accept or 0 for
 * cancel.
 */
using AndroidX.Fragment.App;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using System;
using FalconMobile.webConnection;
using Model;

namespace FalconAndroid
{
	public class OnUserResponseTermsEventArgs : EventArgs
	{
		/// <summary>
		/// 1 means the user accepted and 0 means the user cancelled.
		/// </summary>
		public int mResponse { get; set; }
		public OnUserResponseTermsEventArgs(int response)
		{
			mResponse = response;
		}
	}

	public class TermsAndConditions : DialogFragment
	{
		#region EventHandler Interface
		/// <summary>
		/// Subscribers are called after Dismiss, from each button's click handler.
		/// </summary>
		public event EventHandler<OnUserResponseTermsEventArgs> mOnTermsUserResponse;
		#endregion
		private Button mBtnAcceptButton;
		private Button mBtnCancelButton;
		private WebView mPolicyText;
		private Device device;


		/// <summary>
		/// The fragment keeps the device passed to this constructor.
		/// </summary>
		public TermsAndConditions(Device device)
		{
			this.device = device;
		}

		/// <summary>
		/// Used when Android restores the fragment, for example after a rotation; the device is
		/// read again from the database once it is open.
		/// </summary>
		public TermsAndConditions() : this(MainDbModel.databaseManager?.GetFirstDevice())
		{
		}
		
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			FalconFacade.Instance.CloudLogEvent("Terms And Conditions", null);
			var tcView = inflater.Inflate(Resource.Layout.TermsAndConditionsView, container, false);

			mBtnAcceptButton = tcView.FindViewById<Button>(Resource.Id.btn_accept);
			mBtnCancelButton = tcView.FindViewById<Button>(Resource.Id.btn_cancel);
			mPolicyText = tcView.FindViewById<WebView>(Resource.Id.policy_text);

			string url = null;
			// device must be set by this point; its info value is used both as the host prefix and
			// as the enterprise query value.
			if (device.info != null && device.info.Length > 0)
			{
				url = "https://" + device.info + ".timeportal.example/login/policy.php?enterprise=" + device.info;
			}
			else
			{
				url = WebConnectionBase.CLOUDTIME + "/login/policy.php";
			}
			mPolicyText.LoadUrl(url);
			mBtnAcceptButton.Click += (sender, e) => 
				{
					// The dialog is closed before the response is raised, so handlers run with the
					// dialog already dismissed.
					Dismiss();
					var responseMsg = new OnUserResponseTermsEventArgs(1);
					mOnTermsUserResponse(this, responseMsg);
				};
			mBtnCancelButton.Click += (sender, e) => 
			{
				Dismiss();
				var responseMsg = new OnUserResponseTermsEventArgs(0);
				mOnTermsUserResponse(this, responseMsg);
			};

			return tcView;
		}
	}
}

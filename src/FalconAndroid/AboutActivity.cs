/*
 * Shows the app version and the configured web address on the about screen, and turns three text
 * views into links. One opens an email composer to support, one opens the help page in a browser,
 * and one opens the web address the facade reported when the screen was created.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Widget;

namespace FalconAndroid
{
	[Activity(Label = "AboutActivity")]
	public class AboutActivity : Activity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.AboutLayout);
			TextView myVersion = FindViewById<TextView>(Resource.Id.version);
			TextView soporte = FindViewById<TextView>(Resource.Id.soporte);
			TextView help = FindViewById<TextView>(Resource.Id.help);
			TextView falconcloud = FindViewById<TextView>(Resource.Id.falconcloud);

			var urlWeb = FalconFacade.Instance.getUrlWeb();
			falconcloud.Text = urlWeb;

			// The version name is read from the installed package's metadata, not from a constant
			// in code.
			PackageInfo pInfo = PackageManager.GetPackageInfo(PackageName, PackageInfoFlags.Activities);

			myVersion.Text = pInfo.VersionName;

			soporte.Click += delegate
			{
				try
				{
					// Any exception from launching the mail intent, such as no app handling
					// mailto, is swallowed, so the tap does nothing.
					Intent emailIntent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("mailto:support@helpdesk.example"));
					StartActivity(emailIntent);

				}catch(System.Exception)
				{

				}
			};

			help.Click += delegate
			{
				Intent intent = new Intent();
				intent.SetAction(Intent.ActionView);
				intent.AddCategory(Intent.CategoryBrowsable);
				intent.SetData(Uri.Parse("https://www.helpdesk.example/soporte/"));
				StartActivity(intent);
			};

			falconcloud.Click += delegate
			{

				Intent intent = new Intent();
				intent.SetAction(Intent.ActionView);
				intent.AddCategory(Intent.CategoryBrowsable);
				// The link target is the text view's current text, which holds the URL set from
				// getUrlWeb above.
				intent.SetData(Uri.Parse(falconcloud.Text));
				StartActivity(intent);
			};


		}
	}
}

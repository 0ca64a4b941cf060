/*
 * Builds each row of an Android list of employees, with a summary row at position 0 that shows the
 * page and how many people are already sent. Each employee row has a photo button, a verify button
 * and an optional password field. The photo button takes a front-camera picture, stores it on the
 * person and refreshes the list. The verify button opens EmployActivity in verify mode. The
 * password field runs verification through FalconFacade on each text change, but only when a GPS
 * camera device was set and GpsStatus last reported it enabled.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using FalconApplication;
using Model;
using NLog;
using Plugin.Media;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace FalconAndroid
{
    public class EmployItemListAdapter : BaseAdapter<Person>
    {
        private Activity context;
        private IList<Person> employs = new List<Person>();
        private int page;
        private int pageCount;
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Read when a password change fires, not when the row is built, so a later call to
        /// GpsStatus affects rows already on screen.
        /// </summary>
        private bool gpsStatus;
        private IGPSCameraDevice gpsCamera;
        /// <summary>
        /// Passed through to FalconFacade.VerifySaveAndSendAsync when a password is entered.
        /// </summary>
        private IFFCallBack callback;
        public EmployItemListAdapter(Activity context, IList<Person> employs, 
            int page, int pageCount, IFFCallBack callback, IGPSCameraDevice gpsCamera)
        {
            this.context = context;
            this.employs = employs;
            // Adds the summary-row placeholder to the caller's list as well, since the list is
            // kept by reference.
            this.employs.Insert(0, new Person());
            this.page = page;
            this.pageCount = pageCount;
            this.callback = callback;
            this.gpsCamera = gpsCamera;
        }
        public override Person this[int position]
        {
            get { return employs[position]; }
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override int Count
        {
            get { return employs.Count; }
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Person item = employs[position];
            // convertView is ignored and a fresh view is inflated each time, so the Click and
            // TextChanged handlers added below are attached only once per view.
            View view = context.LayoutInflater.Inflate(Resource.Layout.listview_item_certificate, null);            

            if (item.ID > 0)
                GetDataFromPerson(item, view);
            else
                GetDataResume(view);            
            return view;
        }
        /// <summary>
        /// The stored device decides whether a password row gets its handler, and that check runs
        /// only when a row is built. The new device therefore reaches only rows built after this
        /// call, for example after NotifyDataSetChanged.
        /// </summary>
        public void GpsStatus(bool enabled, IGPSCameraDevice gpsCamera)
        {
            gpsStatus = enabled;
            this.gpsCamera = gpsCamera;
        }

        private void GetDataResume(View view)
        {
            int peopleCount = MainDbModel.databaseManager.GetCount<Person>();
            if (peopleCount < 0)
                peopleCount = 0;
            // Counts people whose processed flag is not "T", so peopleLabor below is the number
            // already sent: 12 people with 5 unsent show "Empl 7/12".
            int processedPeople = MainDbModel.databaseManager.GetCount<Person>(x => x.processed != "T");
            if (processedPeople < 0)
                processedPeople = 0;
            int peopleLabor = peopleCount - processedPeople;
            if (peopleLabor < 0)
                peopleLabor= 0;
            string txt = "";
            txt = txt + "Pag " + (page + 1) + "/" + pageCount;
            txt = txt + " Empl " + peopleLabor + "/" + peopleCount;
            view.FindViewById<TextView>(Resource.Id.txtLVName).Text = txt;
            view.FindViewById<TextView>(Resource.Id.txtLVName).SetTextColor(Color.Rgb(38, 68, 201));
            // Invisible rather than Gone, so the summary row keeps the same layout spacing as an
            // employee row.
            view.FindViewById<ImageButton>(Resource.Id.imgLVUser).Visibility = ViewStates.Invisible;
            view.FindViewById<ImageButton>(Resource.Id.imgLVOk).Visibility = ViewStates.Invisible;
            EditText txtEMPasswordLV = view.FindViewById<EditText>(Resource.Id.txtEMPasswordLV);
            if (txtEMPasswordLV != null)
                txtEMPasswordLV.Visibility = ViewStates.Invisible;
        }

        private void GetDataFromPerson(Person item, View view)
        {
            view.FindViewById<TextView>(Resource.Id.txtLVName).Text = item.name +" "+item.last_name;
            view.FindViewById<TextView>(Resource.Id.txtLVIdNum).Text = item.identification;
            view.FindViewById<TextView>(Resource.Id.txtLVName).SetTextColor(Color.Black);
            view.FindViewById<TextView>(Resource.Id.txtLVName).SetPadding(10, 0, 20, 0);
            view.FindViewById<TextView>(Resource.Id.txtLVName).SetBackgroundResource(Resource.Drawable.BGLabel1);   

            ImageButton imgBT = view.FindViewById<ImageButton>(Resource.Id.imgLVUser);
            // The person ID is stored on the button itself, and the handler reads it back from
            // sender instead of capturing item.
            imgBT.SetTag(Resource.Id.imgLVUser, item.ID);
            // Async handler: the person is read from the database when the button is clicked, then
            // saved again once the photo returns.
            imgBT.Click += async (sender, e) =>
            {
                int id = (int)((ImageButton)sender).GetTag(Resource.Id.imgLVUser);
                Person person = MainDbModel.databaseManager.GetPerson(id);
                Msg.Send(context, "Enroll name=" + person.name, ToastLength.Long);
                string base64 = await TakePicture();
                if (base64 != null)
                {
                    person.profile_picture = base64;
                    // Setting processed to "F" marks the person as changed, so the summary row
                    // counts them as unsent again.
                    person.processed = "F";
                    person.update_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    MainDbModel.databaseManager.UpdatePerson(person);
                    // The handler may resume off the UI thread after the await, so the list
                    // refresh is posted back to it to rebuild the rows with the new photo.
                    context.RunOnUiThread(() => { NotifyDataSetChanged(); });
                }
            };
            try
            {
                // A value starting with "http" is downloaded as an image; otherwise it is decoded
                // as base64 only when longer than Person.MIN_BASE64_PIC_LENGTH. Shorter values
                // leave the button without an image.
                if (item.profile_picture != null)
                    if (item.profile_picture.StartsWith("http"))
                    {
                        Bitmap bitmap = AndroidCommon.GetImageBitmapFromUrl(item.profile_picture);
                        imgBT.SetImageBitmap(bitmap);
                    }
                    else if (item.profile_picture.Length > Person.MIN_BASE64_PIC_LENGTH)
                    {
                        Bitmap bitmap = AndroidCommon.Base64ToBitmap(item.profile_picture);
                        imgBT.SetImageBitmap(bitmap);
                    }
            }
            catch (Exception e)
            {
                // A failed download or decode is logged both to the cloud and locally, with the
                // picture value under "Category", and the row is still shown without a photo.
                Dictionary<string, string> logContent = new Dictionary<string, string>();
                logContent.Add("Category", item.profile_picture);
                FalconFacade.Instance.CloudLogError(e, logContent, true, true);
                FalconFacade.Instance.logError(e.Message, logger);
            }

            ImageButton enrollBT = view.FindViewById<ImageButton>(Resource.Id.imgLVOk);
            enrollBT.SetTag(Resource.Id.imgLVOk, item.ID);
            // Opens EmployActivity for this person with OP_VERIFY as the operation.
            enrollBT.Click += (sender, e) =>
            {
                int id = (int)((ImageButton)sender).GetTag(Resource.Id.imgLVOk);
                Person person = MainDbModel.databaseManager.GetPerson(id);
                Msg.Send(context, "Verificando proveedor de localización", ToastLength.Long, logger);
                Intent intent = new Intent(context, typeof(EmployActivity));
                FalconFacade.Instance.log("posicion elegida = " + id, logger);
                intent.PutExtra("EmployID", id);
                intent.PutExtra("Operation", EConstants.OP_VERIFY);
                context.StartActivity(intent);
            };
            EditText etPasswordLV = view.FindViewById<EditText>(Resource.Id.txtEMPasswordLV);
            // The password field starts as Gone; this adapter never makes it visible again.
            if (etPasswordLV != null)
                etPasswordLV.Visibility = ViewStates.Gone;
            // Without a GPS camera device, no handler is attached, so typing does nothing.
            if (etPasswordLV != null && gpsCamera != null)
            {
                etPasswordLV.SetTag(Resource.Id.txtEMPasswordLV, item.ID);
                // Fires on every change, so each keystroke starts a verification with the text
                // typed so far.
                etPasswordLV.TextChanged += async (sender, e) =>
                {
                    // When GPS is off, a message is shown and nothing is verified.
                    if (!gpsStatus)
                    {
                        Msg.Send(context, context.GetString(Resource.String.gps_device_verify), ToastLength.Long, logger);
                        return;
                    }
                    int id = (int)((EditText)sender).GetTag(Resource.Id.txtEMPasswordLV);
                    Person person = MainDbModel.databaseManager.GetPerson(id);
                    await FalconFacade.Instance.VerifySaveAndSendAsync(person, etPasswordLV.Text, callback, gpsCamera);
                };
            }
            // When face enrollment is off, the photo button is removed from the row, and its click
            // handler cannot fire.
            if (!FalconFacade.Instance.isEnrollFaceEnabled())
            {
                imgBT.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Returns the photo as a base64 string, or null when no camera or photo capture is
        /// available or no photo comes back.
        /// </summary>
        private async Task<string> TakePicture()
        {
            FalconFacade.Instance.log(this.context.PackageName + " EmplItListAd TakePicture", logger);
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                Msg.Send(context, context.GetString(Resource.String.no_camera_avaiable), ToastLength.Long, logger);
            }
            else
            {
                // Front camera; the photo is limited to 600 pixels on its longer side and may be
                // cropped and rotated.
                var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    AllowCropping = true,
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 600,
                    RotateImage = true,
                });

                // A null file, such as when the user cancels, falls through to return null, so the
                // caller leaves the person unchanged.
                if (file != null)
                {
                    string base64 = AndroidCommon.ImageToBase64(file.GetStream());
                    FalconFacade.Instance.CloudLogEvent("EmployeePhoto", null);
                    return base64;
                }
            }
            return null;
        }
    }
}

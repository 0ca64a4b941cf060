/*
 * Builds each row of an Android list of attendance records, with a summary row at the top that
 * shows page position and progress counts from the local database. The constructor puts a blank
 * entry at position 0 of the list it is given. GetView sends that entry, and any other record
 * whose ID is not positive, to GetDataResume. Real records go to GetDataFromAtt, which shows the
 * time, photo, sent status and, unless Personal is set, the person's name.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Model;
using System.Collections.Generic;

namespace FalconAndroid
{
    public class AttendanceItemListAdapter : BaseAdapter<Attendance>
    {
        private Activity context;
        /// <summary>
        /// The list passed to the constructor is kept by reference, so the placeholder inserted
        /// below is added to the caller's list too.
        /// </summary>
        private IList<Attendance> attendances = new List<Attendance>();
        public bool Personal { get; }
        /// <summary>
        /// Zero-based page index; it is shown one higher in the summary row.
        /// </summary>
        private int page;
        private int pageCount;
        public AttendanceItemListAdapter(Activity context, IList<Attendance> attendances, bool Personal, int page, int pageCount)
        {
            this.Personal = Personal;
            this.context = context;
            this.attendances = attendances;
            // This placeholder is the summary row, so Count is one more than the number of records
            // passed in.
            this.attendances.Insert(0, new Attendance());
            this.page = page;
            this.pageCount = pageCount;
        }
        public override Attendance this[int position]
        {
            get { return attendances[position]; }
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override int Count
        {
            get { return attendances.Count; }
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            // Views that scroll off screen come back through convertView, so every field set for
            // one record must be overwritten for the next.
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.listview_item_attendance, null);
            Attendance item = attendances[position];
            // A new Attendance counts as a real record only if its ID is positive; otherwise it
            // renders as the summary.
            if (item.ID > 0)
                GetDataFromAtt(item, view);
            else
                GetDataResume(view);
            // The hours label gets the same padding and background on both row kinds.
            view.FindViewById<TextView>(Resource.Id.txtLVHours).SetPadding(10, 0, 20, 0);
            view.FindViewById<TextView>(Resource.Id.txtLVHours).SetBackgroundResource(Resource.Drawable.BGLabel1);
            return view;
        }
        private void GetDataResume(View view)
        {
            int peopleCount = MainDbModel.databaseManager.GetCount<Person>();
            if (peopleCount < 0)
                peopleCount = 0;
            // Despite its name, this counts people whose processed flag is not "T", meaning those
            // still unsent.
            int processedPeople = MainDbModel.databaseManager.GetCount<Person>(x => x.processed != "T");
            if (processedPeople < 0)
                processedPeople = 0;            
            // People already sent: with 10 people and 3 unsent this gives 7, shown as "Empl 7/10".
            int peopleLabor = peopleCount - processedPeople;
            if (peopleLabor < 0)
                peopleLabor = 0;

            int attCount = MainDbModel.databaseManager.GetCount<Attendance>();
            // Unlike the person counts, these are not clamped at zero, so a negative count from
            // GetCount would show as it is.
            int attLabor = attCount - MainDbModel.databaseManager.GetCount<Attendance>(x => x.processed != "T");            
            string txt = "";
            // With page 0 of 3 this starts the text with "Pag 1/3".
            txt = txt + "Pag " + (page+1) + "/" + pageCount;
            txt = txt + " Marc " + attLabor + "/" + attCount;
            txt = txt + " Empl " + peopleLabor + "/" + peopleCount;
            view.FindViewById<TextView>(Resource.Id.txtLVHours).Text = txt;
            view.FindViewById<TextView>(Resource.Id.txtLVHours).SetTextColor(Color.Rgb(38, 68, 201));
            // A reused view may have shown a record, so its photo, status icon and name are cleared.
            view.FindViewById<ImageView>(Resource.Id.imgLVUser).SetImageBitmap(null);
            view.FindViewById<ImageView>(Resource.Id.imgLVOk).SetImageBitmap(null);
            view.FindViewById<TextView>(Resource.Id.txtLVName).Text = "";
        }
        private void GetDataFromAtt(Attendance item, View view)
        {
            view.FindViewById<TextView>(Resource.Id.txtLVHours).SetTextColor(Color.Black);
            view.FindViewById<TextView>(Resource.Id.txtLVHours).SetTypeface(Typeface.Monospace, TypefaceStyle.BoldItalic);
            view.FindViewById<TextView>(Resource.Id.txtLVHours).Text = item.time;
            // A reused view may still show the photo of an earlier record, so it is cleared first.
            view.FindViewById<ImageView>(Resource.Id.imgLVUser).SetImageBitmap(null);
            // Strings of 100 characters or fewer are not decoded, so the photo stays cleared.
            if (item.photo != null)
                if (item.photo.Length > 100)
                {
                    Bitmap bitmap = AndroidCommon.Base64ToBitmap(item.photo);
                    view.FindViewById<ImageView>(Resource.Id.imgLVUser).SetImageBitmap(bitmap);
                }
            // Only "T" shows the sent icon; any other value, including null, shows the to-process
            // icon.
            if(item.processed=="T")
                view.FindViewById<ImageView>(Resource.Id.imgLVOk).SetImageResource(Resource.Drawable.enviado);
            else
                view.FindViewById<ImageView>(Resource.Id.imgLVOk).SetImageResource(Resource.Drawable.procesar);
            // In personal mode the name is not looked up; if the person is not found, the name
            // text is left as it was.
            if (!Personal)
            {
                Person person = MainDbModel.databaseManager.GetPerson(item.person_id);
                if (person != null)
                {
                    string txt = " " + person.name + "\n" + person.last_name;
                    view.FindViewById<TextView>(Resource.Id.txtLVName).Text = txt;
                }
            }
        }
    }
}

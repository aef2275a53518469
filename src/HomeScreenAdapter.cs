using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace TextVoiceG
{
    /// <summary>
    /// Shows each saved conversion with its text and character count, in the order of the list it
    /// is given.
    /// </summary>
    public class HomeScreenAdapter : BaseAdapter<TableItem>
    {
        List<TableItem> items;
        Activity context;

        public HomeScreenAdapter(Activity context, List<TableItem> items)
        {
            this.context = context;
            this.items = items;
        }

        public override TableItem this[int position] => items[position];

        public override int Count => items.Count;

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];
            // A recycled row is reused, so only its texts and image change.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.list_item_conversion, null);
            view.FindViewById<TextView>(Resource.Id.tvItemText).Text = item.SubHeading;
            view.FindViewById<TextView>(Resource.Id.tvItemCharCount).Text = item.CharacterCount + " characters";
            view.FindViewById<ImageView>(Resource.Id.imgItem).SetImageResource(item.ImageResourceId);
            return view;
        }
    }
}

using Xamarin.Forms;

namespace ZalviRen.VLP.Controls
{
    /// <summary>
    /// Keeps an entry's text at most MaxLength characters by cutting off what is typed beyond.
    /// </summary>
    public class EntryMaxLengthBehavior : Behavior<Entry>
    {
        public int MaxLength { get; set; }

        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            entry.TextChanged += onTextChanged;
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= onTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void onTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            if (entry.Text?.Length > MaxLength)
            {
                entry.Text = entry.Text.Substring(0, MaxLength);
            }
        }
    }
}

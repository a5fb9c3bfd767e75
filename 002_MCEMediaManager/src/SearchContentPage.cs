/*
 * Page model for a search box: every assignment to SearchText, even of the unchanged value, raises
 * SearchTextChanged with this page as sender and then a SearchText property change.
 */
using System;

namespace MCEMediaManager
{
    public class SearchContentPage : ContentPage
    {
        private string _SearchText = "";

        public string SearchText
        {
            get
            {
                return _SearchText;
            }
            set
            {
                _SearchText = value;
                // Raised before the property change, so a search handler sees the new text already
                // stored.
                OnSearchTextChanged(this, EventArgs.Empty);
                FirePropertyChanged("SearchText");
            }
        }

        public event EventHandler SearchTextChanged;

        public virtual void OnSearchTextChanged(object sender, EventArgs args)
        {
            if (null != SearchTextChanged)
                SearchTextChanged(this, args);
        }
    }
}

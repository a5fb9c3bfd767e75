/*
 * Page model that holds a Choice of filters and re-raises its ChosenChanged as
 * ActiveFilterChanged, always sending this page as the sender, so a handler can cast the sender
 * back to the page. Replacing the Choice unhooks the old one, hooks the new one and raises the
 * event once straight away, which lets listeners fill Content for the current selection.
 */
using System;
using Microsoft.MediaCenter.UI;

namespace MCEMediaManager
{
    public class FilteredContentPage : ContentPage
    {
        private Choice filters;
        public virtual Choice Filters
        {
            get
            {
                return filters;
            }
            set
            {
                if (filters != value)
                {
                    if (filters != null)
                    {
                        // Disconnect event from previous Filter
                        filters.ChosenChanged -= new EventHandler(OnActiveFilterChanged);
                    }
                    filters = value;
                    if (filters != null)
                    {
                        // Attach to new Filters and set current selection
                        filters.ChosenChanged += new EventHandler(OnActiveFilterChanged);
                    }

                    // This ensures that content defaults to All.
                    OnActiveFilterChanged(filters, EventArgs.Empty);

                    // Notify user interface.
                    FirePropertyChanged("Filters");
                }
            }
        }

        public event EventHandler ActiveFilterChanged;

        protected virtual void OnActiveFilterChanged(object sender, EventArgs args)
        {
            if (null != ActiveFilterChanged)
            {
                ActiveFilterChanged(this, EventArgs.Empty);
            }
        }
    }
}

using System;
using System.Collections;
using Microsoft.MediaCenter.UI;

namespace MCEMediaManager
{
    public class CustomChoice : Choice
    {
        public CustomChoice()
		{
			PropertyChanged += new PropertyChangedEventHandler(CustomChoice_PropertyChanged);
		}

		// Replace Options so we substitute an empty collection for null.  This ensures we
		// can always display the current chosen item.
		public new IList Options
		{
			// A null list reads as a new empty list each time, so items added to it are lost.
			get
			{
				if (base.Options == null)
				{
					return new ArrayListDataSet();
				}
				return base.Options;
			}
			set
			{
				if (value == null || value.Count == 0)
				{
					base.Options = null;
					// Only raises "Count"; the setter ignores the value given.
					Count = 0;
				}
				else
					base.Options = value;
			}
		}

		// Override to disable automatic validation since we may intentionally set
		// the option list & selection to null.
		protected override void ValidateOptionList(IList potentialOptions)
		{
		}

		private void CustomChoice_PropertyChanged(IPropertyObject sender, String property)
		{
			// Keeps a bound Count in step whenever Options changes.
			if (property == "Options")
			{
				FirePropertyChanged("Count");
			}
		}

		public int Count
		{
			get
			{
                if (Options != null)
                    return Options.Count;

                return 0;
			}
			set
			{
				FirePropertyChanged("Count");
			}
		}
    }
}

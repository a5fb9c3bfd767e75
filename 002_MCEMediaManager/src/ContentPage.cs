/*
 * Page model whose Content list is created empty on first read; assigning a different list raises
 * a Content change, and reassigning the same reference does nothing.
 */
using System.Collections;
using Microsoft.MediaCenter.UI;

namespace MCEMediaManager
{
    public class ContentPage : ModelItem
    {
        private IList content;
        public IList Content
        {
            get
            {
                if (content == null)
                    content = new ArrayListDataSet();
                return content;
            }
            set
            {
                if (content == value)
                    return;
                content = value;
                FirePropertyChanged("Content");
            }
        }
    }
}

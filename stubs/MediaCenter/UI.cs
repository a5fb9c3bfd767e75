// Stand-in for Windows Media Center's UI model (Microsoft.MediaCenter.UI), which can't be had and
// is not rebuilt: only the members that the add-in calls, doing what it relies on.
using System;
using System.Collections;

namespace Microsoft.MediaCenter.UI
{
    public delegate void PropertyChangedEventHandler(IPropertyObject sender, string property);

    public interface IPropertyObject
    {
        event PropertyChangedEventHandler PropertyChanged;
    }

    public interface IModelItemOwner
    {
    }

    public class ModelItem : IPropertyObject, IModelItemOwner, IDisposable
    {
        private string m_Description;

        public ModelItem()
        {
        }
        /// <summary>
        /// The owner is ignored here. In Media Center the owner takes charge of the item and
        /// disposes it when the owner itself is disposed.
        /// </summary>
        public ModelItem(IModelItemOwner owner, string description)
        {
            m_Description = description;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                m_Description = value;
                FirePropertyChanged("Description");
            }
        }

        protected void FirePropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, property);
        }

        public void Dispose()
        {
            Dispose(true);
        }
        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// A list that a page binds to.
    /// </summary>
    public class ArrayListDataSet : ArrayList
    {
        public ArrayListDataSet()
        {
        }
        /// <summary>
        /// The owner is ignored, and as a plain ArrayList this list raises no change notice when
        /// items are added or removed, unlike Media Center's ArrayListDataSet.
        /// </summary>
        public ArrayListDataSet(IModelItemOwner owner)
        {
        }
    }

    /// <summary>
    /// A list of options and the one chosen among them.
    /// </summary>
    public class Choice : ModelItem
    {
        private IList m_Options;
        private object m_Chosen;

        public Choice()
        {
        }
        public Choice(IModelItemOwner owner, string description, IList options)
            : base(owner, description)
        {
            Options = options;
        }

        public event EventHandler ChosenChanged;

        public IList Options
        {
            get
            {
                return m_Options;
            }
            set
            {
                ValidateOptionList(value);
                m_Options = value;
                FirePropertyChanged("Options");
            }
        }

        public object Chosen
        {
            get
            {
                return m_Chosen;
            }
            set
            {
                if (object.Equals(m_Chosen, value))
                    return;
                m_Chosen = value;
                FirePropertyChanged("Chosen");
                if (ChosenChanged != null)
                    ChosenChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Refuses a null or empty list.
        /// </summary>
        protected virtual void ValidateOptionList(IList potentialOptions)
        {
            if (potentialOptions == null || potentialOptions.Count == 0)
                throw new ArgumentException("A Choice needs at least one option.", "potentialOptions");
        }
    }
}

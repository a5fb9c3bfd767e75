/*
 * Extends BindingList so bound controls such as grids can sort it by a column and search it by a
 * property's text. Sorting reorders the wrapped List in place through a PropertyComparer. It also
 * remembers the property and direction so that ForcedSort can apply them again. Searching walks
 * the same list and matches each value's string form according to SearchMode and SearchComparison,
 * which must be set before the search runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
namespace WinTestBinding
{
    public enum StringSearchMode : int
    {
        Exact, StartsWith, EndsWith, Contains
    }

    public class SearchableSortableBindingList<T> : BindingList<T>
    {
        /// <summary>
        /// Sort state read back by the IsSortedCore, SortDirectionCore and SortPropertyCore
        /// overrides, and cleared by RemoveSortCore.
        /// </summary>
        private bool m_IsSorted;
        private ListSortDirection m_Direction;
        private PropertyDescriptor m_SortProperty;
        /// <summary>
        /// If never set, these hold their enums' zero values, which are Exact and CurrentCulture.
        /// </summary>
        private StringSearchMode m_SearchMode;
        private StringComparison m_SearchComparison;
        
        protected override bool SupportsSortingCore
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Sorts again by the last property and direction, for instance after items were added or
        /// edited; does nothing if no sort was applied or it was removed.
        /// </summary>
        public void ForcedSort()
        {
            if (m_SortProperty != null)
            {
                this.ApplySortCore(m_SortProperty, m_Direction);
            }
        }
        protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
        {
            PropertyDescriptor propertytosort = property;

            // A column whose name starts with "f" may be a display copy of a real property: for
            // "fAge", the property "Age" of T is compared if it exists, otherwise the "fAge"
            // descriptor itself is used.
            if (property.Name.StartsWith("f"))
            {
                //vérifier si la propriété existe pour détecter si on trie une colone décorative
                PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(typeof(T));
                for (int i = 0; i < pdc.Count; i++)
                {
                    if (pdc[i].Name == property.Name.Substring(1))
                    {
                        propertytosort = pdc[i];
                        break;
                    }
                }
            }

            // Sorting only happens when the storage is a List<T>; otherwise IsSorted stays false,
            // but the reset event is still raised.
            List<T> UnderlyingList = this.Items as List<T>;
            m_IsSorted = false;
            if (UnderlyingList != null)
            {
                PropertyComparer<T> pc = new PropertyComparer<T>(propertytosort, direction);
                UnderlyingList.Sort(pc);
                m_SortProperty = property; //on ne fait pas la conversion ici pour que l'apparence du curseur de ttri soit inchangée
                m_Direction = direction;
                m_IsSorted = true;
            }
            // A Reset with index -1 makes bound controls reread every row, since any position may
            // have changed.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }
        protected override void RemoveSortCore()
        {
            // Only forgets the sort: the items keep their current order and no change event is
            // raised.
            m_IsSorted = false;
            m_SortProperty = null;
        }
        protected override bool IsSortedCore
        {
            get { return m_IsSorted; }
        }
        protected override ListSortDirection SortDirectionCore
        {
            get { return m_Direction; }
        }
        protected override PropertyDescriptor SortPropertyCore
        {
            get { return m_SortProperty; }
        }
        protected override bool SupportsSearchingCore
        {
            get { return true; }
        }
        /// <summary>
        /// Returns the index of the first item whose property text matches key, or -1 when none
        /// matches or the storage is not a List&lt;T&gt;.
        /// </summary>
        protected override int FindCore(PropertyDescriptor prop, object key)
        {
            List<T> UnderlyingList = this.Items as List<T>;

            if (UnderlyingList == null)
                return -1;

            foreach (T item in UnderlyingList)
            {
                // Reads the property by name through reflection on the runtime type, then compares
                // its text. An item whose value is null is passed over.
                object oVal = item.GetType().GetProperty(prop.Name).GetValue(item, null);
                if (oVal == null)
                    continue;
                string sVal = oVal.ToString();
                bool bFind = false;
                switch (SearchMode)
                {
                    // Exact uses ordinal string equality and ignores SearchComparison.
                    case StringSearchMode.Exact:
                        bFind = sVal == key.ToString();
                        break;
                    case StringSearchMode.Contains:
                        bFind = sVal.IndexOf(key.ToString(), SearchComparison) >= 0;
                        break;
                    case StringSearchMode.EndsWith:
                        bFind = sVal.EndsWith(key.ToString(), SearchComparison);
                        break;
                    case StringSearchMode.StartsWith:
                        bFind = sVal.StartsWith(key.ToString(), SearchComparison);
                        break;
                }
                // base.IndexOf looks the item up again, so among equal duplicates it returns the
                // position of the first one.
                if (bFind)
                    return base.IndexOf(item);
            }

            return -1;
        }
        public StringSearchMode SearchMode
        {
            get
            {
                return this.m_SearchMode;
            }
            set
            {
                this.m_SearchMode = value;
            }
        }
        public StringComparison SearchComparison
        {
            get
            {
                return this.m_SearchComparison;
            }
            set
            {
                this.m_SearchComparison = value;
            }
        }
    }
}

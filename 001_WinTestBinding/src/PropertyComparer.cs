using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace WinTestBinding
{
    /// <summary>
    /// Compares two items by the values of one property, reversed for Descending.
    /// </summary>
    public class PropertyComparer<T> : IComparer<T>
    {
        private PropertyDescriptor m_Property;
        private ListSortDirection m_Direction;

        public PropertyComparer(PropertyDescriptor property, ListSortDirection direction)
        {
            m_Property = property;
            m_Direction = direction;
        }
        public int Compare(T x, T y)
        {
            // Comparer.Default puts null first and compares the values through IComparable.
            int result = Comparer.Default.Compare(m_Property.GetValue(x), m_Property.GetValue(y));
            if (m_Direction == ListSortDirection.Descending)
                result = -result;
            return result;
        }
    }
}

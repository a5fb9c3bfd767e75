/*
 * Gives the Personne type a named list that can be sorted and searched when bound.
 */
namespace WinTestBinding
{
    public class PersonneCollection : SearchableSortableBindingList<Personne>
    {
    }
}

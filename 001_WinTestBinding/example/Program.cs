/*
 * Fills a PersonneCollection with four people and then drives it only through its IBindingList
 * interface, as a grid would. It sorts on the Nom property ascending, then descending, and prints
 * the order after each sort. It then calls Find on Nom and on Prenom, after setting the
 * collection's SearchMode and SearchComparison before each search.
 */
using System;
using System.ComponentModel;
using WinTestBinding;

namespace WinTestBindingExample
{
    /// <summary>
    /// Sorts a person list by a column both ways and finds in it, as a grid would through
    /// IBindingList.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            PersonneCollection personnes = new PersonneCollection();
            personnes.Add(new Personne("Martin", "Claire"));
            personnes.Add(new Personne("Dubois", "Luc"));
            personnes.Add(new Personne("Bernard", "Anne"));
            personnes.Add(new Personne("Moreau", "Julie"));
            IBindingList grid = personnes;
            // The PropertyDescriptorCollection indexer looks properties up by name and gives null
            // for a name it does not know, so these strings must match the property names exactly.
            PropertyDescriptor nom = TypeDescriptor.GetProperties(typeof(Personne))["Nom"];
            PropertyDescriptor prenom = TypeDescriptor.GetProperties(typeof(Personne))["Prenom"];

            grid.ApplySort(nom, ListSortDirection.Ascending);
            Print("Nom ascending", personnes);
            grid.ApplySort(nom, ListSortDirection.Descending);
            Print("Nom descending", personnes);

            // Search options are set on the collection itself, because IBindingList.Find takes
            // only a property and a key.
            personnes.SearchMode = StringSearchMode.StartsWith;
            personnes.SearchComparison = StringComparison.OrdinalIgnoreCase;
            Console.WriteLine("Find Nom starting with \"mo\": " + grid.Find(nom, "mo"));
            personnes.SearchMode = StringSearchMode.Contains;
            Console.WriteLine("Find Prenom containing \"ir\": " + grid.Find(prenom, "ir"));
        }

        static void Print(string title, PersonneCollection personnes)
        {
            Console.WriteLine(title + ":");
            foreach (Personne personne in personnes)
            {
                Console.WriteLine("  " + personne.Nom + " " + personne.Prenom);
            }
        }
    }
}

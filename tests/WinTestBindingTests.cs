/*
 * xUnit tests for the IBindingList sorting and searching that PersonneCollection and UTorrentList
 * offer to a grid. People and torrents are built in a known order, then sorted or searched through
 * the interface, and the tests assert the resulting order or index. Torrent rows are built with
 * UTorrentLibTests.Row.
 */
using System;
using System.ComponentModel;
using UTorrentLib;
using WinTestBinding;
using Xunit;

namespace Tests
{
    public class WinTestBindingTests
    {
        /// <summary>
        /// Insertion order fixes the indexes that Find returns: Martin 0, Dubois 1, Bernard 2.
        /// </summary>
        static PersonneCollection Personnes()
        {
            PersonneCollection personnes = new PersonneCollection();
            personnes.Add(new Personne("Martin", "Claire"));
            personnes.Add(new Personne("Dubois", "Luc"));
            personnes.Add(new Personne("Bernard", "Anne"));
            return personnes;
        }

        static string Noms(PersonneCollection personnes)
        {
            string noms = "";
            foreach (Personne personne in personnes)
                noms += personne.Nom + " ";
            return noms.Trim();
        }

        /// <summary>
        /// Builds a short row with the name in both string slots; only the size varies.
        /// </summary>
        static UTorrent Row(string name, long size)
        {
            return UTorrentLibTests.Row("[\"" + name + "\", 201, \"" + name + "\", " + size + "]");
        }

        [Fact]
        public void GridSortsByColumnBothWays()
        {
            PersonneCollection personnes = Personnes();
            IBindingList grid = personnes;
            PropertyDescriptor nom = TypeDescriptor.GetProperties(typeof(Personne))["Nom"];

            // ApplySort reorders the collection itself, so enumerating it afterwards shows the
            // sorted order.
            grid.ApplySort(nom, ListSortDirection.Ascending);
            Assert.Equal("Bernard Dubois Martin", Noms(personnes));
            Assert.True(grid.IsSorted);

            grid.ApplySort(nom, ListSortDirection.Descending);
            Assert.Equal("Martin Dubois Bernard", Noms(personnes));
        }

        [Fact]
        public void DisplayColumnSortsByItsRealPropertyAndForcedSortReapplies()
        {
            UTorrentList torrents = new UTorrentList();
            torrents.Add(Row("b", 2048));
            torrents.Add(Row("c", 10485760));
            torrents.Add(Row("a", 512));
            IBindingList grid = torrents;
            // fSize is the formatted text, such as "2Kb" for 2048 bytes.
            PropertyDescriptor fSize = TypeDescriptor.GetProperties(typeof(UTorrent))["fSize"];

            // As text, "10Mb" < "2Kb" < "512b"; by Size the order is the reverse.
            grid.ApplySort(fSize, ListSortDirection.Ascending);
            Assert.Equal(new string[] { "a", "b", "c" }, new string[] { torrents[0].Name, torrents[1].Name, torrents[2].Name });
            // SortProperty hands back the very descriptor that was passed, not the one it sorted
            // by.
            Assert.Same(fSize, grid.SortProperty);

            grid.ApplySort(fSize, ListSortDirection.Descending);
            Assert.Equal(new string[] { "c", "b", "a" }, new string[] { torrents[0].Name, torrents[1].Name, torrents[2].Name });

            torrents.Add(Row("d", 4096));
            // Add leaves the new row last; ForcedSort reapplies the last sort, which is
            // descending, so 4096 lands between 10485760 and 2048.
            torrents.ForcedSort();
            Assert.Equal("d", torrents[1].Name);
        }

        [Fact]
        public void GridFindsFirstMatchBySearchMode()
        {
            PersonneCollection personnes = Personnes();
            IBindingList grid = personnes;
            PropertyDescriptor nom = TypeDescriptor.GetProperties(typeof(Personne))["Nom"];
            // Ignoring case lets "du" match "Dubois".
            personnes.SearchComparison = StringComparison.OrdinalIgnoreCase;
            // A person with no Nom is passed over.
            personnes.Add(new Personne(null, "Paul"));

            personnes.SearchMode = StringSearchMode.StartsWith;
            // Find returns the index of the first match, or -1 when there is none.
            Assert.Equal(1, grid.Find(nom, "du"));
            personnes.SearchMode = StringSearchMode.EndsWith;
            Assert.Equal(2, grid.Find(nom, "ARD"));
            personnes.SearchMode = StringSearchMode.Contains;
            Assert.Equal(0, grid.Find(nom, "rt"));
            Assert.Equal(-1, grid.Find(nom, "xyz"));

            // Exact compares ordinally whatever SearchComparison says.
            personnes.SearchMode = StringSearchMode.Exact;
            Assert.Equal(1, grid.Find(nom, "Dubois"));
            Assert.Equal(-1, grid.Find(nom, "dubois"));

            personnes.SearchMode = StringSearchMode.Contains;
            personnes.SearchComparison = StringComparison.Ordinal;
            // With Ordinal, "RT" no longer matches the "rt" in "Martin".
            Assert.Equal(-1, grid.Find(nom, "RT"));
        }
    }
}

/*
 * Connects a TorrentSession to a torrent web panel and prints the panel's downloading, seeding and
 * finished lists with each torrent's size, progress, speed, ETA and swarm counts. It then prints
 * the session's total speeds and, after LoadFiles, the file list of the first torrent in
 * TorrentsAll. Initialize is called before any list is read.
 */
using System;
using UTorrentLib;

namespace UTorrentExample
{
    /// <summary>
    /// Usage: UTorrentExample.exe HOST PORT USERNAME PASSWORD
    /// Loads the lists from the web panel, prints them, then one torrent's files.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // On the command line the port comes second, but it is the constructor's last
            // argument. Too few arguments throw IndexOutOfRangeException, and a port that is not a
            // number throws FormatException.
            TorrentSession session = new TorrentSession(args[0], args[2], args[3], int.Parse(args[1]));
            session.Initialize();
            Print("Downloading", session.TorrentsDownloading);
            Print("Seeding", session.TorrentsSeeding);
            Print("Finished", session.TorrentsFinished);
            Console.WriteLine("Session: down " + session.fDownloadSpeed + ", up " + session.fUploadSpeed);

            UTorrent torrent = session.TorrentsAll[0];
            // Files are loaded by a separate call, so LoadFiles must run before m_Files is
            // enumerated.
            torrent.LoadFiles();
            Console.WriteLine("Files of " + torrent.Name + ":");
            foreach (UTorrentFile file in torrent.m_Files)
            {
                Console.WriteLine("  " + file.FileName + " " + file.fFileSize + " " + file.fDownloaded + " " + file.fPercent + " " + file.fPriority);
            }
        }

        static void Print(string title, UTorrentList torrents)
        {
            Console.WriteLine(title + ":");
            foreach (UTorrent torrent in torrents)
            {
                Console.WriteLine("  " + torrent.Name + " " + torrent.fSize + " " + torrent.Progress + "% down " + torrent.fDownloadSpeed + " eta " + torrent.fETA + " seeds " + torrent.fSeeds + " peers " + torrent.fPeers);
            }
        }
    }
}

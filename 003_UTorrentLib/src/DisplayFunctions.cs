/*
 * FormatSize turns a byte count into short text by dividing by 1024 while the value is above 1024
 * and appending the unit name, so 1536 gives 1.5Kb and 1024 stays 1024b.
 */
using System;

namespace UTorrentLib
{
    public enum SizeMods
    {
        b, Kb, Mb, Gb, Tb
    };
    static class DisplayFunctions
    {
        public static string FormatSize(long size)
        {
            string outtext = string.Empty;
            int sizeMod = 0;
            float outsize = (float)size;
           
            while (outsize > 1024)
            {
                outsize = outsize / 1024;
                sizeMod++;
            }
            decimal x = (decimal)outsize;

            // Truncates rather than rounds, so 1.99 becomes 1.9.
            x = Math.Truncate(x * 10) / 10;
            
            outtext = x + ((SizeMods)sizeMod).ToString();

            return outtext;
        }
    }
}

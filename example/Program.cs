/*
 * Runs the data layer once from the console. A DataSource prints its active-request count and
 * rows, then its pending-accreditation count and rows. Given an argument, it also prints the
 * AccSearch rows for that text. Each task is waited on through Result, so the steps run strictly
 * in turn.
 */
#region

using System;
using System.Collections.Generic;
using Manager.Model;

#endregion

namespace Example
{
    /// <summary>
    /// Prints the active requests and the pending accreditations, and with a text argument what
    /// AccSearch finds for it.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            IDataSource source = new DataSource();
            Console.WriteLine("Active requests: " + source.GetActivRequestCount());
            Print(source.GetActualRequests().Result);
            Console.WriteLine("Pending accreditations: " + source.GetActivCheckCount().Result);
            Print(source.GetCheck().Result);
            if (args.Length > 0)
            {
                Console.WriteLine("Search: " + args[0]);
                Print(source.AccSearch(new SearchConditions { Text = args[0] }).Result);
            }
        }

        private static void Print(List<TableModel> rows)
        {
            foreach (var row in rows)
            {
                var line = string.Join(" | ", row.Index, row.Column1, row.Column2, row.Column3, row.Column4);
                // Column texts can hold line breaks, so they become spaces to keep each row on one
                // console line.
                Console.WriteLine(line.Replace("\n", " "));
            }
        }
    }
}

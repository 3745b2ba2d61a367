/*
 * Times a block used in a using statement. The stopwatch starts in the constructor, and Dispose
 * stops it and writes the name with the elapsed milliseconds to the trace log.
 */
using Prirador.Licensing.Helpers;
using System;
using System.Diagnostics;

namespace FileUploaderHtml.Helpers
{
    public class Watcher : IDisposable
    {
        string name;
        Stopwatch watch;

        public Watcher(string name)
        {
            Validation.ArgumentNotNullOrEmpty(name, "Name");
            this.name = name;
            watch = Stopwatch.StartNew();
        }

        public void Dispose()
        {
            watch.Stop();

            string msg = string.Format("Duration of the {0} - {1} milliseconds", name, watch.ElapsedMilliseconds);
            Prirador.Licensing.Helpers.PriradorTraceProvider.WriteTrace(msg);            
        }
    }
}

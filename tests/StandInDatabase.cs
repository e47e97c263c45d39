using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Each test gets a fresh stand-in database, created from the schema and the seed.</summary>
    public abstract class StandInDatabase : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "standin-tests-" + Guid.NewGuid().ToString("N"));

        protected StandInDatabase()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("STANDIN_DB_DIR", Folder);
        }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}

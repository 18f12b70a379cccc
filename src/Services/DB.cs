using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using SQLite;

namespace Prinotix.Services
{
    /// <summary>
    /// The local store: one SQLite file under the user's local application data, or at the path
    /// in PRINOTIX_DB when that is set. sqlite-net shares one connection per path.
    /// </summary>
    class DB
    {
        protected SQLiteAsyncConnection Database { get; }

        public DB()
        {
            string path = Environment.GetEnvironmentVariable("PRINOTIX_DB");
            if (string.IsNullOrEmpty(path))
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Prinotix");
                Directory.CreateDirectory(folder);
                path = Path.Combine(folder, "prinotix.db");
            }
            Database = new SQLiteAsyncConnection(path);
        }

        /// <summary>
        /// Creates T's table when it is missing. It runs before it returns, under the connection's
        /// lock, so a query issued next finds the table; a type that cannot be mapped fails only
        /// the task returned.
        /// </summary>
        public Task InitializeAsync<T>() where T : new()
        {
            try
            {
                SQLiteConnectionWithLock connection = Database.GetConnection();
                using (connection.Lock())
                    connection.CreateTable<T>();
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }
    }

    static class TaskExtensions
    {
        /// <summary>
        /// Awaits the task and logs its failure instead of raising it.
        /// </summary>
        public static async void SafeFireAndForget(this Task task)
        {
            try
            {
                await task;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e);
            }
        }
    }
}

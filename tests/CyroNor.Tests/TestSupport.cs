/*
 * Shared support for the tests. DbFact skips database tests where SQLite's native library cannot
 * load, and TestDatabase creates a temporary SQLite file and makes it the program's selected
 * connection string. Mailbox reads delivered mail over IMAP, and Start invokes the CyroNor
 * assembly's entry point while capturing the console. The selected connection string, Console.Out
 * and Console.Error, and Environment.ExitCode are all process-wide. For that reason test
 * parallelization is disabled for the assembly.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using ERP.Database;
using ERP.Domain;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyroNor.Tests
{
    /// <summary>A test that needs the database: skipped, with the reason, where SQLite's native library does not load.</summary>
    public sealed class DbFactAttribute : FactAttribute
    {
        /// <summary>
        /// Probed once, when the type is first used; every DbFact in the run shares the result.
        /// </summary>
        private static readonly string _skip = Probe();

        public DbFactAttribute() {
            if (_skip != null) Skip = _skip;
        }

        private static string Probe() {
            try {
                // An in-memory database forces the native library to load without touching any
                // file.
                using (var connection = new SQLiteConnection("Data Source=:memory:")) connection.Open();
                return null;
            }
            catch (Exception e) when (e is DllNotFoundException || e.InnerException is DllNotFoundException) {
                return $"SQLite's native library does not load on {RuntimeInformation.ProcessArchitecture} (System.Data.SQLite.Core ships it for x86-64 only)";
            }
        }
    }

    /// <summary>A new database file from the schema, selected as the program's connection string.</summary>
    public sealed class TestDatabase : IDisposable
    {
        public string Path { get; }
        public string ConnectionString { get; }

        public TestDatabase() {
            // A GUID in the name gives every test its own file in the temp folder.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"cyronor-{Guid.NewGuid():N}.db");
            ConnectionString = $"Data Source={Path}";
            // A static setting: each new TestDatabase replaces the previous one as the database
            // the program under test uses.
            DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString = ConnectionString;
        }

        public ErpDatabaseContainer Context() => new ErpDatabaseContainer(ConnectionString);

        /// <summary>Adds a setting ("Category.Name" key) as AppSettings reads it.</summary>
        public void Setting(string key, object value) {
            // The last dot splits the key, so "CyroNor.TALLARIA.BaseURL" gives category
            // "CyroNor.TALLARIA" and name "BaseURL". A key with no dot gives -1, and Substring
            // then throws.
            int dot = key.LastIndexOf('.');
            ErpDatabaseContainer.EnsureSchema(ConnectionString);
            // The category is inserted only if it is missing. The setting itself is always
            // inserted, so setting the same key twice adds a second row.
            Sql("INSERT INTO SettingCategories (Name) SELECT @category WHERE NOT EXISTS (SELECT 1 FROM SettingCategories WHERE Name = @category);" +
                "INSERT INTO Settings (SettingCategoryId, Name, Value) SELECT Id, @name, @value FROM SettingCategories WHERE Name = @category",
                ("@category", key.Substring(0, dot)), ("@name", key.Substring(dot + 1)), ("@value", Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)));
        }

        /// <summary>Runs SQL on the database, with parameters.</summary>
        public void Sql(string sql, params (string Name, object Value)[] parameters) {
            // Ensures the schema exists before the first statement, so Sql can be the first call
            // made on a new database.
            ErpDatabaseContainer.EnsureSchema(ConnectionString);
            using (var connection = new SQLiteConnection(ConnectionString)) {
                connection.Open();
                using (var command = connection.CreateCommand()) {
                    command.CommandText = sql;
                    // A null value is sent as DBNull, which SQL receives as NULL.
                    foreach (var p in parameters) command.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
                    command.ExecuteNonQuery();
                }
            }
        }

        public void Dispose() {
            // Pooled connections can keep the file open, so the pools are cleared first. A delete
            // that still fails leaves the file in the temp folder.
            SQLiteConnection.ClearAllPools();
            try { File.Delete(Path); } catch (IOException) { }
        }
    }

    /// <summary>The mailbox of the mail servers of the test runs: Dovecot over the SMTP server's Maildir.</summary>
    public static class Mailbox
    {
        /// <summary>The one mail whose subject contains this text.</summary>
        public static MimeKit.MimeMessage Single(string subject) {
            using var imap = new ImapClient();
            imap.Connect("localhost", 993, true);
            imap.Authenticate("cyronor", "cyronor");
            imap.Inbox.Open(FolderAccess.ReadOnly);
            // Matches on a substring of the subject; Assert.Single fails when no mail matches or
            // when several do.
            return imap.Inbox.GetMessage(Assert.Single(imap.Inbox.Search(SearchQuery.SubjectContains(subject))));
        }
    }

    /// <summary>Runs the program's start the way the command line does and keeps what it wrote.</summary>
    public static class Start
    {
        public sealed class Result
        {
            public int ExitCode;
            public string Output;
            public string Error;
        }

        public static Result Run(params string[] args) {
            // The entry point is Main of the CyroNor assembly, called with the same string array
            // the command line would pass.
            var main = Assembly.Load("CyroNor").EntryPoint;
            var output = new StringWriter();
            var error = new StringWriter();
            // The old writers are saved so that the finally block can restore them, even when Main
            // throws.
            var oldOut = Console.Out;
            var oldError = Console.Error;
            Console.SetOut(output);
            Console.SetError(error);
            try {
                // Environment.ExitCode keeps the value from the previous run in the process, so it
                // is reset before each run.
                Environment.ExitCode = 0;
                main.Invoke(null, new object[] { args });
                // The result is built inside the try, before the finally block resets the exit
                // code.
                return new Result { ExitCode = Environment.ExitCode, Output = output.ToString(), Error = error.ToString() };
            }
            finally {
                // Resetting the exit code keeps the last job's code from becoming the test
                // process's own exit code.
                Environment.ExitCode = 0;
                Console.SetOut(oldOut);
                Console.SetError(oldError);
            }
        }
    }
}

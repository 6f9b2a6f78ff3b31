using System;
using System.Diagnostics;
using System.IO;
using Welririx.Host;
using Xunit;

namespace Welririx.Tests
{
	/// <summary>One host over build/web for all tests; each test starts with no window open and the schema loaded afresh.</summary>
	public class HostFixture
	{
		/// <summary>
		/// Root is two folders above the test assembly's folder; build/web, build/db and
		/// stubs/schema.sql are all found from it.
		/// </summary>
		public static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(HostFixture).Assembly.Location), "..", ".."));
		public readonly HostSession Session = HostSession.Start(Path.Combine(Root, "build", "web"));

		public void Reset()
		{
			// The fixture is shared, so a test that set the access-rights variable would leak it
			// into the next test without this.
			Environment.SetEnvironmentVariable("WELRIRIX_ACCESSRIGHTS", null);
			Session.Reset();
			Sql(File.ReadAllText(Path.Combine(Root, "stubs", "schema.sql")));
		}

		/// <summary>Runs SQL as the database's root (rows that another module would have written).</summary>
		public static void Sql(string sql)
		{
			// The mariadb client connects over the socket under build/db and reads the SQL from
			// standard input.
			ProcessStartInfo start = new ProcessStartInfo("mariadb", "--socket=" + Path.Combine(Root, "build", "db", "mysqld.sock") + " -uroot")
			{
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardError = true
			};
			using (Process process = Process.Start(start))
			{
				process.StandardInput.Write(sql);
				// Closing stdin ends the client's input, so it runs the SQL and exits.
				process.StandardInput.Close();
				// Read stderr before WaitForExit; a client blocked on a full stderr pipe would
				// never exit. A non-zero exit throws with that text.
				string error = process.StandardError.ReadToEnd();
				process.WaitForExit();
				if (process.ExitCode != 0) throw new InvalidOperationException(error);
			}
		}
	}

	/// <summary>
	/// One xUnit collection over one fixture, so these test classes never run in parallel against
	/// the same host.
	/// </summary>
	[CollectionDefinition("host")]
	public class HostCollection : ICollectionFixture<HostFixture> { }

	/// <summary>Base of the job tests: Run sends one command to the host and returns what it printed.</summary>
	[Collection("host")]
	public abstract class HostTest
	{
		readonly HostFixture host;

		protected HostTest(HostFixture host)
		{
			this.host = host;
			// xUnit builds a new instance for each test, so every test starts with the schema
			// reloaded and no window open.
			host.Reset();
		}

		protected string Run(params string[] commands)
		{
			string output = "";
			// Each command's output ends with a newline, which is why assertions use EndsWith with
			// Environment.NewLine.
			foreach (string command in commands)
				output += host.Session.Execute(command) + Environment.NewLine;
			return output;
		}

		protected static void Sql(string sql)
		{
			HostFixture.Sql(sql);
		}
	}
}

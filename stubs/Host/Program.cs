// Stand-in of the Welririx host (the start): reads user commands, one a line, and prints what happened.
using System;
using System.IO;

namespace Welririx.Host
{
	static class Program
	{
		static int Main(string[] args)
		{
			string webRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
			HostSession session = HostSession.Start(webRoot);
			Console.WriteLine("Welririx host over " + webRoot + ". Commands: open, set, grid, call, return, cancel, show, close, quit.");
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line == "quit") break;
				if (line.Length == 0 || line.StartsWith("#")) continue;
				if (Console.IsInputRedirected) Console.WriteLine("> " + line);
				string output = session.Execute(line);
				if (output.Length > 0) Console.WriteLine(output);
			}
			return 0;
		}
	}
}

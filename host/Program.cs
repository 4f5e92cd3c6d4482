// The start: plays Unity's part for the game. Builds the Boot scene, runs frames, and reads typed
// commands from standard input (see README.md), one a line; piped input works.
using System;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var host = new GameHost(Console.Out);
			host.Start();
			string line;
			while (!host.Quit && (line = Console.ReadLine()) != null)
			{
				host.Execute(line);
			}
			return 0;
		}
	}
}

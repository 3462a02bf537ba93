// The start: boots the game as Unity's player would and reads a user's taps as typed commands.
using System;

namespace GamePlayer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Console.OutputEncoding = System.Text.Encoding.UTF8;
			Boot.Start();
			string line;
			while (!Boot.Quit && (line = Console.ReadLine()) != null)
			{
				string output = Boot.Execute(line);
				if (output.Length > 0) Console.Write(output);
			}
		}
	}
}

// The start: does the host's part (what the Unity player did) and no more. It registers the scenes
// built in code, loads _LoadingScreen and reads commands from standard input, one a line.
using System;

public static class Program
{
	public static void Main()
	{
		Game.Boot();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.Write(Game.Run(line));
		}
	}
}
